using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// AI controller, uses lots of asynchronous methods
/// </summary>
public class AIBrain : MonoBehaviour
{
	protected Character character;
    protected Transform rangeCenter;
	public AIInput input;

	private Transform _trans;
	/// <summary>
	/// Caches transform on first use. The setter overrides the cached value.
	/// </summary>
	protected Transform trans
	{
		get
		{
			if (_trans == null)
			{
				_trans = transform;
			}
			return _trans;
		}
		set
		{
			_trans = value;
		}
	}
	private Transform _playerTrans;
	/// <summary>
	/// Looked up by the Player tag on first use and cached afterwards.
	/// </summary>
	protected Transform playerTrans
	{
		get
		{
			if (_playerTrans == null)
			{
				_playerTrans = GameObject.FindWithTag("Player").transform;
			}
			return _playerTrans;
		}
		set
		{
			_playerTrans = value;
		}
	}
	protected bool cornered;
	protected bool wasResponding;
	protected bool evadeRolled;					// whether the present threats have had their evade roll
	protected GameButton lastResponse;
	protected Vector3 desiredPosition;
	protected Vector3 rangeLimit;
	public bool preventAttack;					// can be set by other scripts
	protected bool attacking;					// whether we're in the middle of attack operations
	protected bool moving;						// whether moving to desired position
	protected bool stopMoving;					// can be set by other scripts
	protected bool gettingOpen;					// whether an evasive movement is running
	protected Vector3 toDesiredPosition
	{
		get { return desiredPosition - trans.position; }
	}
	protected Vector3 toPlayer
	{
		get { return playerTrans.position - trans.position; }
	}
	private FightingAxis fightingAxis;

	public bool canJump = true;
	public float responseTime = 0.2f;			// wait time before responding to incoming constructs
	public float activeTime = 1f;
	public float rangeRadius = 20f;				// allowed range from center of range indicator
	public float corneredThreshold = 1f;		// initiate sidestepping when closer than this
	public float jumpDistance = 1.2f;           // closer than this, use LMB instead of jump
	public float closeEnough = 0.1f;			// arrival tolerance for moving behavior
	public float constructRangeVariation = 0.2f;    // percent variation for range bounds around construct's preferred range
	public float attackDurationLimit = 5f;		// timeout for imprecise polling movement
	public float attackInterval = 1.2f;			// minumum time between attacks
	public float minFreezeTime = 2f;			// time to hit "use construct" at earliest
	public float maxFreezeTime = 4f;			// time to hit "use construct" at latest
    /// <summary>
    /// Indexed by the number of consecutive repeats of the player's latest construct: 0, 1 or 2.
    /// </summary>
    public float[] evadeProbabilities = new float[] { 0.7f, 0.85f, 1f };
	protected float evadeProbability = 0.7f;    // deck-assigned incoming construct response probability
	protected List<string> memory = new List<string>();                 // deck-assigned record of recent constructs
	protected List<Construct> detectedConstructs = new List<Construct>();       // locally detected constructs
	protected GameButton[] sidestepButtons = new GameButton[] { GameButton.up, GameButton.down }; // valid sidestep buttons

	//used for debugging
	public List<string> coroutines = new List<string>();

	//send a button press to the input controller
	private void PressButton(GameButton button) { input.PressButton(button); }

	/// <summary>
	/// Needs objects tagged FightingAxis, ArenaCenter and Player. The two coroutines started here
	/// loop for the object's lifetime.
	/// </summary>
	void Awake()
	{
		//set up a reference to the fighting axis and get other transforms
		fightingAxis = GameObject.FindWithTag("FightingAxis").GetComponent<FightingAxis>();
		trans = transform;
		character = GetComponent<Character>();

		input = GetComponent<AIInput>();
		
		//a transform used for orientation and information
		Transform ca = GameObject.FindGameObjectWithTag("ArenaCenter").transform;

		//assign the arena center in desired position container and recognition container
		SetRangeCenter(ca);

		//for now just use the first value as the default
		evadeProbability = evadeProbabilities[0];

		//the corneredness detection process
		StartCoroutine(DetectCornering());

		//the programmed response capacity
		StartCoroutine(DetectIncoming());
	}

    public void SetRangeCenter(Transform t)
    {
        rangeCenter = t;
    }

	//scare off by freeze parry
	void EnterFreeze(ConstructAttachment attachment)
	{
		// Restarts the wait so every new freeze gets a fresh random delay.
		if (character.combat.isFrozen)
			StopCoroutine("OnEnterFreeze");

		//wait to end the freeze
		StartCoroutine("OnEnterFreeze");
	}

