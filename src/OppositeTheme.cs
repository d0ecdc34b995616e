using UnityEngine;

/// <summary>
/// Extra damage taken from attackers of one character theme.
/// </summary>
[System.Serializable]
public class OppositeTheme
{
	public CharacterTheme theme;
	public float additianalDamageRate;
}
