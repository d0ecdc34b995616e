using UnityEngine;

/// <summary>
/// Plays a non-legacy effect prefab: Play makes a new instance under this object after delay
/// seconds, and Stop removes it. With autoPlay it plays once at Start, so a caller can still turn
/// it off in the frame the object appears.
/// </summary>
public class CustomEffectComponent : MonoBehaviour
{
	public GameObject prefab;
	public float delay;
	public bool autoPlay;

	private GameObject instance_;

	void Start()
	{
		if (autoPlay)
		{
			Play();
		}
	}

	public void Play()
	{
		Stop();
		Invoke("Spawn", delay);
	}

	public void Stop()
	{
		CancelInvoke("Spawn");
		if (null != instance_)
		{
			Destroy(instance_);
		}
	}

	void Spawn()
	{
		instance_ = Instantiate(prefab) as GameObject;
		instance_.transform.parent = transform;
		instance_.transform.localPosition = Vector3.zero;
		instance_.transform.localRotation = Quaternion.identity;
		instance_.transform.localScale = Vector3.one;
	}
}
