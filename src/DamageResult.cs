/// <summary>
/// The outcome of an attempt to harm.
/// </summary>
public enum DamageResult
{
	ignored,
	blocked,
	success,
	cooldown,
	Effectful = success,
}
