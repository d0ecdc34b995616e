/*
 * Shows a message, then slides every child position tween between points just past the screen
 * edges; when a tween finishes it clears the text and hides the panel.
 */
using UnityEngine;

public class LevelChangeBossPhaseUIPanel : MonoBehaviour {

    public UILabel _messageLabel;

	public void Show(string message)
	{
		_messageLabel.text = message;

        TweenPosition[] tweenPositions = GetComponentsInChildren<TweenPosition>();

        foreach (TweenPosition pos in tweenPositions)
        {
            pos.onFinished += onFineshed;
            // Only each endpoint's sign is kept: a negative x becomes 200 units past the left
            // edge, otherwise 200 past the right, so a width of 1280 gives -1480 or 1480.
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
            pos.Reset();
            pos.Play(true);
        }
    }

    private void onFineshed(UITweener tween)
    {
        _messageLabel.text = string.Empty;
        this.gameObject.SetActive(false);
    }
}
