/*
 * Header for switching themes with prev and next arrows that wrap around 1..NumOfTheme.
 * mThemeIndex is one-based and indexes the icon and label arrays. Every change sends ClickTab with
 * the new theme to eventListener, which reloads the stage list, and redraws the current, previous
 * and next icons. Moving onto a locked or special theme shows a tooltip, but the move still
 * happens.
 */
using UnityEngine;

public class UIDungeonTab : MonoBehaviour {
	public GameObject eventListener;

	public GameObject currentAreaInfo;
	public UIButton uiButtonPrevArea;
	public UIButton uiButtonNextArea;
	public UILabel uiLabelCurrentArea;
	public UISprite uiSpriteCurrentAreaIcon;
	public UISprite uiSpriteNextAreaIcon;
	public UISprite uiSpritePrevAreaIcon;



	/// <summary>
	/// One-based theme, 1..NumOfTheme; slot 0 of both arrays is unused.
	/// </summary>
	private int mThemeIndex;

	private string[] mAreaIconSpriteNameArr = {
		string.Empty, 
		"ico_nature" , 
		"ico_swamp" , 
		"ico_darkness" , 
		"ico_flame" , 
		"ico_star" , 
		"ico_hero2" };

	private string[] mAreaLabelTableNameArr =	{
		string.Empty, 
		"CHAPTER1" , 
		"CHAPTER2" , 
		"CHAPTER3" , 
		"CHAPTER4" , 
		"CHAPTER5" , 
		"CHAPTER6" };

	/// <summary>
	/// Takes a zero-based index and stores it one-based, so passing 2 selects theme 3.
	/// </summary>
	public void SetThemeIndex(int themeIndex) {
		mThemeIndex = themeIndex + 1;
		UpdateUI();
		eventListener.SendMessage("ClickTab", mThemeIndex, SendMessageOptions.DontRequireReceiver);
	}

	void UpdateUI()
	{
		uiButtonPrevArea.gameObject.SetActive(true);
		UpdatePrevAreaInfo();

		uiButtonNextArea.gameObject.SetActive(true);
		UpdateNextAreaInfo();

		UpdateCurrrentAreaInfo();
	}

	void UpdateCurrrentAreaInfo()
	{
		currentAreaInfo.gameObject.SetActive(true);

		uiLabelCurrentArea.text = Localization.Localize(mAreaLabelTableNameArr[mThemeIndex]);

		// The icon sits 40 units left of the label's left edge when the label is centred: a label
		// at x = 0 with width 120 puts the icon at x = -100.
		float currentAreaWidth = NGUIUtill.GetLabelWidth(uiLabelCurrentArea);
		Vector3 iconPos = uiLabelCurrentArea.transform.localPosition;
		iconPos.x = uiLabelCurrentArea.transform.localPosition.x - currentAreaWidth/2 - 40;

		uiSpriteCurrentAreaIcon.transform.localPosition = iconPos;

		CommonUtil.SetSprite(uiSpriteCurrentAreaIcon, mAreaIconSpriteNameArr[mThemeIndex]);
	}

	int GetPrevIndex()
	{
		// Stepping back from theme 1 wraps to the last theme.
		if( mThemeIndex-1 < 1 )
			return CommonUtil.NumOfTheme;

		return mThemeIndex-1;
	}

	int GetNextIndex()
	{
		// Stepping forward past the last theme wraps to 1.
		if(CommonUtil.NumOfTheme < mThemeIndex+1 )
			return 1;

		return mThemeIndex+1 ;
	}

	void UpdatePrevAreaInfo()
	{
		CommonUtil.SetSprite(uiSpritePrevAreaIcon, mAreaIconSpriteNameArr[GetPrevIndex()]);
	}
	void UpdateNextAreaInfo()
	{
		CommonUtil.SetSprite(uiSpriteNextAreaIcon, mAreaIconSpriteNameArr[GetNextIndex()]);
	}

	void OnClickNextArea( GameObject go )
	{
		Vector3 pos = transform.localPosition;
		TextAnchor anchor = TextAnchor.UpperCenter;


		// The tooltip keeps the header's x but uses local y = 0 before converting to world space.
		pos.y = 0;

		pos = transform.parent.TransformPoint(pos);

		// The index moves even onto a locked theme, so the list is still asked to show it.
		mThemeIndex = GetNextIndex() ;

		if(IsThemeOpened(mThemeIndex) == false )
		{
			if (mThemeIndex == 6 && UnlockManager.isOpenHell() == false)	{
				TooltipUI.Show(Localization.Localize("KB_LOBBY1"), string.Empty, pos.x, pos.y, 0f, anchor);
			} else {
				TooltipUI.Show(Localization.Localize("LOBBY33"), string.Empty, pos.x, pos.y, 0f, anchor);
			}
		}
		else
		{
			if (mThemeIndex == 6) {
				if (UnlockManager.isOpenHell() == true) {
					TooltipUI.Show(Localization.Localize("LOBBY37"), string.Empty, pos.x, pos.y, 0f, anchor);
				} else {
					TooltipUI.Show(Localization.Localize("KB_LOBBY1"), string.Empty, pos.x, pos.y, 0f, anchor);
				}
			} else {
				TooltipUI.Hide();
			}
		}

		eventListener.SendMessage("ClickTab", mThemeIndex, SendMessageOptions.DontRequireReceiver);
		UpdateUI();
	}

	void OnClickPrevArea( GameObject go )
	{
		Vector3 pos = transform.localPosition;
		TextAnchor anchor = TextAnchor.UpperCenter;

		pos.y = 0;
		pos = transform.parent.TransformPoint(pos);
		mThemeIndex = GetPrevIndex() ;

		if(IsThemeOpened(mThemeIndex) == false )
		{
			if (mThemeIndex == 6 && UnlockManager.isOpenHell() == false)	{
				TooltipUI.Show(Localization.Localize("KB_LOBBY1"), string.Empty, pos.x, pos.y, 0f, anchor);
			} else {
				TooltipUI.Show(Localization.Localize("LOBBY33"), string.Empty, pos.x, pos.y, 0f, anchor);
			}
		}
		else
		{
			if (mThemeIndex == 6) {
				if (UnlockManager.isOpenHell() == true) {
					TooltipUI.Show(Localization.Localize("LOBBY37"), string.Empty, pos.x, pos.y, 0f, anchor);
				} else {
					TooltipUI.Show(Localization.Localize("KB_LOBBY1"), string.Empty, pos.x, pos.y, 0f, anchor);
				}
			} else {
				TooltipUI.Hide();
			}
		}
		eventListener.SendMessage("ClickTab", mThemeIndex, SendMessageOptions.DontRequireReceiver);
		UpdateUI();
	}

	bool IsThemeOpened( int themeIndex )
	{
		if( themeIndex == 1 ) return true;

		// The highest cleared stage's theme counts as opened; clearing its final course opens the
		// next one, capped at NumOfTheme. With 10 stages per theme, a cleared stage of 20110 opens
		// theme 3.
		int lastOpenedTheme = (FriendManager.instance.myData.stage / 10000);
		int lastOpenedStage = FriendManager.instance.myData.stage % 100;
		
		if( lastOpenedStage == CommonUtil.NumOfStagePerTheme )
			lastOpenedTheme++;

		lastOpenedTheme = UnityEngine.Mathf.Min(lastOpenedTheme, CommonUtil.NumOfTheme);

		return lastOpenedTheme >= themeIndex;
	}
}
