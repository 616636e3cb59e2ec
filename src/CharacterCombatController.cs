/*
 * Runs a fighting character's construct combat: each frame Update reads input and starts
 * coroutines that select a construct slot, spawn its prefab instances, drive their use, block with
 * the shield slot or saw free with the break-freeze slot. The Impl coroutines wait on
 * character.meta.IsAllowed and share the blocking, sawing, usingConstruct, frozen and
 * constructInterrupted flags, so one coroutine can end or change another. DoHarm is the damage
 * entry point: it applies damage, may interrupt active constructs, and starts either GetHitImpl or
 * FallOverImpl. FallOverImpl and OpponentDown/OpponentRisen exchange BroadcastMessage calls with
 * character.enemy. The component stays disabled until CombatPhase reports the start of combat, and
 * the coroutines list records the names of the Impl coroutines that are running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterCombatController : CharacterSubSystem
{

  /// <summary>
  /// Full slot list, which Update and InitializeImpl index directly; the slot-picking helpers below
  /// read filteredSlots instead.
  /// </summary>
  public List<ConstructSlot> constructSlots = new List<ConstructSlot>();
  /// <summary>
  /// Inspector toggle consumed by OnDrawGizmos: when set, constructSlots is sorted by button once
  /// and the flag is cleared.
  /// </summary>
  public bool sortConstructs = false;
  public ConstructSlot activeConstructSlot
  {
    get
    {
      return _activeConstructSlot;
    }
  }

  public ConstructSlot shieldConstruct;
  public ConstructSlot breakFreezeConstruct;

  /// <summary>
  /// Used by CheckFall together with hitsCountTime: the character topples when the last
  /// hitsBeforeFall recorded hits all fall within hitsCountTime seconds.
  /// </summary>
  public int hitsBeforeFall = 3;
  public float hitsCountTime = 3.0f; // number of seconds of which the hits are counted
  public float stayDownTime = 1.0f; // number of seconds the character stays down before getting up
  public float fallSpeed = 3.0f; // speed during fall over animation
  public Transform leftSpawnpoint;
  public Transform rightSpawnpoint;
  public Transform headSpawnpoint;

  public string fallOverAnimation = "fallover"; // Animation to play when the character should fall over
  public string stayDownAnimation = "fallover_onground"; // Animation to play when the character stays down after fallOverAnimation
  public string getUpAnimation = "fallover_getup"; // Animation to play when the character gets up after staying down
  public string falloverSound = "char_fallover";

  public int defaultSlotIndex;

  public string[] hitAnimations;

  /// <summary>
  /// Ordered oldest first and holds at most hitsBeforeFall entries, because CheckFall drops the
  /// oldest before adding and trims again after a failed check.
  /// </summary>
  protected List<float> hitMoments = new List<float>(); // time in seconds since start for a hit

  protected Transform cachedTransform;

  private bool frozen;
  public bool isFrozen
  {
    get
    {
      return frozen;
    }
  }

  public bool attacking
  {
    get
    {
      return usingConstruct;
    }
  }

  /// <summary>
  /// Slot to return to after a block; FreezeModeImpl restores it instead of the active slot when
  /// the freeze starts while the shield is active.
  /// </summary>
  protected ConstructSlot _prevActiveSlot;
  protected ConstructSlot _activeConstructSlot;

  /// <summary>
  /// Instances spawned for the current slot, two for a bothHands slot; each selection deselects and
  /// clears them before spawning anew.
  /// </summary>
  protected List<Construct> activeConstructs = new List<Construct>();

  private string constructIdleAnimation;
  private ManagedClip constructEmptyClip;
  protected bool blocking = false;
  protected bool sawing = false;

  private bool switchingConstruct = false;
  private bool usingConstruct = false;
  public bool attackWhenOpponentDown = false;
  public bool playConstructEmptySound = false;
  /// <summary>
  /// Lets the empty sound play at most once per press of the use button; Update re-arms it on
  /// release.
  /// </summary>
  private bool emptySoundEnabled = true;
  public string constructEmptySound = "GUI_construct_unavailable";

  private bool fallen = false;

  protected Construct constructToSpawn;
  protected ConstructSlot.SpawnLocation locationToSpawn;
  protected DamageSensitivity damageSensitivity;

  /// <summary>
  /// DoHarm applies damage only while !harmCooldown holds, and replaces this with a new Timer(0.1f)
  /// each time it does; hits in between return DamageResult.cooldown.
  /// </summary>
  private Timer harmCooldown;

  private List<ConstructAttachment> _currentlyFreezingConstructs;
  public List<ConstructAttachment> currentlyFreezingConstructs
  {
    get{return _currentlyFreezingConstructs;}
  }
  private bool constructResumed = false;
  public bool checkAnimationLayers = true;

  /// <summary>
  /// Set by InterruptConstruct and cleared at the start of each use; WaitForRelease,
  /// WaitForAnimation and WaitForResume all stop waiting once it is set.
  /// </summary>
  private bool constructInterrupted = false;
  /// <summary>
  /// Decides whether UseConstructImpl pauses for one second after an interrupt; the default
  /// InterruptConstruct overload sets it, a freeze clears it.
  /// </summary>
  private bool waitAfterInterrupt = false;
  /// <summary>
  /// True while WaitForAnimation is running; WaitForResume polls it to know when its resume window
  /// has closed.
  /// </summary>
  private bool waitingForAnim = false;

  public void AddFreezingAttachment(ConstructAttachment cat)
  {
    // Created on the first freeze, and replaced by an empty list each time BreakAllFreezers runs.
    if(_currentlyFreezingConstructs == null)
      _currentlyFreezingConstructs = new List<ConstructAttachment>();
    _currentlyFreezingConstructs.Add(cat);
  }

  /// <summary>
  /// Marks every slot whose prefab has this ID as unavailable. Only the available flag changes;
  /// filteredSlots is not rebuilt here.
  /// </summary>
  void DisableConstructSlot(string constructID)
  {
    foreach(ConstructSlot slot in constructSlots)
    {
      if(slot.prefab.constructID == constructID)
      {
        slot.available = false;
        Debug.Log(constructID + " was disabled for " + this.gameObject.name);
      }
    }
  }

  /// <summary>
  /// False for an empty or null list; otherwise true only when every spawned instance reports
  /// inOperation. With two hands spawned and only one in operation, this gives false.
  /// </summary>
  bool allConstructsInOperation
  {
    get
    {
      bool result = false;

      if(activeConstructs != null && activeConstructs.Count > 0)
      {
        result = true;
        foreach(Construct construct in activeConstructs)
        {
          if(!construct.inOperation)
          {
            result = false;
            break;
          }
        }
      }

      return result;
    }
  }

  /// <summary>
  /// Builds a new list of the available slots and keeps their order; the source list is left
  /// unchanged.
  /// </summary>
  List<ConstructSlot> FilterSlots(List<ConstructSlot> l)
  {
    List<ConstructSlot> result = new List<ConstructSlot>(l.Count);

    foreach(ConstructSlot slot in l)
    {
      if(slot.available)
        result.Add(slot);
    }

    return result;
  }

  public ConstructSlot RandomSlot()
  {
    return RandomSlot(null);
  }

  /// <summary>
  /// Weighted draw by selectionOdds over filtered slots that still have energy, skipping exclude.
  /// When no slot qualifies, it returns character.combat.activeConstructSlot.
  /// </summary>
  public ConstructSlot RandomSlot(ConstructSlot exclude)
  {
    Dictionary<object, float> weightedEntries = new Dictionary<object, float>();

    foreach(ConstructSlot slot in filteredSlots)
    {
      if(slot.hasEnergy && slot != exclude)
        weightedEntries.Add(slot, slot.selectionOdds);
    }

    if(weightedEntries.Count > 0)
      return (ConstructSlot)Utils.PickRandom(weightedEntries);
    else
      return character.combat.activeConstructSlot;
  }

  /// <summary>
  /// Starts from the first filtered slot even if that slot has no energy, so it needs at least one
  /// filtered slot. The strict comparison keeps the earlier slot on a tie.
  /// </summary>
  public ConstructSlot HighestEnergySlot()
  {
    ConstructSlot result = filteredSlots[0];

    foreach(ConstructSlot slot in filteredSlots)
    {
      if(slot.hasEnergy && slot.energy > result.energy)
        result = slot;
    }

    return result;
  }

  /// <summary>
  /// Compares squared ranges so the caller can pass a sqrMagnitude. For an enemy 4 units away (16),
  /// slots with preferred range 3 (9, delta 7) and 5 (25, delta 9) are equally close in plain
  /// distance, but the range-3 slot wins here. A slot without energy is never chosen over the first
  /// slot.
  /// </summary>
  public ConstructSlot BestRangeSlot(float rangeSquared)
  {
    ConstructSlot result = filteredSlots[0];
    float bestDelta = float.PositiveInfinity;

    foreach(ConstructSlot slot in filteredSlots)
    {
      if(!slot.hasEnergy)
        continue;

      float slotRange2 = slot.preferredRange * slot.preferredRange;
      float distance = Mathf.Abs(slotRange2 - rangeSquared);

      if(distance < bestDelta)
      {
        bestDelta = distance;
        result = slot;
      }
    }

    return result;
  }

  /// <summary>
  /// Picks the highest prefab damage among slots with energy; the first slot is the starting value
  /// and wins ties.
  /// </summary>
  public ConstructSlot MostPowerfulSlot()
  {
    ConstructSlot result = filteredSlots[0];

    foreach(ConstructSlot slot in filteredSlots)
    {
      if(!slot.hasEnergy)
        continue;

      if(slot.prefab.damage > result.prefab.damage)
        result = slot;
    }

    return result;
  }

  /// <summary>
  /// Stops every coroutine on this component, clears the action flags, the selection, the spawned
  /// instances and the hit history, then reruns the start-up sequence.
  /// </summary>
  void ResetAll()
  {
    StopAllCoroutines();

    blocking = false;
    sawing = false;
    switchingConstruct = false;
    usingConstruct = false;

    _activeConstructSlot = null;

    activeConstructs.Clear();
    hitMoments = new List<float>();

    StartCoroutine("InitializeImpl");
  }

  protected List<ConstructSlot> filteredSlots = new List<ConstructSlot>();
  protected override void Initialize()
  {
    // filteredSlots is built once here; later changes to a slot's available flag do not reach it.
    filteredSlots = FilterSlots(character.combat.constructSlots);
    StartCoroutine("InitializeImpl");
    damageSensitivity = GetComponent<DamageSensitivity>();
  }

  public List<string> coroutines = new List<string>();
  /// <summary>
  /// Start-up sequence, also reused by ResetAll: it initializes all slots, waits for combat to
  /// start, then selects a starting slot.
  /// </summary>
  IEnumerator InitializeImpl()
  {
    coroutines.Add("InitializeImpl");

    // Disabling the component stops Update from reading input, but Unity keeps running this
    // coroutine, so it can enable the component again later.
    enabled = false;

    character = GetComponent<Character>();
    cachedTransform = transform;

    if(playConstructEmptySound)
      constructEmptyClip = ManagedAudio.GetClip(constructEmptySound);

    foreach(ConstructSlot slot in constructSlots)
    {
      slot.Initialize();
    }
    shieldConstruct.Initialize();
    breakFreezeConstruct.Initialize();

    yield return CombatPhase.WaitUntilCombatStarts();

    enabled = true;

    // Tries defaultSlotIndex, then slot 0, then the slots above 0 in order. With default 2
    // unavailable, slot 0 unavailable and slot 1 available, slot 1 is selected. If none is
    // available the scan ends on the last slot, which is selected anyway.
    int slotIndex = defaultSlotIndex;
    bool available = constructSlots[slotIndex].available;
    if(!available)
    {
      slotIndex = 0;
      available = constructSlots[slotIndex].available;
    }

    while(!available && slotIndex < constructSlots.Count - 1)
    {
      slotIndex++;
      available = constructSlots[slotIndex].available;
    }

    SelectConstruct(constructSlots[slotIndex]);

    coroutines.Remove("InitializeImpl");
  }

  void Update()
  {
    // check for input here
    if(!blocking && input.GetButtonDown(GameButton.block))
      Block();

    // Auto-select picks the slot whose preferred range best matches the current squared distance
    // to the enemy.
    if(!usingConstruct && input.GetButton(GameButton.autoSelect))
      SelectConstruct(BestRangeSlot((character.enemy.transform.position - cachedTransform.position).sqrMagnitude));

    foreach(ConstructSlot slot in constructSlots)
    {
      if(!usingConstruct && slot.available && input.GetButton(slot.button))
        SelectConstruct(slot);
    }

    // While frozen, a use press saws instead. One-shot constructs fire again for as long as the
    // button is held, while the other types need a fresh press.
    if(frozen && input.GetButtonDown(GameButton.useConstruct))
      Saw();
    else if(activeConstructSlot != null && !blocking &&
            ((input.GetButton(GameButton.useConstruct) && activeConstructSlot.prefab.interactionType == Construct.InteractionType.oneShot) ||
             (input.GetButtonDown(GameButton.useConstruct) && activeConstructSlot.prefab.interactionType != Construct.InteractionType.oneShot)))
    {
      UseConstruct();
    }

    if(input.GetButtonUp(GameButton.useConstruct))
      emptySoundEnabled = true;
  }

  Coroutine SelectConstruct(ConstructSlot slot)
  {
    return StartCoroutine(SelectConstructImpl(slot));
  }

  /// <summary>
  /// Changes the active slot. A null slot is allowed: it removes the current instances and the idle
  /// animation and selects nothing, which freeze and saw rely on.
  /// </summary>
  IEnumerator SelectConstructImpl(ConstructSlot slot)
  {
    coroutines.Add("SelectConstructImpl");

    // Nothing happens when the slot is already active, so pressing the button of the current slot
    // does nothing.
    if(switchingConstruct || activeConstructSlot == slot)
    {
      coroutines.Remove("SelectConstructImpl");
      yield break;
    }

    bool isShield = slot == shieldConstruct;
    // Breakfreeze is excluded from moveType conditions
    if(slot != breakFreezeConstruct && slot != null)
    {
      // Shield selection waits on the block permission, other slots on selectConstruct; the
      // break-freeze slot skips the wait entirely.
      MoveType moveType = isShield ? MoveType.block : MoveType.selectConstruct;

      // wait until allowed
      while(!character.meta.IsAllowed(moveType))
      {
        // abort if input is released
        if(input.GetButton(slot.button))
        {
          yield return null;
        }
        else
        {
          coroutines.Remove("SelectConstructImpl");
          yield break;
        }

      }
    }

    foreach(Construct construct in activeConstructs)
    {
      // The bool cast is Unity's destroyed-object check, so instances destroyed elsewhere are
      // skipped.
      if((bool)construct)
        construct.Deselect();
    }
    activeConstructs.Clear();

    // No yield follows this point, so the rest of the switch, including setting and clearing
    // switchingConstruct, finishes in the same frame. The selection animation runs in its own
    // coroutine, which this one does not wait for.
    switchingConstruct = true;
    _activeConstructSlot = slot;
    string newIdleAnimation = string.Empty;
    if(slot != null) {
      constructToSpawn = slot.prefab;
      locationToSpawn = slot.spawnLocation;
      StartCoroutine(PlaySwitchAnimation(slot.prefab));
      if(slot.prefab.idleAnimations.Length > 0) {
        newIdleAnimation = Utils.PickRandom(slot.prefab.idleAnimations);
        character.animation.CrossFade(newIdleAnimation);
      }
    }

    // Fades the previous idle animation to zero weight only when the new slot uses a different one
    // or none.
    if(constructIdleAnimation != newIdleAnimation && !string.IsNullOrEmpty(constructIdleAnimation))
        character.animation.Blend(constructIdleAnimation, 0.0f);

    constructIdleAnimation = newIdleAnimation;
    switchingConstruct = false;
    coroutines.Remove("SelectConstructImpl");
  }

  /// <summary>
  /// Plays a random selection animation from the start and fades it out when it ends. A construct
  /// with no selection animations is spawned at once instead.
  /// </summary>
  IEnumerator PlaySwitchAnimation(Construct c)
  {
    coroutines.Add("PlaySwitchAnimation");

    if(c == null)
    {
      coroutines.Remove("PlaySwitchAnimation");
      Debug.Log("PlaySwitchAnimation on " + gameObject.name + " received null construct!");
      yield break;
    }

    if(c.selectionAnimations.Length > 0) {
      string anim = Utils.PickRandom(c.selectionAnimations);
      AnimationState state = character.animation[anim];
      state.normalizedTime = 0.0f;

      if(checkAnimationLayers)
      {
        // Selection animation should always be on lower layer than idle animations
        foreach(string idleAnim in c.idleAnimations)
        {
          if(state.layer >= character.animation[idleAnim].layer)
          {
            Debug.LogWarning("Idle animations of " + c.name + " should be on higher layer than the selection animations");
            break;
          }
        }
      }

      character.animation.CrossFade(anim);
      while(state.normalizedTime < 1.0f)
        yield return null;
      character.animation.Blend(anim, 0.0f);
    }
    else
    {
      SpawnConstruct();
    }

    coroutines.Remove("PlaySwitchAnimation");
  }

  Coroutine Block()
  {
    return StartCoroutine(BlockImpl());
  }

  /// <summary>
  /// Block sequence: remember the current slot, select the shield, wait a frame, use it until
  /// UseConstructImpl finishes, then reselect the remembered slot. Each yield on a Coroutine waits
  /// until that coroutine completes.
  /// </summary>
  IEnumerator BlockImpl()
  {
    coroutines.Add("BlockImpl");

    if(blocking)
    {
      coroutines.Remove("BlockImpl");
      yield break;
    }

    // wait until allowed
    while(!character.meta.IsAllowed(MoveType.block))
    {
      // abort if input is released
      if(!input.GetButton(GameButton.block))
      {
        coroutines.Remove("BlockImpl");
        yield break;
      }
      yield return null;
    }

    blocking = true;

    // Saved before the shield replaces the active slot, and cleared only after the previous slot
    // is selected again.
    _prevActiveSlot = activeConstructSlot;

    // select shield
    yield return SelectConstruct(shieldConstruct);
    yield return null;

    yield return UseConstruct();

    // select construct
    yield return SelectConstruct(_prevActiveSlot);

    _prevActiveSlot = null;
    blocking = false;


    coroutines.Remove("BlockImpl");
  }

  void StopConstructs()
  {
    foreach(Construct construct in activeConstructs)
    {
      if((bool)construct)
        construct.StopUsing();
    }
  }

  /// <summary>
  /// Runs while the button stays held and no interrupt occurs. Once every instance is in operation,
  /// energy is consumed every frame, and the wait ends with the empty sound when the slot runs dry.
  /// While blocking, the block button holds the shield.
  /// </summary>
  IEnumerator WaitForRelease(ConstructSlot slot)
  {
    GameButton constructButton = blocking ? GameButton.block : GameButton.useConstruct;
    while(input.GetButton(constructButton) && !constructInterrupted)
    {
      if(allConstructsInOperation && !slot.ConsumeEnergy())
      {
        PlayConstructEmptySound();
        break;
      }
      yield return null;
    }

  }

  public void EnterFreeze(ConstructAttachment attachment)
  {
    // Every attachment is recorded even when already frozen, so BreakAllFreezers can destroy them
    // all; only the first one starts FreezeModeImpl.
    AddFreezingAttachment(attachment);

    if(frozen)
      return;

    frozen = true;
    StartCoroutine("FreezeModeImpl");
  }

  /// <summary>
  /// Freeze sequence: force-interrupt and remove the current constructs, select nothing, wait until
  /// ExitFreeze clears frozen, wait for any saw use to finish, then restore the earlier slot if the
  /// character is still alive.
  /// </summary>
  IEnumerator FreezeModeImpl()
  {
    coroutines.Add("FreezeModeImpl");

    // Store old slot, will not be the current slot anymore when activeConstructslot
    // is shield that got empty.
    ConstructSlot oldConstructSlot = activeConstructSlot;

    if(activeConstructSlot.prefab &&
      activeConstructSlot.prefab.GetComponent<Construct>() is ConstructShield)
      oldConstructSlot = _prevActiveSlot;

    // Forced interrupt without the one-second pause.
    InterruptConstruct(false, true);

    foreach(Construct construct in activeConstructs)
    {
      if((bool)construct)
        construct.Deselect();
    }
    activeConstructs.Clear();
    usingConstruct = false;

    SelectConstruct(null);

    while(frozen)
      yield return null;

    // When the thaw came from sawing, the use button is blocked until the earlier slot has been
    // selected again and is unblocked at the end.
    if(sawing)
      input.BlockButton(GameButton.useConstruct);

    while(usingConstruct)
      yield return null;

    foreach(Construct construct in activeConstructs)
    {
      if((bool)construct)
        construct.Deselect();
    }
    activeConstructs.Clear();
    usingConstruct = false;

    if(character.stats.alive)
      SelectConstruct(oldConstructSlot);

    input.UnblockButton(GameButton.useConstruct);
    yield return null;

    coroutines.Remove("FreezeModeImpl");
  }

  /// <summary>
  /// Clearing frozen releases the wait in FreezeModeImpl; the freezing attachments are then
  /// destroyed.
  /// </summary>
  void ExitFreeze()
  {
    frozen = false;
    BreakAllFreezers();
  }

  Coroutine Saw()
  {
    return StartCoroutine(SawImpl());
  }

  /// <summary>
  /// Saw sequence: once saw is allowed, select the break-freeze slot and use it. If the character
  /// is still frozen afterwards, it switches to no construct so no weapon is shown until the thaw.
  /// </summary>
  IEnumerator SawImpl()
  {
    coroutines.Add("SawImpl");

    if(sawing)
    {
      coroutines.Remove("SawImpl");
      yield break;
    }

    // wait until allowed
    while(!character.meta.IsAllowed(MoveType.saw))
    {
      // abort if input is released
      if(!input.GetButton(GameButton.useConstruct))
      {
        coroutines.Remove("SawImpl");
        yield break;
      }
      yield return null;
    }

    sawing = true;

    // select break freeze construct
    yield return SelectConstruct(breakFreezeConstruct);
    yield return UseConstruct();

    // Switch to empty construct
    if(frozen)
      yield return SelectConstruct(null);

    sawing = false;

    coroutines.Remove("SawImpl");
  }

  Coroutine UseConstruct()
  {
    return StartCoroutine(UseConstructImpl(activeConstructSlot));
  }

  /// <summary>
  /// Core use routine for the given slot. Its phases are the permission wait, the energy check, the
  /// move prevention, spawning the use animation, waiting by interaction type, clean-up, and then
  /// restoring moves.
  /// </summary>
  IEnumerator UseConstructImpl(ConstructSlot slot)
  {
    coroutines.Add("UseConstructImpl");

    if(usingConstruct || slot == null)
    {
      coroutines.Remove("UseConstructImpl");
      yield break;
    }

    bool isShield = slot == shieldConstruct;
    // The break-freeze slot skips the permission wait, so a frozen character can always use it
    // once SawImpl has started it.
    if(slot != breakFreezeConstruct)
    {
      MoveType moveType = isShield ? MoveType.block : MoveType.useConstruct;
      GameButton button = isShield ? GameButton.block : GameButton.useConstruct;

      // wait until allowed
      while(!character.meta.IsAllowed(moveType))
      {
        if(input.GetButton(button))
        {
          yield return null;
        }
        else
        {
          coroutines.Remove("UseConstructImpl");
          yield break;
        }
      }
    }

    // One-shot constructs pay energy once, here. The other types pay per frame in WaitForRelease.
    if(slot.prefab.interactionType == Construct.InteractionType.oneShot && !slot.ConsumeEnergy())
    {
      PlayConstructEmptySound();
      coroutines.Remove("UseConstructImpl");
      yield break;
    }

    // Every path past this point reaches the loop that allows these moves again after the use
    // ends.
    foreach(MoveType mt in slot.prefab.preventMoves)
      character.meta.Prevent(mt);

    usingConstruct = true;
    constructInterrupted = false;
    waitAfterInterrupt = true;

    locationToSpawn = slot.spawnLocation;

    character.enemy.BroadcastMessage("OpponentAttacks", activeConstructSlot.prefab.name, SendMessageOptions.DontRequireReceiver);
    string anim = Utils.PickRandom(slot.prefab.usageAnimations);

    // Started by name so the StopCoroutine call with the same name after the switch can end it if
    // it is still waiting.
    StartCoroutine("PlayUseAnimation", anim);

    foreach(Construct construct in activeConstructs)
    {
      if((bool)construct)
      {
        construct.currentUsageAnimation = character.animation[anim];
        construct.StartUsing();
      }
    }

    constructResumed = false;
    // requiresHold runs until release; oneShot runs until the animation ends. repeatUntilRelease
    // runs until release and then opens a resume window while the animation finishes. A fresh
    // press in that window holds the constructs again and finally waits out the animation.
    switch (slot.prefab.interactionType)
    {
      case Construct.InteractionType.requiresHold:
        yield return StartCoroutine(WaitForRelease(slot));
        StopConstructs();

        break;
      case Construct.InteractionType.oneShot:
        yield return StartCoroutine(WaitForAnimation(slot, anim));
        StopConstructs();

        break;
      case Construct.InteractionType.repeatUntilRelease:
        yield return StartCoroutine(WaitForRelease(slot));
        StopConstructs();

        yield return StartCoroutine(WaitForResume(slot, anim));

        if(constructResumed)
        {
          yield return StartCoroutine(WaitForRelease(slot));
          StopConstructs();

          yield return StartCoroutine(WaitForAnimation(slot, anim));
        }

        break;
    }

    StopCoroutine("PlayUseAnimation");

    if(character.animation[anim] == null)
      Debug.Log("'" + anim + "' not present!");
    else
      character.animation.Blend(anim, 0.0f);

    // After an interrupt, selecting another construct is allowed during a one-second pause and
    // then prevented again, before the loop below allows every move the prefab lists.
    if(constructInterrupted)
    {
      bool containsSelect = System.Array.IndexOf(slot.prefab.preventMoves, MoveType.selectConstruct) >= 0;

      // if selecting new construct was prevented, allow it at this point.
      if(containsSelect)
        character.meta.Allow(MoveType.selectConstruct);

      if(waitAfterInterrupt)
        yield return new WaitForSeconds(1f);

      if(containsSelect)
        character.meta.Prevent(MoveType.selectConstruct);
    }

    foreach(MoveType mt in slot.prefab.preventMoves)
      character.meta.Allow(mt);

    usingConstruct = false;

    coroutines.Remove("UseConstructImpl");
  }

  /// <summary>
  /// Opens the resume window. Because WaitForAnimation sets waitingForAnim before its first yield,
  /// the flag is already true when the loop below starts.
  /// </summary>
  IEnumerator WaitForResume(ConstructSlot slot, string anim)
  {
    coroutines.Add("WaitForResume");

    StartCoroutine(WaitForAnimation(slot, anim));

    constructResumed = false;
    while(waitingForAnim && !constructResumed)
    {
      if(!constructInterrupted && input.GetButtonDown(GameButton.useConstruct))
      {
        foreach(Construct construct in activeConstructs)
        {
          // Any instance that accepts the resume is enough to resume the whole use.
          if(construct.ResumeUsing())
            constructResumed = true;
        }
      }

      yield return null;
    }

    coroutines.Remove("WaitForResume");
  }

  /// <summary>
  /// Waits until the animation completes, an interrupt occurs, or the Timer created with 6f
  /// expires. That timer bounds the wait even if the animation never reaches its end.
  /// </summary>
  IEnumerator WaitForAnimation(ConstructSlot slot, string anim)
  {
    coroutines.Add("WaitForAnimation");

    waitingForAnim = true;

    AnimationState state = character.animation[anim];
    Timer t = new Timer(6f);
    character.animation.CrossFade(anim);
    while(state.normalizedTime < 1.0f && !constructInterrupted)
    {
      if(t.expired)
        break;
      yield return null;
    }

    waitingForAnim = false;
    coroutines.Remove("WaitForAnimation");
  }

  /// <summary>
  /// Starts the use animation only once every instance is in operation. With no instances it waits
  /// until UseConstructImpl stops it by name.
  /// </summary>
  IEnumerator PlayUseAnimation(string anim)
  {
    AnimationState state = character.animation[anim];

    if(state == null)
    {
      Debug.LogWarning("Animation '" + anim + "' not found for '" + gameObject.name + "'!");
      yield break;
    }

    character.animation[anim].normalizedTime = 0.0f;

    while(!allConstructsInOperation)
      yield return null;

    character.animation.CrossFade(anim);
  }

  void InterruptConstruct()
  {
    InterruptConstruct(true, false);
  }

  /// <summary>
  /// Forced interrupts come from freezing; the default overload, used on hits, asks for the
  /// one-second pause after the use ends.
  /// </summary>
  void InterruptConstruct(bool wait, bool forceInterrupt)
  {
    foreach(Construct construct in activeConstructs)
    {
      if((bool)construct)
        construct.Interrupt(forceInterrupt);
    }

    constructInterrupted = true;
    waitAfterInterrupt = wait;
  }

  /// <summary>
  /// Returns blocked when blocking, which only notifies a shield that is the first instance, and
  /// cooldown within the harm cooldown. Otherwise damage is scaled by DamageSensitivity when
  /// present, applied and scored. A hit reaction follows only when getHit is allowed or the hit was
  /// fatal.
  /// </summary>
  public DamageResult DoHarm(float damage, DamageType damageType, int toppleHits, bool canInterrupt, float force)
  {
    DamageResult damageResult = DamageResult.ignored;

    if(blocking)
    {
      if(activeConstructs.Count > 0 && activeConstructs[0] is ConstructShield)
      {
        ConstructShield shield = (ConstructShield)activeConstructs[0];

        if((bool)shield)
          shield.OnShieldHit();
      }
      damageResult = DamageResult.blocked;
    }
    else if(!harmCooldown)
    {
      harmCooldown = new Timer(0.1f);

      if(damageSensitivity)
        damage = damageSensitivity.GetDamage(damage, damageType);

      // apply damage
      character.stats.DoHarm(damage);

      Scoring.instance.DoHarmScore(gameObject, damageType);

      if(character.meta.IsAllowed(MoveType.getHit) || !character.stats.alive)
      {
        // Do not interrupt construct, if it must be completed first
        foreach(Construct construct in activeConstructs)
        {
          // A single non-interruptable instance prevents the interrupt for this hit.
          if(!construct.interruptable)
            canInterrupt = false;
        }

        if(canInterrupt)
          InterruptConstruct();

        bool doesTopple = CheckFall(toppleHits);
        if(!doesTopple)
          StartCoroutine("GetHitImpl");
        else
        {
          // A topple interrupts the constructs even when canInterrupt was cleared above.
          InterruptConstruct();
          StartCoroutine("FallOverImpl", force);
        }
      }

      damageResult = DamageResult.success;
    }
    else
      damageResult = DamageResult.cooldown;

    return damageResult;
  }

  /// <summary>
  /// Returns true for a dead character that has not fallen yet. Each topple hit adds one timestamp,
  /// and hitsBeforeFall 3 with hitsCountTime 3 works like this: hits at 1, 2 and 3.5 span 2.5
  /// seconds and topple. Hits at 1, 2 and 4.5 span 3.5 seconds and do not topple, until a hit at 5
  /// gives 2, 4.5 and 5. A single hit with toppleHits 3 topples at once, and toppleHits 0 records
  /// nothing.
  /// </summary>
  bool CheckFall(int toppleHits)
  {
    if(fallen)
      return false;

    if(!character.stats.alive)
      return true;

    // don't fall over if toppleHits < 0 or fallover is not allowed
    if(toppleHits < 0 || !character.meta.IsAllowed(MoveType.fallover))
      return false;

    float now = Time.timeSinceLevelLoad;

    for(int i = 0; i < toppleHits; i++)
    {
      // don't store more hits than needed: the oldest makes room for the new one
      if(hitMoments.Count >= hitsBeforeFall)
        hitMoments.RemoveAt(0);
      hitMoments.Add(now);
    }

    // if not enough hits so far, just return
    if(hitMoments.Count < hitsBeforeFall)
      return false;

    // check time for last x hits
    int firstHitMoment = hitMoments.Count - hitsBeforeFall;
    float deltaTime = now - hitMoments[firstHitMoment];

    // falls within time limit, return true
    if(deltaTime <= hitsCountTime)
    {
      hitMoments.Clear();
      return true;
    }

    // remove first hit if it's too old; makes sure hitMoments doesn't grows forever
    while(hitMoments.Count > hitsBeforeFall)
      hitMoments.RemoveAt(0);

    return false;
  }

  /// <summary>
  /// Hit reaction: it blocks actions, blends a random hit animation at full weight, and allows
  /// block again at 60 percent. Everything else is allowed again when the animation ends or stops
  /// playing.
  /// </summary>
  public IEnumerator GetHitImpl()
  {
    coroutines.Add("GetHitImpl");

    if(hitAnimations == null || hitAnimations.Length == 0) {
      Debug.LogWarning(gameObject.name + " has no hit animations!");
      coroutines.Remove("GetHitImpl");
      yield break;
    }

    character.meta.Prevent(MoveType.useConstruct);
    character.meta.Prevent(MoveType.move);
    character.meta.Prevent(MoveType.jump);
    character.meta.Prevent(MoveType.crouch);
    character.meta.Prevent(MoveType.block);
    character.meta.Prevent(MoveType.sideStep);

    string anim = Utils.PickRandom(hitAnimations);

    AnimationState state = character.animation[anim];

    state.normalizedTime = 0.0f;
    character.animation.Blend(anim, 1f);

    // block can be allowed before get hit animation ends
    while(character.animation.IsPlaying(anim) && state.normalizedTime < 0.6f)
      yield return null;
    character.meta.Allow(MoveType.block);

    while(character.animation.IsPlaying(anim) && state.normalizedTime < 1.0f)
      yield return null;

    character.animation.Blend(anim, 0.0f);

    character.meta.Allow(MoveType.useConstruct);
    character.meta.Allow(MoveType.move);
    character.meta.Allow(MoveType.jump);
    character.meta.Allow(MoveType.crouch);
    character.meta.Allow(MoveType.sideStep);

    coroutines.Remove("GetHitImpl");
  }

  /// <summary>
  /// Called by name when the enemy's FallOverImpl broadcasts to this character. Unless
  /// attackWhenOpponentDown is set, attacks stay prevented until OpponentRisen.
  /// </summary>
  void OpponentDown()
  {
    StartCoroutine("Smirk");

    if(attackWhenOpponentDown == true)
      return;

    character.meta.Prevent(MoveType.useConstruct);
  }

  IEnumerator Smirk()
  {
    yield return new WaitForSeconds(0.5f);
    // Needs a CharacterSounds component on a child object.
    GetComponentInChildren<CharacterSounds>().PlaySmirkSound();
  }

  void OpponentRisen()
  {
    if(attackWhenOpponentDown == true)
      return;

    character.meta.Allow(MoveType.useConstruct);
  }

  /// <summary>
  /// Each freezing attachment's DestructableObject takes 1000 damage. The list is then replaced
  /// with an empty one whether or not any were found.
  /// </summary>
  void BreakAllFreezers()
  {
    if(currentlyFreezingConstructs == null || currentlyFreezingConstructs.Count == 0)
      return;

    foreach(ConstructAttachment cat in currentlyFreezingConstructs)
    {
      DestructableObject dObj = cat.GetComponentInChildren<DestructableObject>();
      if(dObj)
        dObj.Harm(1000);
    }

    _currentlyFreezingConstructs = new List<ConstructAttachment>();
  }

  /// <summary>
  /// Plays only when enabled, configured, loaded and not already playing, then stays disabled until
  /// the use button is released.
  /// </summary>
  void PlayConstructEmptySound()
  {
    if(!emptySoundEnabled)
      return;

    if(playConstructEmptySound && constructEmptyClip != null && !constructEmptyClip.isRunning)
    {
      constructEmptyClip.PlayOnce();
      emptySoundEnabled = false;
    }
  }

  /// <summary>
  /// A living character falls only when fallover is allowed and it is grounded, while a dead one
  /// always falls. It slides backwards during the fall animation at fallSpeed times forceFactor
  /// units per second, so 3 and 2 give 6. It stays down while dead, then for stayDownTime, gets up
  /// and allows all ten prevented moves again.
  /// </summary>
  IEnumerator FallOverImpl(float forceFactor)
  {
    coroutines.Add("FallOverImpl");

    if(character.stats.alive)
    {
      // if allowed and we're grounded, don't fall through the floor
      if(!character.meta.IsAllowed(MoveType.fallover) || !character.groundedChecker.isGrounded)
      {
        coroutines.Remove("FallOverImpl");
        yield break;
      }
    }

    // Stops CheckFall from triggering another fall until this sequence ends; if the character
    // stays dead, the flag stays set.
    fallen = true;
    character.enemy.BroadcastMessage("OpponentDown", SendMessageOptions.DontRequireReceiver);

    // Prevent a lot
    character.meta.Prevent(MoveType.fallover);
    character.meta.Prevent(MoveType.block);
    character.meta.Prevent(MoveType.saw);
    character.meta.Prevent(MoveType.crouch);
    character.meta.Prevent(MoveType.getHit);
    character.meta.Prevent(MoveType.jump);
    character.meta.Prevent(MoveType.move);
    character.meta.Prevent(MoveType.rotate);
    character.meta.Prevent(MoveType.sideStep);
    character.meta.Prevent(MoveType.useConstruct);

    // break all freezing constructs
    if(!character.stats.alive && frozen)
      BreakAllFreezers();

    // transition into fall animation
    AnimationState fallAnim = character.animation[fallOverAnimation];
    fallAnim.normalizedTime = 0.0f;
    character.animation.CrossFade(fallOverAnimation);

    // move characters a bit in their fall direction
    Vector3 fallDir = -transform.forward;
    while(fallAnim.normalizedTime < 1.0f)
    {
      character.controller.Move(fallDir * fallSpeed * Time.deltaTime * forceFactor);
      yield return null;
    }

    // start lying on the ground
    AnimationState downAnim = character.animation[stayDownAnimation];
    downAnim.normalizedTime = 0.0f;

    character.animation.CrossFade(stayDownAnimation);

    // stay on the ground while dead
    while(!character.stats.alive)
      yield return null;

    yield return new WaitForSeconds(stayDownTime);

    // get up
    AnimationState getupAnim = character.animation[getUpAnimation];
    getupAnim.normalizedTime = 0.0f;

    character.animation.CrossFade(getUpAnimation);

    while(getupAnim.normalizedTime < 1.0f)
      yield return null;

    character.animation.Blend(fallOverAnimation, 0.0f);
    character.animation.Blend(stayDownAnimation, 0.0f);
    character.animation.Blend(getUpAnimation, 0.0f);

    character.enemy.BroadcastMessage("OpponentRisen", SendMessageOptions.DontRequireReceiver);

    fallen = false;
    character.meta.Allow(MoveType.fallover);
    character.meta.Allow(MoveType.block);
    character.meta.Allow(MoveType.saw);
    character.meta.Allow(MoveType.crouch);
    character.meta.Allow(MoveType.getHit);
    character.meta.Allow(MoveType.jump);
    character.meta.Allow(MoveType.move);
    character.meta.Allow(MoveType.rotate);
    character.meta.Allow(MoveType.sideStep);
    character.meta.Allow(MoveType.useConstruct);

    coroutines.Remove("FallOverImpl");
  }

  /// <summary>
  /// RequireReceiver makes Unity log an error for any instance without a matching method.
  /// </summary>
  public void SendToConstruct(string message)
  {
    foreach(Construct construct in activeConstructs)
      construct.SendMessage(message, SendMessageOptions.RequireReceiver);
  }

  /// <summary>
  /// Spawns using constructToSpawn and locationToSpawn; a bothHands slot gives one instance in each
  /// hand.
  /// </summary>
  public void SpawnConstruct()
  {
    if(locationToSpawn == ConstructSlot.SpawnLocation.bothHands)
    {
      SpawnConstruct(SpawnLocation2Transform(ConstructSlot.SpawnLocation.leftHand));
      SpawnConstruct(SpawnLocation2Transform(ConstructSlot.SpawnLocation.rightHand));
    }
    else
    {
      SpawnConstruct(SpawnLocation2Transform(locationToSpawn));

    }

  }

  /// <summary>
  /// Does nothing when no prefab is pending. The instance is placed at the mount's pose, added to
  /// activeConstructs, and given this character's colliders and the mount.
  /// </summary>
  void SpawnConstruct(Transform spawnTransform)
  {
    if(constructToSpawn == null)
      return;

    GameObject con = (GameObject)Instantiate(constructToSpawn.gameObject, spawnTransform.position, spawnTransform.rotation);
    Construct construct = con.GetComponentInChildren<Construct>();
    activeConstructs.Add(construct);

    construct.Select(this.gameObject, this.gameObject.GetComponentsInChildren<Collider>(), spawnTransform);
  }

  Transform SpawnLocation2Transform(ConstructSlot.SpawnLocation location)
  {
    Transform result;

    switch(location)
    {
      case ConstructSlot.SpawnLocation.leftHand:
        result = leftSpawnpoint;
        break;
      case ConstructSlot.SpawnLocation.rightHand:
        result = rightSpawnpoint;
        break;
      case ConstructSlot.SpawnLocation.head:
        // A missing head mount falls back to the character's own transform.
        result = (headSpawnpoint != null? headSpawnpoint : this.transform);
        break;
      case ConstructSlot.SpawnLocation.unspecified:
      default:
        result = this.transform;
        break;
    }

    return result;
  }

  /// <summary>
  /// GetName looks up by value, so this returns the button's value when it is below the member
  /// count and 0 otherwise. For a GameButton numbered 0 to n-1, it is just the button's numeric
  /// value.
  /// </summary>
  static int Button2Int(GameButton button)
  {
    int i;
    int[] numbers = (int[]) System.Enum.GetValues( typeof( GameButton ) );
    string buttonName = button.ToString();

    for(i = 0; i < numbers.Length; i++)
    {
      string name = System.Enum.GetName( typeof( GameButton ), i );
      if(name == buttonName)
        return i;
    }

    return default(int);
  }

  void SortConstructs()
  {
    constructSlots.Sort(new ConstructSorter());
  }

  /// <summary>
  /// Runs in the editor when gizmos are drawn; this is where the sortConstructs toggle takes
  /// effect.
  /// </summary>
  void OnDrawGizmos()
  {
    if(sortConstructs)
      SortConstructs();

    sortConstructs = false;
  }

  /// <summary>
  /// Orders slots by ascending button number; slots with the same button compare equal, and
  /// List.Sort may reorder them.
  /// </summary>
  internal class ConstructSorter : IComparer<ConstructSlot>
  {
    public int Compare(ConstructSlot lhs, ConstructSlot rhs)
    {
      int sortNumberL = CharacterCombatController.Button2Int(lhs.button);
      int sortNumberR = CharacterCombatController.Button2Int(rhs.button);

      if(sortNumberL != sortNumberR)
      {
        if(sortNumberL > sortNumberR)
          return 1;
        else
          return -1;
      }
      else
        return 0;
    }
  }

}
