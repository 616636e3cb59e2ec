/// <summary>
/// Two ways a camera can reach a new shot: cut or eased.
/// </summary>
public enum CameraCutType
{
	hardcut,
	easing,
}
