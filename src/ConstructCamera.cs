using UnityEngine;
using System.Collections;

/*
 * This script allows you to create custom, temporary, camera shots on the fly.
 * It can be made to track the player's fighting axis, point at the character,
 * and find better angles so as not to be obstructed by walls, floors, etc.
 */

/// <summary>
/// Construct camera.
/// </summary>
public class ConstructCamera : MonoBehaviour
{
	/// <summary>
	/// Chooses which transform the construct copies its position and rotation from every
	/// LateUpdate. "none" keeps the scene parent.
	/// </summary>
	public enum PanPositionParent
	{ none, player, enemy }
	public enum LookTargetMode
	{ noTarget, targetPlayer, targetEnemy, targetCenter }

	//the construct's transform
	private Transform trans;

	//the camera's transform
	private Transform cameraTrans;

	//the construct's parent transform
	public PanPositionParent parentTo;

	//the layer on which the construct will operate
	public int layer;

	//the construct's parent transform
	private Transform parentTrans;

	//all the camera spots under this construct
	private CameraFixedSpot[] cameraScripts;

	//the main camera control script
	private CameraControl cameraControl;

	//the target transform for moving cameras
	private Transform playerTargetTrans;
	private Transform enemyTargetTrans;

	//is this or one of its children responsible for positioning the camera -- only one can be alive
	private CameraFixedSpot cameraScript;

	//are we in or exiting a cross fade
	private bool fading;

	//what the construct looks at
	public LookTargetMode lookTarget = LookTargetMode.targetEnemy;
	public TargetLocator.Location characterTarget = TargetLocator.Location.head;
	public EasingType easingType = EasingType.easeOut;
	private bool parentAlive = true;

	/// <summary>
	/// Needs at least one CameraFixedSpot child and objects tagged MainCamera, CameraSystem, Player
	/// and Opponent. Without them the lookups and cameraScripts[0] throw.
	/// </summary>
	void Awake()
	{
		parentTrans = GetParentTransform();

		trans = transform;
		cameraTrans = GameObject.FindWithTag("MainCamera").transform;
		cameraScripts = GetComponentsInChildren<CameraFixedSpot>();

		// The first spot is only a default. OnStartUsing replaces it with the spot closest to the
		// main camera.
		cameraScript = cameraScripts[0];
		cameraControl = GameObject.FindWithTag("CameraSystem").GetComponentInChildren<CameraControl>();
		
		Transform target = null;
		Vector3 center = Vector3.zero;
		playerTargetTrans = GameObject.FindWithTag("Player").GetComponent<TargetLocator>().GetTarget(characterTarget);
		enemyTargetTrans = GameObject.FindWithTag("Opponent").GetComponent<TargetLocator>().GetTarget(characterTarget);

		switch (lookTarget)
		{
			case LookTargetMode.targetPlayer:
				target = playerTargetTrans;
				break;
			case LookTargetMode.targetEnemy:
				target = enemyTargetTrans;
				break;
			case LookTargetMode.targetCenter:
				center = Utils.GetAverage(playerTargetTrans.position, enemyTargetTrans.position);
				break;
		}

		if (target != null)
		{
			//set up all target for all constructs
			foreach (CameraFixedSpot c in cameraScripts)
				c.target = target;
		}
		// Zero here means "no center requested". In targetCenter mode LateUpdate rewrites
		// targetPosition every frame anyway.
		if (center != Vector3.zero)
		{
			foreach (CameraFixedSpot c in cameraScripts)
				c.targetPosition = center;
		}

	}

	//used to manage target transforms on all children
	public Transform targetTransform
	{
		// The getter reads the first spot only. The setter keeps every spot aimed at the same
		// target.
		get { return cameraScripts[0].target; }
		set { foreach (CameraFixedSpot c in cameraScripts) c.target = value; }
	}

