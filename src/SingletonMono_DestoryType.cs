using UnityEngine;

/// <summary>
/// MonoBehaviour singleton that belongs to the current scene: like SingletonMono, but its object is
/// destroyed with the scene and the next Instance read finds or creates a new one.
/// </summary>
public class SingletonMono_DestoryType<T> : MonoBehaviour where T : MonoBehaviour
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
			}
			return instance_;
		}
	}
}
