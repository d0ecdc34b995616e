using Xunit;

public class StageTests
{
	// Indexes as GamesMain (survival, PvP newbie/PvP, boss_id 8001 - 8000 + 70101), the dungeon
	// list, LobbyMain's event stage and the hero dungeon set them.
	[Theory]
	[InlineData(1, StageTheme.None, GameMode.Survivor)]
	[InlineData(100, StageTheme.None, GameMode.PvP)]
	[InlineData(101, StageTheme.None, GameMode.PvP)]
	[InlineData(70102, StageTheme.None, GameMode.Boss)]
	[InlineData(10101, StageTheme.Nature, GameMode.Normal)]
	[InlineData(20103, StageTheme.Swamp, GameMode.Normal)]
	[InlineData(90102, StageTheme.Event, GameMode.Normal)]
	[InlineData(60105, StageTheme.Hero, GameMode.Hell)]
	public void StageIndexGivesItsThemeAndGameMode(int index, StageTheme theme, GameMode mode)
	{
		SharedData.stageIndex = index;
		Assert.Equal(theme, CommonUtil.GetStageTheme(index));
		Assert.Equal(mode, SharedData.GetGameMode());
		Assert.Equal(index == 90102, SharedData.IsEventStage());
	}
}
