using UnityEngine;

/// <summary>
/// Vibration for rare rewards. The device is not part of this client, so a vibration the player has
/// left on (ConfigUI.vibration 0, the first box, as with the other options) is only logged.
/// </summary>
public static class VibrationManager
{
	public static void Vibrate()
	{
		if (ConfigUI.vibration == 0)
		{
			Debug.Log("Vibrate");
		}
	}
}
