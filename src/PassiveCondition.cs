/// <summary>
/// The event a PassiveSkillData waits for; Hit, being 0, is the default.
/// </summary>
public enum PassiveCondition
{
	Hit,
	Strike,
	IsCritical
}
