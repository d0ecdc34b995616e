/*
 * Loads sound-effect clips on demand from the asset bundle path "sound/<name>.ogg" and keeps them
 * by name for the life of the singleton instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioClipCache : SingletonMono_DestoryType<AudioClipCache>
{
	private Dictionary<string, AudioClip> audioCache_ = new Dictionary<string, AudioClip>();
	
	public static AudioClip GetAudioClip(string audioName)
	{
		if(Instance.audioCache_.ContainsKey(audioName))
		{
			return Instance.audioCache_[audioName];
		}

		AudioClip clip = AssetBundleLoader.Load("sound/" + audioName + ".ogg", typeof(AudioClip)) as AudioClip;
		// A null load result is stored as well, so a missing clip is afterwards returned as null
		// from the cache without loading again.
		Instance.audioCache_[audioName] = clip;		
		return clip;
	}
}
