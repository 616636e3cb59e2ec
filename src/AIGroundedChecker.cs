using UnityEngine;

/// <summary>
/// AI grounded checker choke.
/// </summary>
public class AIGroundedChecker : GroundedChecker
{
	//always grounded
	protected override bool IsGrounded()
	{ return true; }
}
