/*
 * Centres a row of three widgets horizontally each time the object is enabled, using their scaled
 * widths plus fixed gaps.
 */
using UnityEngine;

public class UITextAlign : MonoBehaviour {

	public UIWidget[] widgets;

	void OnEnable()
	{
		if (null == widgets)
		{
			return;
		}

		float width = 0.0f;
		float[] lengths = new float[widgets.Length];

		for (int i = 0; i < widgets.Length; ++i)
		{
			lengths[i] = widgets[i].relativeSize.x * widgets[i].cachedTransform.localScale.x;
			width += lengths[i];
		}

		// The extra 5 is the two gaps, 1 and 4. Widths 20, 30 and 40 give 95, so x starts at
		// -47.5, then -26.5 and 7.5, ending at 47.5. Expects at least three widgets.
		width += 5.0f;

		float current = width * -0.5f;

		widgets[0].cachedTransform.localPosition = new Vector3(current, 
			widgets[0].cachedTransform.localPosition.y,
			widgets[0].cachedTransform.localPosition.z);

		current += lengths[0] + 1.0f;

		widgets[1].cachedTransform.localPosition = new Vector3(current, 
			widgets[1].cachedTransform.localPosition.y,
			widgets[1].cachedTransform.localPosition.z);

		current += lengths[1] + 4.0f;

		widgets[2].cachedTransform.localPosition = new Vector3(current, 
			widgets[2].cachedTransform.localPosition.y,
			widgets[2].cachedTransform.localPosition.z);
	}
}