	CameraFixedSpot GetClosest()
	{
		float bestDist = Mathf.Infinity;
		//set the first script at first just so it can't be null
		CameraFixedSpot closest = cameraScripts[0];

		for (int x = 0; x < cameraScripts.Length; x++)
		{
			CameraFixedSpot c = cameraScripts[x];
			// Squared distance orders spots the same way as true distance without a square root.
			float dist = (c.transform.position - cameraTrans.position).sqrMagnitude;

			if (dist < bestDist)
			{
				bestDist = dist;
				closest = c;
			}
		}

		return closest;
	}

	//called by a MonoBehavior that has this behavior reference
	public void OnStartUsing()
	{
		// The closest spot is recorded even when a fade is already running, but no second
		// crossfade starts.
		cameraScript = GetClosest();

		//cross fade into the construct for further updates
		if (!fading) StartCoroutine("Crossfade", cameraScript);
	}

	//called by MonoBehaviors that are linked to this behavoir
	public void OnStopUsing()
	{
		//make sure the construct didn't get destroyed when this one was deselected
		if (!parentAlive) return;

		//crossfade back out to the main transform
		StartCoroutine("Crossfade", cameraControl.mainScript);
	}

	//used to cross fade between the construct and another camera script
	IEnumerator Crossfade(CameraScript newScript)
	{
		// CleanUp polls this flag so its fade-out never overlaps a fade-in.
		fading = true;
		
		//cross fade
		yield return cameraControl.CrossFade(newScript, cameraScript.duration, layer, easingType);
		
		//stop the fading process
		fading = false;
	}

	//called by a MonoBehaviour that has a reference to this one
	public void OnDeselect()
	{
		if (!parentAlive) return;
		
		StartCoroutine("CleanUp");
	}

	//used to remove the camera system and wait for parent crossfades to finish
	IEnumerator CleanUp()
	{
		// Cleared before waiting, so OnDeselect or OnStopUsing calls made during cleanup return
		// early.
		parentAlive = false;

		//wait for parent crossfade if its happening
		while (fading) yield return null;

		//cross fade to disable and wait
		yield return cameraControl.CrossFade(null, cameraScript.duration, layer, easingType);

		//destroy this construct now
		Utils.SafeDestroy(gameObject);
	}

	//another way to remove the system -- on the fly without any fancy transition
	public void ManualRemove()
	{
		// Stops any pending crossfade or cleanup so none finishes after the hard cut below.
		StopAllCoroutines();
		parentAlive = false;
		fading = false;

		//remove immediately
		cameraControl.HardCut(null, layer);

		//destroy this construct now
		Utils.SafeDestroy(gameObject);
	}

	//used to constantly update the transform as we usually have a multiplayer camera
	void LateUpdate()
	{
		// Copies the parent's pose instead of being parented, so the shot pans with the chosen
		// character.
		if (!parentTrans) return;

		trans.position = parentTrans.position;
		trans.rotation = parentTrans.rotation;

		// With either character gone, the pose still follows but the look targets are left as they
		// were.
		if (!playerTargetTrans || !enemyTargetTrans) return;

		//if we dynamically track the center of the arena then constantly update
		if (lookTarget == LookTargetMode.targetCenter)
		{
			foreach (CameraFixedSpot c in cameraScripts)
				//update for all children
				c.targetPosition = Utils.GetAverage(playerTargetTrans.position, enemyTargetTrans.position);
		}
	}

	//returns the transform to parent the construct to - used to pan position with character
	protected Transform GetParentTransform()
	{
		// Defaults to the scene parent, which may be null. LateUpdate then does nothing.
		Transform next = transform.parent;

		//attach it to the player transform
		if (parentTo == PanPositionParent.player)
			next = GameObject.FindWithTag("Player").transform;

		//attach it to the enemy transform
		if (parentTo == PanPositionParent.enemy)
			next = GameObject.FindWithTag("Opponent").transform;

		return next;
	}

	void OnDrawGizmos()
	{
		//draw a helper for position
		Gizmos.color = Color.blue;
		Gizmos.DrawSphere(transform.position, 0.1f);
	}
}
