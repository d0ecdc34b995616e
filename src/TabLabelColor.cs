/*
 * Holds a label and two colors, and takes this object's own UILabel when no label is assigned.
 */
using UnityEngine;

public class TabLabelColor : MonoBehaviour {

	public UILabel    label;
	public Color qqLabelColor    = Color.white;
	public Color weixinLabelColor = Color.white;

	void Awake()
	{
		if (label == null)
		{
			label = GetComponent<UILabel>();
		}
	}

	void OnEnable()
	{
	}
}