	//wait to end the freeze
	IEnumerator OnEnterFreeze()
	{
		float wait = Random.Range(minFreezeTime, maxFreezeTime);
		Timer timer = new Timer(wait);

		while (timer) yield return null;

		PressButton(GameButton.useConstruct);
	}

	//attack the player on launch opportunity
	void Update()
	{
		// AttackImpl bails out without setting attacking when no slot is ready, so another attempt
		// starts next frame.
		if (!attacking)
		{
			Attack();
		}
	}
    
	//programmed response capacity
	void OpponentAttacks(string constructName)
	{
		Memorize(constructName);
		CalculateEvadeProbability();
	}
    //debase enemy evade capacity
    void Memorize(string constructName)
    {
        //enqueue
        memory.Add(constructName);

        //forget old memories
        while (memory.Count > evadeProbabilities.Length)
        {
            // Keeps at most evadeProbabilities.Length names, oldest first out. This keeps the
            // index in CalculateEvadeProbability in range.
            memory.RemoveAt(0);
        }
    }
    //counts recent same-recognition constructs
    void CalculateEvadeProbability()
    {
        // With fewer than two memories the previous probability is kept.
        if (memory.Count < 2) return;

        int i = memory.Count - 1;
        int pseudolethalAttacks = 0;
        // Counts trailing equal names. [A,B,B] gives 1 (0.85), [A,A,A] gives 2 (1.0), and [A,B]
        // gives 0 (0.7).
        while(i >= 1 && memory[i] == memory[i - 1])
        {
            i--;
            pseudolethalAttacks++;
        }

        evadeProbability = evadeProbabilities[pseudolethalAttacks];
    }

	//detects a cornered state
	IEnumerator DetectCornering()
	{
		while (true)
		{
			//get the spot on the arena radius circle that we would be colliding with in a normalized way
			Vector3 dir = Utils.FlattenY(toPlayer);
			
			// Skips frames where the player is almost straight above or below, since that
			// direction cannot be normalized.
			if (dir.sqrMagnitude >= 0.001f)
			{
				// The point where a ray from here toward the player leaves the allowed range
				// circle.
				rangeLimit = Utils.GetSphereIntersection(rangeCenter.position, rangeRadius, trans.position, dir.normalized);
				
				float fromEdgeSqr = Utils.FlattenY(rangeLimit - trans.position).sqrMagnitude;
				float thresholdSqr = corneredThreshold * corneredThreshold;
				// Cornered only when both the range edge and the player are inside the threshold.
				cornered = fromEdgeSqr < thresholdSqr && Utils.FlattenY(toPlayer).sqrMagnitude < thresholdSqr;
				
                if (cornered && !gettingOpen) GetOpen();
			}

			yield return null;
		}
	}

	//determines how to respond to constructs in the scene
	IEnumerator DetectIncoming()
	{
		//variable indicates if we should start sidestepping or not -- skip over 1 frame each iteration
		WaitForSeconds preResponse = new WaitForSeconds(responseTime);
		while (true)
		{
			//clear old information
			detectedConstructs.Clear();

			//go through all constructs -- check if they're dangerous and include them as things we should respond to
			GameObject[] foundConstructs = GameObject.FindGameObjectsWithTag("Construct");
			foreach (GameObject go in foundConstructs)
			{
				//analyze for relevance
				Construct c = go.GetComponentInChildren<Construct>();
				if (IsDangerous(c))
				{
					detectedConstructs.Add(c);
				}
			}

			//make a decision on how to respond to the existing dangerous constructs
			if (detectedConstructs.Count > 0)
			{
				//if constructs were detected previously, the direction to move is persisted
				//to prevent alternation between up and down directions
				if (wasResponding)
				{
					// Repeats the same evasive button every frame while threats persist, so it
					// never alternates up and down.
					PressButton(lastResponse);
				}
				//if constructs are now detected for the first time and we haven't hit
				//the limit of evasions that we're supposed to do, decide on evasion
				else if (!evadeRolled)
				{
					// One roll for the threats; while they stay in range a failed roll stands.
					evadeRolled = true;
					//check if we're going to evade
                    bool responding = false;
                    int counter = 0;
                    // Each construct gets its own roll. At 0.7 with two constructs the chance to
                    // evade is 1 − 0.3² = 0.91.
                    while (counter < detectedConstructs.Count)
                    {
                        if (Random.value < evadeProbability)
                        {
                            responding = true;
                            break;
                        }
                        counter++;
                    }

					//go ahead and evade if that was the verdict
					if (responding)
					{
						// Reaction delay. The detected constructs are not rescanned during it.
						yield return preResponse;
						float distSqr = Utils.FlattenY(toPlayer).sqrMagnitude;
						const float counterDist = 8f;
						// At 4 units the chance is 16/64 = 0.25 to sidestep, otherwise jump. At 8
						// units or more, or when it can't jump, it always sidesteps.
						float counterChance = distSqr / (counterDist * counterDist);
						GameButton response = !canJump || Random.value < counterChance ? Utils.PickRandom(sidestepButtons) : GameButton.jump;
						PressButton(response);
						lastResponse = response;
						wasResponding = true;
					}
				}
			}
			else if (evadeRolled)
			{
				//wait default period before susbsequent constructs can be dealt with
				yield return new WaitForSeconds(0.3f);
				// After 0.3 s without threats, the next threat gets a fresh evade roll.
				wasResponding = false;
				evadeRolled = false;
			}

			yield return null;
		}
	}

