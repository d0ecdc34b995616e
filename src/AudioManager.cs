/*
 * Static front for sound: effects play through NGUITools or a given AudioSource, and BGM plays
 * through one AudioSource on the singleton's object. The AudioSource overloads skip playback when
 * NGUITools.soundVolume is zero or less. Delayed and next-frame variants start coroutines on the
 * singleton by method name, and these end in the immediate string overload. bgmVolume is kept in a
 * static and applied to the BGM source when set and on each PlayBGM.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; // KeyValuePair

public class AudioManager : SingletonMono<AudioManager>
{
	// property
	static float sfxVolume_;
	static float bgmVolume_;
	/// <summary>
	/// Setting sfxVolume also sets NGUI's global sound volume, which the PlaySFX overloads test
	/// before playing.
	/// </summary>
	public static float sfxVolume { get { return sfxVolume_; } set { sfxVolume_ = value; NGUITools.soundVolume = value; } }
	/// <summary>
	/// If no AudioSource exists yet, only the static value is stored; PlayBGM applies it once a
	/// source exists.
	/// </summary>
	public static float bgmVolume { get { return bgmVolume_; } set { bgmVolume_ = value; var comp = SingletonMono<AudioManager>.Instance.GetComponent<AudioSource>(); if(null != comp) { comp.volume = value; } } }
	

	public static void PlaySFX(AudioSource audioSource, AudioClip audioClip)
	{
		if(null == audioSource)
		{
			return;
		}

		if(null == audioClip)
		{
			return;
		}

		if (NGUITools.soundVolume <= 0f)
		{
			return;
		}
		
		audioSource.PlayOneShot(audioClip);
	}

	public static void PlaySFX(AudioSource audioSource, string audioName)
	{
		if(null == audioSource)
		{
			return;
		}

		if(string.IsNullOrEmpty(audioName))
		{
			return;
		}

		if (NGUITools.soundVolume <= 0f)
		{
			return;
		}

		AudioClip clip = AudioClipCache.GetAudioClip(audioName);
		audioSource.PlayOneShot(clip);
	}

	public static void PlaySFX (AudioSource audioSource)
	{
		if(null == audioSource)
		{
			return;
		}

		if (NGUITools.soundVolume <= 0f)
		{
			return;
		}
		audioSource.Play();
	}
	
	public static void PlaySFX (AudioClip audioClip)
	{
		NGUITools.PlaySound(audioClip);	// 인스턴트하게 플레이 
	}
	
	/// <summary>
	/// One-entry cache of the last name and clip, so repeating the same effect, such as
	/// PlaySFX("hit") twice, skips the cache lookup the second time.
	/// </summary>
	static string	lastSfxName_ = string.Empty;
	static AudioClip lastSfxClip_;
	public static void PlaySFX (string audioName, float delay = 0f)
	{
		if(delay > 0.0f)
		{
			// The string form of StartCoroutine reaches the instance routine from this static
			// method, and it takes one argument, so the name and the delay travel together in a
			// pair.
			SingletonMono<AudioManager>.Instance.StartCoroutine("PlaySFXRoutine", new KeyValuePair<string, float>(audioName, delay));
		}
		else
		{
			if(lastSfxName_ != audioName)
			{
				lastSfxClip_ = AudioClipCache.GetAudioClip(audioName);
				lastSfxName_ = audioName;
			}
			PlaySFX(lastSfxClip_);
		}
	}

	IEnumerator PlaySFXRoutine(KeyValuePair<string, float> pair)
	{
		yield return new WaitForSeconds(pair.Value);

		// Calls with the default delay of 0, so this second call plays at once instead of waiting
		// again.
		PlaySFX(pair.Key);
	}

	public static void PlaySFXNextFrame (string name)
	{
		SingletonMono<AudioManager>.Instance.StartCoroutine("PlaySFXNextFrameRoutine", name);
	}

	IEnumerator PlaySFXNextFrameRoutine(string name)
	{
		yield return null;
		
		PlaySFX(name);
	}

	public static AudioClip GetBGMAudioClip (string audioName)
	{
		// The name must include its extension: PlayBGM adds ".ogg", and the BgmManager paths
		// already have it. Nothing is cached here.
		AudioClip clip = AssetBundleLoader.Load("sound/bgm/" + audioName, typeof(AudioClip)) as AudioClip;
		return clip;
	}
	
	public static void PlayBGM (string audioName, bool loop = true)
	{
		AudioClip audioClip = GetBGMAudioClip(audioName + ".ogg");
		PlayBGM(audioClip, loop);
	}

	public static void PlayBGM (AudioClip audioClip, bool loop = true)
	{	
		if (null == audioClip)
		{
			return;
		}
		
		AudioSource comp = SingletonMono<AudioManager>.Instance.GetComponent<AudioSource>();
		if (null == comp)
		{
			comp = SingletonMono<AudioManager>.Instance.gameObject.AddComponent<AudioSource>();
		}
		
		// If the same clip is still playing, it is left alone so the music does not restart; the
		// same clip that has stopped is played again from the start.
		if (comp.clip == audioClip && comp.isPlaying)
		{
			return;
		}
		
		comp.loop = loop;
		comp.volume = bgmVolume;
		comp.Stop();
		comp.clip = audioClip;
		comp.Play();
	}
	
	public static void StopBGM ()
	{
		AudioSource comp = SingletonMono<AudioManager>.Instance.GetComponent<AudioSource>();
		if (null != comp)
		{
			comp.Stop();
		}
	}
}
