/// <summary>
/// Kinds of damage, set on each construct and thrown object.
/// </summary>
public enum DamageType
{
	blunt,
	bullet,
	hold,
	projectile,
	sword,
}
