// Stand-in for NGUI 2: UIDraggablePanel, with the project's includeInactive, pressed and UpdateShouldMove (no scroll bars or springs).
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public bool includeInactive;

	bool mPressed;
	bool mInit;
	Vector3 mStartPos;

	public bool pressed { get { return mPressed; } }

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	void Awake()
	{
		Init();
	}

	void Init()
	{
		if (mInit) return;
		mInit = true;
		mStartPos = transform.localPosition;
	}

	public void Press(bool pressed)
	{
		mPressed = pressed;
	}

	// Moves the panel back to where it started; the clip range moves the other way, so the view shows the content's start.
	public void ResetPosition()
	{
		Init();
		MoveRelative(mStartPos - transform.localPosition);
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p == null) return;
		Vector4 clip = p.clipRange;
		clip.x -= relative.x;
		clip.y -= relative.y;
		p.clipRange = clip;
	}

	// The stand-in has no scroll bars, no spring and no content bounds to recompute.
	public void UpdateScrollbars(bool recalculateBounds) { }

	public void DisableSpring() { }

	public void UpdateShouldMove() { }
}
