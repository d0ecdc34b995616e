using UnityEngine;

/// <summary>
/// MonoBehaviour singleton that outlives scene loads. Instance takes the component already in the
/// scene or creates an object for it, and keeps that object through level changes.
/// </summary>
public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance_;

	public static T Instance
	{
		get
		{
			if (null == instance_)
			{
				instance_ = FindObjectOfType(typeof(T)) as T;
				if (null == instance_)
				{
					instance_ = new GameObject(typeof(T).ToString()).AddComponent<T>();
				}
				DontDestroyOnLoad(instance_.gameObject);
			}
			return instance_;
		}
	}

	/// <summary>
	/// Unlike Instance, never creates the object; false again once it has been destroyed.
	/// </summary>
	public static bool IsCreated()
	{
		return (null != instance_);
	}
}
