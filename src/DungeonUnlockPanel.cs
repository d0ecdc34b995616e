/*
 * Plays the theme-unlock banner. Enabling the panel slides one or two banners in from x = 1600,
 * fills their text and icons from _openedTheme, and turns off input on every UI camera that had
 * it. OnEnd restores that input, hides the banners and shows the theme reward; closing the reward
 * deactivates the panel and, past the second theme value, shows the review popup. _openedTheme
 * must be set before the panel is activated, as DungeonSlotList does.
 */
using UnityEngine;
using System.Collections.Generic;

public class DungeonUnlockPanel : MonoBehaviour
{
    public GameObject _banner;
    public UILabel _clearMessageMain;
    public UILabel _clearMessageUpper;
    public UISprite _themeIcon;
    public GameObject _banner_UP;
    public UILabel _clearMessageMain_UP;
    public UILabel _clearMessageUpper_UP;
    public UISprite _themeIcon_UP;
    public StageTheme _openedTheme = StageTheme.Nature;

    public ClearRewardPanel _clearRewardUI;

    void OnEnable()
    {
        tween(_banner);
        // The upper banner only appears when the theme also opens a dungeon; otherwise it is
        // hidden.
        if (IsOpenDungeon()) { 
            _banner_UP.gameObject.SetActive(true);
            tween(_banner_UP);
        }
        else{ 
            _banner_UP.gameObject.SetActive(false);
        }
        SetBannerForm();
        EnableCollision(false);
    }

    /// <summary>
    /// Puts the object at (x, y) and resets its TweenPosition so the slide restarts from the
    /// beginning.
    /// </summary>
    void tween(GameObject gameObj, int x = 1600, int y = 0)
    { 
        gameObj.transform.localPosition = new Vector3(x, y, 0); 
        TweenPosition pos = gameObj.GetComponent<TweenPosition>();
        pos.enabled = true;
        pos.Reset();
    }

    /// <summary>
    /// Both arrays are indexed by the StageTheme value, with slot 0 unused.
    /// </summary>
    readonly string[] ThemeIconName = {
		"None",
        "ico_nature 1", 
        "ico_swamp 1", 
        "ico_ darkness",
        "ico_flame 1",
        "ico_star 1", 
        "ico_hero"
		};

    readonly string[] DungeonIconName = {
		"None",
        "None", 
        "None", 
        "ico_pvp",
        "ico_pvp",
        "None", 
        "ico_boss",
        "ico_boss"
		};

    void SetBannerForm()
	{
        int themeIndex = (int)_openedTheme;
        // Keys use the theme value minus one, so a theme value of 3 reads "UNLOCK2" and
        // "UNLOCK_2".
        string Title = "UNLOCK" + (themeIndex - 1).ToString();
        string Subtitle = "UNLOCK_" + (themeIndex - 1).ToString();

        _clearMessageMain.text = Localization.instance.Get(Title);
        _clearMessageUpper.text = Localization.instance.Get(Subtitle);
        _themeIcon.spriteName = ThemeIconName[themeIndex];

        if (IsOpenDungeon()) { 
            // The main label gets the _SUBTITLE key and the upper label the _TITLE key.
            Title = "UNLOCK_DUNGEON_SUBTITLE" + (themeIndex - 1).ToString();
            Subtitle = "UNLOCK_DUNGEON_TITLE" + (themeIndex - 1).ToString();

            _clearMessageMain_UP.text = Localization.instance.Get(Title);
            _clearMessageUpper_UP.text = Localization.instance.Get(Subtitle);
            _themeIcon_UP.spriteName = DungeonIconName[themeIndex];
        }
	}


    /// <summary>
    /// Holds only the cameras this panel switched off, so re-enabling leaves others as they were.
    /// </summary>
    List<UICamera> cameraList_ = new List<UICamera>();
    void EnableCollision(bool enable)
    {
        if (!enable)
        {
            cameraList_.Clear();

            UICamera[] uiCameraList = UICamera.FindObjectsOfType(typeof(UICamera)) as UICamera[];

            foreach (UICamera camera in uiCameraList)
            {
                if (camera.IsCollisionEnabled())
                {
                    camera.EnableCollision(false);
                    cameraList_.Add(camera);
                }
            }
        }
        else
        {
            foreach (UICamera camera in cameraList_)
            {
                camera.EnableCollision(true);
            }
        }
    }

    void OnEnd() 
    { 
		EnableCollision(true);

        _banner_UP.SetActive(false);
        _banner.SetActive(false);
        // The reward is looked up with the theme value minus one.
        RewardItemUI.ShowCash(DungeonMain.instance.GetThemeClearReward((int)_openedTheme-1), Localization.Localize("UNLOCK_THEME_REWARD"), gameObject, "OnCloseRewardPopup");
	}

    void OnCloseRewardPopup()
    {
        gameObject.SetActive(false);

        // The review popup follows only for theme values above 2.
        if ((int)_openedTheme > 2) {
        ReviewPopupUI.Show ();
        }
    }

    void ShowClearRewardUI()
    { 
		// Shown only for the Reward notice type, which is then reset so it does not repeat.
		if (SharedData.clearRewardNoticeType == ClearRewardNoticeType.Reward) {
			_clearRewardUI.Show ();
			
			SharedData.clearRewardNoticeType = ClearRewardNoticeType.None;
		}
    }

    bool IsOpenDungeon()
    { 
        // Darkness always opens a dungeon; Hero does so only once the boss content is unlocked.
        if (_openedTheme == StageTheme.Darkness || (_openedTheme == StageTheme.Hero  && UnlockManager.isOpenBoss()))
        { return true; }
        return false;
    }

}
