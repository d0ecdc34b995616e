/*
 * A click calls SetCameraAI with the GetPvPAI entry at index, unless that entry is dead.
 */
using UnityEngine;

public class ClickTargetCamera : MonoBehaviour {

	public int index = 0;

	void OnClick()
	{
		AI ai = LevelManager.instance.GetPvPAI(index);

		if(!ai.IsDead())
		{
			LevelManager.instance.SetCameraAI(ai);
		}
	}
}
