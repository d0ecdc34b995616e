// Stand-in for NGUI's HUD Text add-on: HUDText, showing each added value as a label that fades out after its stay.
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
	class Entry
	{
		public UILabel label;
		public float time;
		public float stay;
	}

	const float FadeTime = 1f;

	List<Entry> mList = new List<Entry>();

	public void Add(object obj, Color c, float stayDuration)
	{
		UILabel label = NGUITools.AddWidget<UILabel>(gameObject);
		label.text = obj.ToString();
		label.color = c;
		Entry e = new Entry();
		e.label = label;
		e.time = Time.time;
		e.stay = stayDuration;
		mList.Add(e);
	}

	void Update()
	{
		for (int i = mList.Count - 1; i >= 0; --i)
		{
			Entry e = mList[i];
			float fade = (Time.time - e.time - e.stay) / FadeTime;
			if (fade < 1f)
			{
				if (fade > 0f) e.label.alpha = 1f - fade;
				continue;
			}
			NGUITools.Destroy(e.label.gameObject);
			mList.RemoveAt(i);
		}
	}
}
