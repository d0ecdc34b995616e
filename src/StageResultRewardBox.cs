/*
 * One reward box on the result screen. It switches between closed and open sprites, optionally
 * fades in a light, and reports clicks to its parent.
 */
using UnityEngine;

public class StageResultRewardBox : MonoBehaviour {

	public UISprite boxSprite;
	public string openSpriteName;
	public string closeSpriteName;
	public UIButton button;
	public UISprite lightSprite;
	
	/// <summary>
	/// The box starts closed with its button off; EnableButton turns it on.
	/// </summary>
	void Awake () 
	{
		button.isEnabled = false;
		Close();
	}
	
	/// <summary>
	/// The color is reset to white because OpenDisabled tints it grey. Any earlier light tweens are
	/// cleared before a new 0.5 second fade-in.
	/// </summary>
	public void Open(bool showLight)
	{
		boxSprite.color = Color.white;
		boxSprite.spriteName = openSpriteName;
		
		boxSprite.MakePixelPerfect();
		
		if(showLight) 
		{
			lightSprite.gameObject.SetActive(true);
			CommonUtil.ClearTweens(lightSprite.gameObject);
			CommonUtil.AddTweenAlpha(lightSprite.gameObject, 0, 1, 0.5f, 0);
		}
	}
	
	/// <summary>
	/// The grey tint is applied after Open, so it overrides Open's white.
	/// </summary>
	public void OpenDisabled()
	{
		Open(false);
		boxSprite.color = new Color(0.5f,0.5f,0.5f, 1.0f);
	}
	
	public void Close()
	{
		boxSprite.spriteName = closeSpriteName;
		boxSprite.MakePixelPerfect();
		lightSprite.gameObject.SetActive(false);
	}
	
	public void EnableButton(bool enable)
	{
		button.isEnabled = enable;
	}
	
	/// <summary>
	/// The parent receives SelectItem with this box as the argument.
	/// </summary>
	void OnClick()
	{
		transform.parent.SendMessage("SelectItem", this);
	}
}
