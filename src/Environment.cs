/// <summary>
/// Environment kinds; water is the only value defined.
/// </summary>
public enum Environment
{
	water,
}
