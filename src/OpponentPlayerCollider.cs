using UnityEngine;

/// <summary>
/// Follows the opponent's world position each frame without being parented to it. opponent must be
/// assigned.
/// </summary>
public class OpponentPlayerCollider : MonoBehaviour {


	public Transform opponent;

	protected Transform trans;

	void Start()
	{
		trans = transform;
	}

	void Update() {
		// When the opponent position changed to the character's parent, the skeleton
		// system completely broke, so the position is copied every frame instead.

		trans.position = opponent.position;
	}
}
