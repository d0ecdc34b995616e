// Stand-in for NGUI 2: NGUITools (the helpers the project calls).
using System.Text.RegularExpressions;
using UnityEngine;

static public class NGUITools
{
	static float mVolume = 1f;

	static public float soundVolume { get { return mVolume; } set { mVolume = value; } }

	// Sound is a device's side: nothing plays.
	static public void PlaySound(AudioClip clip) { }

	static public GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null) Attach(go, parent);
		return go;
	}

	static public T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>()) depth = Mathf.Max(depth, w.depth);
		GameObject child = new GameObject(typeof(T).Name);
		Attach(child, go);
		child.transform.localScale = new Vector3(100f, 100f, 1f);
		T widget = child.AddComponent<T>();
		widget.depth = depth + 1;
		return widget;
	}

	static void Attach(GameObject go, GameObject parent)
	{
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	// Detached first, so the parent no longer counts it before the end-of-frame destroy.
	static public void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		// This stub always destroys at the end of the frame, while NGUI uses DestroyImmediate when
		// the application is not playing.
		Object.Destroy(obj);
	}

	static public T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>
	/// This stub returns the first camera found whose culling mask holds the layer, while NGUI
	/// looks among its UICamera cameras first.
	/// </summary>
	static public Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)) as Camera[])
		{
			if ((cam.cullingMask & mask) != 0) return cam;
		}
		return null;
	}

	static public bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	static public void SetActiveSelf(GameObject go, bool state)
	{
		go.SetActive(state);
	}

	// Activating an object whose children are all inactive activates them too (NGUI 2's cascade).
	static public void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; ++i)
		{
			if (t.GetChild(i).gameObject.activeSelf) return;
		}
		for (int i = 0; i < t.childCount; ++i) Activate(t.GetChild(i));
	}

	// Removes the [rrggbb] and [-] colour codes.
	static public string StripSymbols(string text)
	{
		return (text == null) ? null : Regex.Replace(text, @"\[([0-9a-fA-F]{6}|-)\]", "");
	}
}
