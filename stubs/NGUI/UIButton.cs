// Stand-in for NGUI 2: UIButton, whose collider and colour follow isEnabled.
using UnityEngine;

public class UIButton : UIButtonColor
{
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	[SerializeField] bool mEnabled = true;

	public bool isEnabled
	{
		get { Collider col = GetComponent<Collider>(); return (col != null) ? col.enabled : mEnabled; }
		set
		{
			mEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			SetColor(value ? defaultColor : disabledColor);
		}
	}
}
