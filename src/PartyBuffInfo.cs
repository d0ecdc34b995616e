/*
 * Lazily created popup. Its instance property finds an existing object, or loads and instantiates
 * the prefab, and always leaves it hidden. Showing it turns off collision on every other UICamera
 * that had collision on and remembers those cameras, so only rootCamera takes input. Hide,
 * triggered by the back key, turns the remembered cameras back on.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartyBuffInfo : MonoBehaviour {
	/// <summary>
	/// Cleared in OnDestroy so the getter finds or creates a new object next time.
	/// </summary>
	static PartyBuffInfo instance_;

	public UICamera rootCamera;

	List<UICamera> cameraList_ = new List<UICamera>();
	
	void OnDestroy()
	{
		instance_ = null;
	}

	public void showPartyBuff()
	{
		EnableCollision(false);
		gameObject.SetActive(true);
	}
	
	void Hide()
	{
		EnableCollision(true);
		gameObject.SetActive(false);
	}

	void EnableCollision(bool enable)
	{
		if (!enable) {
			cameraList_.Clear();

			UICamera[] cameras = FindObjectsOfType(typeof(UICamera)) as UICamera[];
			foreach (UICamera cam in cameras) {
				if (cam == rootCamera)
					continue;

				// Only cameras that had collision on are recorded, so Hide restores exactly those.
				if (cam.IsCollisionEnabled()) {
					cam.EnableCollision(false);
					cameraList_.Add(cam);
				}
			}
		}
		else {
			foreach (UICamera cam in cameraList_) {
				// Cameras destroyed while the popup was open are skipped.
				if (null != cam) {
					cam.EnableCollision(true);
				}
			}
		}
	}

	void Update()
	{
		if (CommonUtil.IsBackKeyPressed(gameObject)) {
			Hide();
		}
	}

	public static PartyBuffInfo instance {
		get {
			if (null == instance_) {
				instance_ = FindObjectOfType(typeof(PartyBuffInfo)) as PartyBuffInfo;
				if (null == instance_) {
					GameObject objPrefab = AssetBundleLoader.Load("ui/PartyBuffInfo.prefab", typeof(GameObject)) as GameObject;
					GameObject obj = Instantiate(objPrefab, Vector3.zero, Quaternion.identity) as GameObject;

					instance_ = obj.GetComponent<PartyBuffInfo>();
				}

				instance_.gameObject.SetActive(false);
			}
			return instance_;
		}
	}

}
