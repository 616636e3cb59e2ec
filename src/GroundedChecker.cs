/*
 * Smooths a subclass's raw ground test. After a failed test, the stored state stays as it was
 * while the test is retried each frame for up to keepGroundedFor seconds. It becomes false only if
 * every retry fails. Reading isGrounded also copies the value into reportedGrounded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class GroundedChecker : MonoBehaviour
{
	protected bool _isGrounded = true;
	public float keepGroundedFor = 0.1f;

	public bool reportedGrounded;

	public bool isGrounded
	{
		get 
		{ 
			reportedGrounded = _isGrounded;
			return _isGrounded; 
		}
	}

	void Awake()
	{
		StartCoroutine(MonitorState());
	}

	protected IEnumerator MonitorState()
	{
		while (true)
		{
			if (IsGrounded())
			{
				_isGrounded = true;
			}
			else
			{
				Timer timer = new Timer(keepGroundedFor);
				bool grounded = false;

				while (timer && !grounded)
				{
					grounded = IsGrounded();
					yield return null;
				}

				_isGrounded = grounded;
			}

			yield return null;
		}
	}

	protected abstract bool IsGrounded();
}
