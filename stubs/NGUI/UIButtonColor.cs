// Stand-in for NGUI 2: UIButtonColor, which remembers the colour of the button's target widget.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public GameObject tweenTarget;
	Color mColor = Color.white;
	bool mStarted;

	public Color defaultColor { get { Init(); return mColor; } }

	void Awake()
	{
		Init();
	}

	void Init()
	{
		if (mStarted) return;
		mStarted = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		if (widget != null) mColor = widget.color;
	}

	protected void SetColor(Color c)
	{
		Init();
		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		if (widget != null) widget.color = c;
	}
}
