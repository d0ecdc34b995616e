/*
 * Shows the latest chat lines in a small strip outside the chat list, cycling through a fixed set
 * of ChatListItem rows. Each new message overwrites the row written longest ago. UpdatePosition
 * stacks the three newest rows from the bottom up. Whenever the allowed width changes, Update
 * resizes the background, clip range and position, and rebuilds every row to fit.
 */
using UnityEngine;

public class ChatPreview : MonoBehaviour
{
	public ChatListItem[] chatListItems;
	public UISprite bgSprite;
	public UIPanel panel;

	int lastIndex_ = 0;

	float mWidth = 0f;
	// Use this for initialization
	void Start ()
	{	
	}

	public void SetMessage(string openid, string msg)
	{
		chatListItems [lastIndex_].SetMessage (openid, msg);
		gameObject.SetActive (true);
		UpdatePosition ();
	}

	public void SetSystemMessage(string openid, string msg)
	{
		chatListItems [lastIndex_].SetSystemMessage (openid, msg);
		gameObject.SetActive (true);
		UpdatePosition ();
	}

	// Update is called once per frame
	void Update ()
	{	
		// The width depends on lobby state and skill count, so it is checked each frame.
		if (mWidth != GetMaxWidth ()) {
			mWidth = GetMaxWidth ();		
			CommonUtil.SetLocalScaleX (bgSprite.gameObject, mWidth);
			Vector2 position = GetPosition ();
			panel.clipRange = new Vector4 (position.x + mWidth * 0.5f, position.y + 30, mWidth - 10, 120);

			transform.localPosition = position;
			chatListItems [0].transform.parent.localPosition = position;

			for (int i = 0; i < chatListItems.Length; i++)
			{
				chatListItems[i].UpdateChatLabel();
			}
		}
	}

	public void Show(bool bShow)
	{
		UICamera parent = NGUITools.FindInParents<UICamera>(gameObject);
		parent.gameObject.SetActive (bShow);
		parent.EnableCollision (true);
	}

	private void UpdatePosition()
	{
		// With 5 rows and lastIndex_ 1: row 1 goes to y 10, row 0 to 48, row 4 (wrapped from -1)
		// to 86, and lastIndex_ then becomes 2.
		for (int i = 0; i < 3; i++) {
			int index = lastIndex_ - i;
			if (index < 0)
				index = chatListItems.Length + index;
			CommonUtil.SetLocalPositionY( chatListItems [index].gameObject, 10f + i * 38f);
		}

		if (++lastIndex_ >= chatListItems.Length)
			lastIndex_ = 0;
	}

	public static float GetMaxWidth()
	{
		if (CommonUtil.IsInLobby()) {
			return 580f;
		}
		else {
			// With 2 skills, 292 + 380 = 672 and 1600 - 672 = 928, clamped to 540; with 8 skills
			// the result is -212, clamped to 1.
			float w = 292 + LevelUIManager.instance.GetSkillCount() * 190;
			w = 1600 - w;
			return Mathf.Clamp( w, 1, 540);
		}
	}

	private static Vector2 GetPosition()
	{
		if (CommonUtil.IsInLobby()) {
			return new Vector2( 260, 50);
		}
		else {
			if (SharedData.GetGameMode() != GameMode.Boss)
				return new Vector2(240, 80);
			else
				return new Vector2(40, 80);
		}
	}
}
