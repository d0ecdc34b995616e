/*
 * Plays the level start sweep: each child position tween is sent to twice the screen width on the
 * side of its sign, then reset and played forward.
 */
using UnityEngine;

public class LevelStartUIPanel : MonoBehaviour {
	
	public UISprite startSprite;
	
	void Start () {
	
	}
	
	public void Show()
	{
		TweenPosition[] tps = GetComponentsInChildren<TweenPosition>();
		foreach(TweenPosition tp in tps)
		{
			if(tp.from.x < 0.0f)
			{
				tp.from.x = -ConfigUI.GetScreenWidth() * 2;
			}
			else
			{
				tp.from.x = ConfigUI.GetScreenWidth() * 2;
			}
			
			if(tp.to.x < 0.0f)
			{
				tp.to.x = -ConfigUI.GetScreenWidth() * 2;
			}
			else
			{
				tp.to.x = ConfigUI.GetScreenWidth() * 2;
			}
			
			tp.Reset();
			tp.Play(true);			
		}	
	}
}
