/// <summary>
/// Side-step direction; up steps to the left.
/// </summary>
public enum Side
{
	up,
	down,
}
