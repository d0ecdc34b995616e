/*
 * Plays the sounds in soundList whose ids appear in a comma-separated signal, filtered by whether
 * the AI on the parent is a player or a mob. Each clip is loaded through AudioClipCache on first
 * use and kept on its SoundData entry.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
	public SoundData[] soundList;

	private AI ai_ = null;
	private AudioSource audioSource_;

	void Start()
	{
		audioSource_ = this.gameObject.GetComponent<AudioSource>();
	}

	public void OnSignal(string signalParam)
	{
		// An empty list returns before the signal is split.
		if(soundList.Length == 0)
		{
			return;
		}

		string[] split = { "," };
		string[] ids = signalParam.Split(split, System.StringSplitOptions.RemoveEmptyEntries);

		for (int idIndex = 0; idIndex < ids.Length; ++idIndex)
		{
			// Every entry with a matching id plays, so duplicate ids play several sounds.
			foreach(SoundData effect in soundList)
			{
				if(ids[idIndex] == effect.id)
				{
					if(CheckPlayType(effect.playType))
					{
						if(null == effect.audioClip_)
						{
							effect.audioClip_ = AudioClipCache.GetAudioClip(effect.audioName);
						}
						AudioManager.PlaySFX(audioSource_, effect.audioClip_);
					}
				}
			}
		}
	}

	private bool CheckPlayType(EffectPlayType playType)
	{
		// The AI is found once among the parent's children and cached.
		if (null == ai_)
		{
			ai_ = transform.parent.gameObject.GetComponentInChildren<AI>();
		}

		switch (playType)
		{
		default:
			return true;

		case EffectPlayType.Player:
			return ai_.IsPlayer();

		case EffectPlayType.Mob:
			return ai_.IsMob();

		case EffectPlayType.PlayerAndMob:
			return ai_.IsCharacter();
		}
	}
}
