/*
 * Popup for a newly opened theme that shows the emblem of the theme just cleared. Closing it
 * reactivates the dungeon unlock panel, and sharing sends localized text with a theme image URL.
 */
using UnityEngine;

public class ShareThemeClearPopupUI : AbstractPopupUI<ShareThemeClearPopupUI> 
{
	public UISprite themeSprite;
	
	private StageTheme clearedTheme_;
	private DungeonUnlockPanel unlockPanel_;
	
	public static void Show(StageTheme openedTheme, DungeonUnlockPanel unlockPanel)
	{
		instance.OnShow(openedTheme, unlockPanel);
	}
	
	private void OnShow(StageTheme openedTheme, DungeonUnlockPanel unlockPanel)
	{
		base.OnShow(null, string.Empty);
		
		// The cleared theme is the one before the opened theme; for example, an opened value of 3
		// gives emblem sns_emblem_2 and the share image 3.png.
		clearedTheme_ = openedTheme - 1;
		unlockPanel_ = unlockPanel;
		
		themeSprite.spriteName = "sns_emblem_" + (int)clearedTheme_;
	}
	
	protected override void OnClose() 
	{
		base.OnClose();
		
		unlockPanel_.gameObject.SetActive(true);
	}
	
	private void onShare(ShareHandler shareCallback)
	{	
		shareCallback.onShareCallback(Localization.LocalizeStatic("SHARE2"), 
			PatchSystem.base_url + "SNS/theme/" + ((int)clearedTheme_ + 1) + ".png");
	}
}
