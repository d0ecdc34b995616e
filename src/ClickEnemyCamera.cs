/*
 * A click calls SetCameraAI with the GetEnemyAI entry at index, unless that entry is dead.
 */
using UnityEngine;

public class ClickEnemyCamera : MonoBehaviour {

	public int index = 0;

	void OnClick()
	{
		AI ai = LevelManager.instance.GetEnemyAI(index);

		if(!ai.IsDead())
		{
			LevelManager.instance.SetCameraAI(ai);
		}
	}
}