	//check to see if a construct might be dangerous -- could also check if we're facing the incoming construct
	//and find its velocity vector from a moment ago to improve checking algorithm
	bool IsDangerous(Construct c)
	{
		if (c == null) return false;
		
		//find the square of the nearby range
		float dist = (c.transform.position - trans.position).sqrMagnitude;
		float range = (c.scareRange * c.scareRange);
		// Ignores constructs whose owner is tagged Opponent. A threat must be lethal and inside
		// its scareRange.
		return c.owner.tag != "Opponent" && c.isLethal && dist < range;
	}

	//move to desired position
	IEnumerator MoveTo(float targetDistance)
	{
		// Only one MoveTo runs at a time. A second call ends immediately.
		if (moving) yield break;
		moving = true;
		desiredPosition = GetDesiredPosition(targetDistance);
		
		// Arrival is checked on the horizontal plane only. stopMoving lets AttackImpl cancel the
		// move.
		while (Utils.FlattenY(toDesiredPosition).sqrMagnitude > closeEnough * closeEnough && !stopMoving)
		{
			//this method is not compatible with cornered state movement
			while (gettingOpen)
				yield return null;
			
			//find direction to head in, if we're a little bit too close or far away then try to 
			//correct for it
			desiredPosition = GetDesiredPosition(targetDistance);
			// Moves only along the fighting axis. The sign of the projection picks right or left.
			GameButton b = (Vector3.Dot(toDesiredPosition.normalized, fightingAxis.xAxis) > 0f ? GameButton.right : GameButton.left);
			PressButton(b);
			
			yield return null;
		}
		
		moving = false;
		// Reset here so the next MoveTo is not cancelled immediately.
		stopMoving = false;
	}

	//get the movement goal
	Vector3 GetDesiredPosition(float distanceFromPlayer)
	{
		//project a point from the target onto the enemy's current Z-axis to get the desired position
		//with no overlook for the radius range
		Vector3 rawPosition = playerTrans.position + (-toPlayer.normalized * distanceFromPlayer);

		//determine possible adjustment for range
		if ((rawPosition - rangeCenter.position).sqrMagnitude > rangeRadius * rangeRadius)
		{
			//find the ray that we're colliding with geometrically, NOT colliding with the raw position
			rawPosition = Utils.GetSphereIntersection(rangeCenter.position, rangeRadius, trans.position, -toPlayer.normalized);
		}

		return rawPosition;
	}

	//initiate an attack
	private Coroutine Attack()
	{
		return StartCoroutine("AttackImpl");
	}
	IEnumerator AttackImpl()
	{
        // Returns without setting attacking, so Update retries next frame.
        if(character.combat.activeConstructSlot == null || character.combat.activeConstructSlot.prefab == null || attacking
            ||character.combat.activeConstructSlot == null) yield break;

		attacking = true;

        // Switches construct when out of energy, and otherwise 40% of the time anyway.
        if (!character.combat.activeConstructSlot.hasEnergy || Random.value > 0.6f)
        {
            //pick a new construct and effectively start the cooldown
            ConstructSlot s = character.combat.RandomSlot();
            PressButton(s.button);
            yield return new WaitForSeconds(0.2f);

            if (character.combat.activeConstructSlot == null)
            {
                attacking = false;
                yield break;
            }
        }

		//get the range
		float minRange = (1 - constructRangeVariation) * character.combat.activeConstructSlot.preferredRange;
		float maxRange = (1 + constructRangeVariation) * character.combat.activeConstructSlot.preferredRange;

		//move closer if necessary
		float sqrRange = toPlayer.sqrMagnitude;
		float altRange = Random.Range(minRange, maxRange);
		if (sqrRange < minRange * minRange || sqrRange > maxRange * maxRange)
		{
			StartCoroutine(MoveTo(altRange));
			Timer t = new Timer(attackDurationLimit);
			while (moving)
			{
				// When the timer runs out, stops moving and switches to the slot that suits the
				// current distance.
				if (t && moving)
				{
					yield return null;
				}
				else
				{
					//preempt movement with the correct change
					stopMoving = true;
					ConstructSlot s = character.combat.BestRangeSlot(toPlayer.sqrMagnitude);
					PressButton(s.button);
					
					//change slots
					if (character.combat.activeConstructSlot != s)
					{
						//effectively start cooldown
						yield return new WaitForSeconds(0.2f);
					}
					// MoveTo sees stopMoving on its next step, exits, and clears moving.
					break;
				}
			}
		}

		//hit attack if we're close enough
        GameButton button = GameButton.useConstruct;
		if (!preventAttack) PressButton(button);
		// With attackInterval 1.2 the next attack waits between 0.84 and 1.56 s.
		yield return new WaitForSeconds(Random.Range(0.7f, 1.3f) * attackInterval);
		attacking = false;
	}

