/*
 * Tints a widget, and its label's effect color if it has a UILabel, by the button's default or
 * disabled color each time this object is enabled.
 */
using UnityEngine;

public class ButtonEnableColor : MonoBehaviour {
	public UIButton		button;
	public UIWidget		target;
	
	private Color origColor;
	private Color origEffectColor;
	
	private UILabel label = null;
	
	void Awake()
	{	
		if(button == null)
		{
			button = GetComponent<UIButton>();
		}
		
		// The originals are kept so each OnEnable multiplies from the untinted colors rather than
		// from earlier tints; target has no fallback and must be assigned.
		origColor = target.color;
		label = target.GetComponent<UILabel>();
		if(label != null )
		{
			origEffectColor = label.effectColor;
		}
	}
	
	void OnEnable()
	{
		if(button.isEnabled)
		{
			target.color = origColor * button.defaultColor;
			if( label != null )
				label.effectColor = origEffectColor * button.defaultColor;			
		}
		else
		{
			target.color = origColor * button.disabledColor;
			if(label!=null)
				label.effectColor = origEffectColor * button.disabledColor;			
		}
	}
}
