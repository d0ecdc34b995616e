using UnityEngine;

/// <summary>
/// One effect of an EffectController or CommonEffect list, played for the signal named by id: the
/// prefab placed at pos and rot (baseY raises pos by the AI's height), under parentNode or the
/// effect root, and a sound.
/// </summary>
[System.Serializable]
public class EffectData
{
	public string id;
	public string audioName;
	public EffectPlayType playType;
	public GameObject prefab;
	public Vector3 pos;
	public Vector3 rot;
	public EffectBaseY baseY;
	public bool follow;
	public string parentNode;

	/// <summary>
	/// Preloads the sound into AudioClipCache, so the first signal does not wait for it.
	/// </summary>
	public void Load()
	{
		if (!string.IsNullOrEmpty(audioName))
		{
			AudioClipCache.GetAudioClip(audioName);
		}
	}
}
