/// <summary>
/// Level phase kinds: intro, monologue and countdown.
/// </summary>
public enum LevelPhaseType
{
	intro,
	monologue,
	countdown,
}
