/// <summary>
/// The fighting buttons. Values run 0..n-1 in this order, which CharacterCombatController sorts
/// construct slots by.
/// </summary>
public enum GameButton
{
	up,
	down,
	left,
	right,
	jump,
	block,
	sideStep,
	construct1,
	construct2,
	construct3,
	construct4,
	construct5,
	construct6,
	construct7,
	construct8,
	construct9,
	construct0,
	useConstruct,
	autoSelect,
}
