// Stand-in for NGUI 2: UIStretch, scaling its object to the screen in the root's units.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
	public enum Style { None, Horizontal, Vertical, Both }

	public Style style;

	void Update()
	{
		if (style == Style.None || UIRoot.list.Count == 0) return;
		float height = UIRoot.list[0].activeHeight;
		Vector3 scale = transform.localScale;
		if (style != Style.Vertical) scale.x = height * Screen.width / Screen.height;
		if (style != Style.Horizontal) scale.y = height;
		transform.localScale = scale;
	}
}
