/// <summary>
/// The kinds of move that CharacterMeta can prevent and allow.
/// </summary>
public enum MoveType
{
	move,
	jump,
	crouch,
	sideStep,
	rotate,
	gravity,
	block,
	getHit,
	saw,
	selectConstruct,
	useConstruct,
	fallover,
}
