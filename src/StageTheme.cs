/// <summary>
/// Equal to stageIndex / 10000: boss stages are 7xxxx, the event stage 90102.
/// </summary>
public enum StageTheme
{
	None,
	Nature,
	Swamp,
	Darkness,
	Fire,
	Star,
	Hero,
	Ascend,
	Event = 9
}
