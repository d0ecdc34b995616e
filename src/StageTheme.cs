/// <summary>
/// Equal to stageIndex / 10000: the dungeon themes 1 to 6 and the event stages (90102). GetStageTheme
/// accepts Ascend beside 1..Hero and LevelManager plays the event music for Event, so both name id 9.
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
	Event = 9,
	Ascend = Event
}
