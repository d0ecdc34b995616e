using UnityEngine;

/// <summary>
/// Cool time left on one skill, in seconds; CooltimeManager counts it down every frame. A struct,
/// so a changed copy has to be written back into its list.
/// </summary>
public struct SkillTimeData
{
	public float remainTime;
}
