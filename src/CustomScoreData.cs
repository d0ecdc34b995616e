using UnityEngine;

/// <summary>
/// The per-mode scores that the player (MyData) and other users (UserData) both carry.
/// </summary>
public class CustomScoreData
{
	public int survival_score;
	public int rating;
	public int newbie_rating;
	public int boss_score;
	public int hunt_score;
}
