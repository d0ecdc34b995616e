/*
 * Shows a round number in the first child label, then replays every child position tween with its
 * ends pushed off screen.
 */
using UnityEngine;

public class LevelRoundUIPanel : MonoBehaviour {
	
	void Start()
	{
	}
	
	/// <summary>
	/// Each end is set to twice the screen width on its own side. Example: from.x -100 becomes -2W,
	/// and to.x 0 becomes +2W, because zero counts as the right side.
	/// </summary>
	public void Show(int round)
	{
		UILabel lb = GetComponentInChildren<UILabel>();
		if(null != lb)
			lb.text = round.ToString();
	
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
	
	/// <summary>
	/// Overridden by the PvP round panel, which takes its data from the managers.
	/// </summary>
	virtual public void Show(){}
}
