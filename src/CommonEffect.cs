using UnityEngine;

/// <summary>
/// Effects shared by every character, on the prefab that EffectController loads from
/// Resources "ai/common_effect".
/// </summary>
public class CommonEffect : MonoBehaviour
{
	public EffectData[] effectList = new EffectData[0];
}
