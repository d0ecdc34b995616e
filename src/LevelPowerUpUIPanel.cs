/*
 * Slides each child position tween between points 200 units past the left or right screen edge,
 * keeping the side each endpoint was on, and hides the panel once a tween finishes.
 */
using UnityEngine;

public class LevelPowerUpUIPanel : MonoBehaviour {
    private void Start()
    {
        
    }

	public void Show()
    {
        TweenPosition[] tweenPositions = GetComponentsInChildren<TweenPosition>();

        foreach (TweenPosition pos in tweenPositions)
        {
            pos.onFinished += onFineshed;
            if (pos.from.x < 0f)
            {
                pos.from.x = -ConfigUI.GetScreenWidth() - 200f;
            }
            else
            {
                pos.from.x = ConfigUI.GetScreenWidth() + 200f;
            }
            if (pos.to.x < 0f)
            {
                pos.to.x = -ConfigUI.GetScreenWidth() - 200f;
            }
            else
            {
                pos.to.x = ConfigUI.GetScreenWidth() + 200f;
            }
            // Reset rewinds the tween so the edited endpoints apply from the start before it plays
            // forward.
            pos.Reset();
            pos.Play(true);
        }
    }

    private void onFineshed(UITweener tween)
    {
        this.gameObject.SetActive(false);
    }

}
