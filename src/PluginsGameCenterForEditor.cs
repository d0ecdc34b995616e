/*
 * Editor version of the game-services plugin. It reports itself available and authenticated, so
 * UpdateAchievement and UpdateLeaderboard run their full loops. Scores and achievements are only
 * logged, and the connect and show calls do nothing.
 */
using UnityEngine;

public class PluginsGameCenterForEditor : PluginsGameCenter
{
	public PluginsGameCenterForEditor()
	{
	}

	public override void Init()
	{
	}
	
	public override void Connect()
	{
	}
	
	public override void Disconnect()
	{
	}

	public override bool IsGameCenterAvailable()
	{
		return true;
	}
	
	public override void ReportScore(eLeaderBoardID leaderBoardID, long score)
	{
		Debug.Log("PluginsGameCenterForEditor ReportScore = " + leaderBoardID + "==" + score);
	}
	
	public override void ReportAchivement(int achivementID, int percent)
	{
		Debug.Log("PluginsGameCenterForEditor ReportAchivement = " + achivementID + "==" + percent);
	}

	public override bool IsAuthenticated()
	{
		return true;
	}
	
	public override void ShowLeaderboard()
	{
	}
	
	public override void ShowAchievement()
	{
	}	
}
