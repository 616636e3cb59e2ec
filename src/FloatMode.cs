/*
 * Switches every object tagged Player or Opponent between grounded and flying. Setting mode stores
 * the value and starts SetImpl, which waits one frame and then updates each character's animation
 * mode, movement flags and blocked moves. Flying characters each get an Animate loop that bobs
 * them. These loops end once they observe the shared interrupt flag. SetImpl raises that flag for
 * a frame, and grounding any character raises it too. Opponents with an AIBrain get their range
 * center moved to platform when grounded, or to this transform when flying.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FloatMode : MonoBehaviour {
  public enum Mode {
    grounded,
    flying,
  }

  private Mode _mode;
  public Transform platform;

  public List<MoveType> preventedMovesWhileFlying = new List<MoveType> {
    MoveType.jump,
    MoveType.fallover,
  };

  public bool allowToggle = true;

  public Mode mode {
    get {
      return _mode;
    }

    set {
      _mode = value;
      Set(_mode);
    }
  }

  private void Set(Mode m) {
    StartCoroutine(SetImpl(m));
  }

  private bool interrupt = false;
  private IEnumerator SetImpl(Mode m) {
    interrupt = true;
    yield return null;
    interrupt = false;

    // The mode property is read here, and any value other than grounded maps to the flying
    // animation mode.
    var amode = mode == Mode.grounded ? CharacterAnimationSets.AnimationMode.standing : CharacterAnimationSets.AnimationMode.flying;
    foreach (var go in GameObject.FindGameObjectsWithTag("Player")) {
      Set(go, amode);
    }
    foreach (var go in GameObject.FindGameObjectsWithTag("Opponent")) {
      Set(go, amode);

      // If platform is unassigned while grounded, a null focus is handed to the AI.
      Transform focus = m == Mode.grounded ? platform : transform;
      var ai = go.GetComponent<AIBrain>();
      if (ai) {
        ai.SetRangeCenter(focus);
      }
    }
  }

  private void Set(GameObject go, CharacterAnimationSets.AnimationMode amode) {
    go.GetComponent<CharacterAnimationSets>().currentMode = amode;
    go.GetComponent<CharacterMovementController>().flying = amode == CharacterAnimationSets.AnimationMode.flying;
    go.GetComponent<CharacterMovementAnimation>().manageJump = amode != CharacterAnimationSets.AnimationMode.flying;

    var meta = go.GetComponent<CharacterMeta>();
    if (amode == CharacterAnimationSets.AnimationMode.flying) {
      meta.Prevent(preventedMovesWhileFlying);
      StartCoroutine(Animate(go));
    } else {
      meta.Allow(preventedMovesWhileFlying);
      // The interrupt flag is shared, so grounding one character ends the bob loop of every
      // character.
      interrupt = true;
    }
  }

  private IEnumerator Animate(GameObject go) {
    // The random phase, speed and amplitude make characters bob out of step with one another.
    var rnd = Random.Range(0f, 0.5f);
    var spd = Random.Range(0.9f, 1.1f);
    var amp = Random.Range(0.05f, 0.15f);

    var tr = go.GetComponentInChildren<Animation>().transform;
    Vector3 basis = tr.localPosition;

    while (!interrupt && tr != null) {
      // The offset runs from 0 to 2 × amp above the rest position, never below it. For example,
      // with amp 0.1 the character bobs between 0 and 0.2 units up.
      tr.localPosition = basis + Vector3.up*(1 + Mathf.Sin(rnd + Time.time*spd))*amp;
      yield return null;
    }
    // The Unity null test covers the object having been destroyed during the loop; otherwise the
    // rest position is restored.
    if (tr) {
      tr.localPosition = basis;
    }
  }
}
