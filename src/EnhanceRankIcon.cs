/*
 * Shows one enchant rank marker in three states. OnDefault lights it without animation, On lights
 * it and plays the alpha and scale tweens, and Off resets the tweens, hides the tween object and
 * dims the sprite and label to 30% alpha.
 */
using UnityEngine;

public class EnhanceRankIcon : MonoBehaviour
{
	public TweenAlpha	tweenApha;
	public TweenScale	tweenScale;
	public UISprite		uiSprtieRank;
	public UILabel		uiLabelRank;
	
	public void SetRank(int arg)
	{
		uiLabelRank.text = Localization.Localize("PRIVETOR_COMMON_ENCHANT_LEVEL") + arg;
	}
	
	public void OnDefault()
	{
		uiSprtieRank.alpha = 1f;
		uiLabelRank.alpha = 1f;
	}

	public void On()
	{
		uiSprtieRank.alpha = 1f;
		uiLabelRank.alpha = 1f;
		
		tweenApha.gameObject.SetActive(true);
		tweenApha.Play(true);
		tweenScale.Play(true);
	}
	
	public void Off()
	{		
		tweenApha.Reset();
		tweenScale.Reset();
		tweenApha.gameObject.SetActive(false);
		
		uiSprtieRank.alpha = 0.3f;
		uiLabelRank.alpha = 0.3f;
	}
}
