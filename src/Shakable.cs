/// <summary>
/// Anything Shaker.ShakeAll can shake, with a power already reduced by distance.
/// </summary>
public interface Shakable
{
	void Shake(float power);
}