	//attempt to sidestep or jump out of a cornered position
	private Coroutine GetOpen()
	{
        if (!canJump)
        {
            return StartCoroutine(SideStepImpl());
        }

        // The integer Random.Range excludes its maximum, so this yields 1 or 2 with equal odds.
        int stepOption = Random.Range(1, 3);
        IEnumerator movementMethod;
        switch (stepOption)
        {
            case 1:
                movementMethod = JumpOverImpl();
                break;
            case 2:
                movementMethod = SideStepImpl();
                break;
            default:
                movementMethod = JumpOverImpl();
                break;
        }

		return StartCoroutine(movementMethod);
	}

	//slip around player to flank or evade
	IEnumerator SideStepImpl()
	{
		// The flag blocks a second evasive routine while one runs. MoveTo also waits on it.
		if (gettingOpen) yield break;
		//lock against multi-start behavior
		gettingOpen = true;
		
		while (cornered)
		{
			//decide which direction to move by throwing the projection on the Z axis and re-projecting on the X axis
			GameButton button = Vector3.Dot((rangeCenter.position - trans.position).normalized, fightingAxis.zAxis) < 0f 
				? GameButton.down : GameButton.up;
			PressButton(button);
			
			//wait a frame and provide time for unlocking and overall exponential backoff
			yield return null;
			// Two frames per press.
			yield return null;
		}
		
		//forget that we were in the cornered state after moving out of the area
		gettingOpen = false;
	}

	//jump over player to dodge projectiles and evade, midair behavior not implemented
	IEnumerator JumpOverImpl()
	{
		if (gettingOpen) yield break;
		gettingOpen = true;
		// The direction is fixed once from the facing at the start of the jump.
		GameButton directional = Vector3.Dot(trans.forward, fightingAxis.xAxis) > 0f ? GameButton.right : GameButton.left;
		
		// Holds the direction and jump buttons every frame for 2 s.
		Timer t = new Timer(2f);
		while (t)
		{
			PressButton(directional);
			PressButton(GameButton.jump);
			yield return null;
		}
		
		gettingOpen = false;
	}

	void OnDrawGizmosSelected()
	{
		//desired position
		Gizmos.color = Utils.FlattenY(toDesiredPosition).sqrMagnitude <= closeEnough * closeEnough 
			? Color.green : Color.blue;
		Gizmos.DrawSphere(desiredPosition, 0.2f);
		
		//range stay
		if (rangeCenter)
		{
			Gizmos.color = Color.yellow;
			DrawCircle(rangeCenter.position, rangeRadius);
		}

		//range limiter
		Gizmos.color = Color.green;
		DrawCircle(transform.position, corneredThreshold);
		Gizmos.DrawLine(transform.position, transform.position + Utils.FlattenY(rangeLimit - transform.position).normalized * corneredThreshold);
		Gizmos.DrawLine(transform.position, transform.position + Utils.FlattenY(toPlayer).normalized * corneredThreshold);
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(rangeLimit, 0.4f);
	}

	void DrawCircle(Vector3 center, float radius)
	{
		const int subdivisions = 36;

		// 36 steps of 10° each close the circle.
		Quaternion q = Quaternion.Euler(0f, 360f / subdivisions, 0f);
		Vector3 prev = center + radius * Vector3.right;
		Vector3 next = center + q * (prev - center);

		for (int i = 0; i < subdivisions; i++)
		{
			Gizmos.DrawLine(prev, next);
			prev = next;
			next = center + q * (next - center);
		}
	}
}
