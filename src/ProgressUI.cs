/*
 * Shows a blocking progress overlay that persists across scene loads. The instance property finds
 * or creates it, caches its child UICamera in a static, hides that camera and marks the object
 * DontDestroyOnLoad. Show turns on the overlay camera and disables collision on every other UI
 * camera, remembering which ones it turned off; Hide restores those and turns the overlay off.
 * IsVisible reports the state without creating the overlay.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProgressUI : MonoBehaviour
{
	private static ProgressUI instance_;

	private static UICamera rootCamera_;

	private List<UICamera> cameraList_ = new List<UICamera>();

	public static ProgressUI instance
	{
		get
		{
			if (null == instance_)
			{
				instance_ = Object.FindObjectOfType(typeof(ProgressUI)) as ProgressUI;
				if (null == instance_)
				{
					GameObject gameObject = AssetBundleLoader.Load("ui/ProgressUI.prefab", typeof(GameObject)) as GameObject;
					GameObject gameObject2 = Object.Instantiate(gameObject, Vector3.zero, Quaternion.identity) as GameObject;
					// Adds the component at runtime, so the prefab itself does not need to carry a
					// ProgressUI.
					instance_ = gameObject2.AddComponent<ProgressUI>();
				}
				rootCamera_ = instance_.gameObject.GetComponentInChildren<UICamera>();
				rootCamera_.gameObject.SetActive(false);
				Object.DontDestroyOnLoad(instance_.gameObject);
			}
			return instance_;
		}
	}

	private void Start()
	{
	}

	private void OnDestroy()
	{
		instance_ = null;
		rootCamera_ = null;
	}

	public static bool IsVisible()
	{
		// Reads the backing field rather than the property, so asking about visibility never loads
		// or creates the overlay.
		if (null == instance_)
		{
			return false;
		}
		return rootCamera_.gameObject.activeSelf;
	}

	public void Show()
	{
		// Show and Hide both check the camera state first, so repeated calls do not clear or
		// reapply the remembered camera list.
		if (!rootCamera_.gameObject.activeSelf)
		{
			EnableCollision(false);
			rootCamera_.gameObject.SetActive(true);
		}
	}

	public void Hide()
	{
		if (rootCamera_.gameObject.activeSelf)
		{
			EnableCollision(true);
			rootCamera_.gameObject.SetActive(false);
		}
	}

	private void EnableCollision(bool enable)
	{
		if (!enable)
		{
			cameraList_.Clear();
			UICamera[] array = Object.FindObjectsOfType(typeof(UICamera)) as UICamera[];
			foreach (UICamera uICamera in array)
			{
				if (!(uICamera == rootCamera_) && uICamera.IsCollisionEnabled())
				{
					uICamera.EnableCollision(false);
					cameraList_.Add(uICamera);
				}
			}
			return;
		}
		foreach (UICamera cameraList in cameraList_)
		{
			// Cameras destroyed while the overlay was up are skipped rather than re-enabled.
			if (null != cameraList)
			{
				cameraList.EnableCollision(true);
			}
		}
	}
}
