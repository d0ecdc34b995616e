using UnityEngine;

/// <summary>
/// Turns a server error reason into the number shown to the player in ERROR4, so that a reported
/// number points back to one reason: the reason's string hash (h = 31 * h + c), kept positive.
/// </summary>
public static class Error
{
	public static int StringToCode(string error)
	{
		return Plugins.common.GenerateHash(error) & int.MaxValue;
	}
}
