/*
 * Fills the PvP round intro with both players' nicknames, profile images and three character slots
 * per side. It then plays the same off-screen tween sweep as the base panel.
 */
using UnityEngine;

public class LevelRoundUIPanel_pvp : LevelRoundUIPanel {
	public UITexture myProfile;
	public UILabel myNick;
	public UITexture enemyProfile;
	public UILabel enemyNick;
	
	/// <summary>
	/// Slots 1 to 3 are filled from indexes 0 to 2 of GetPvPAI; the enemy slots use GetEnemyAI the
	/// same way.
	/// </summary>
	public PVPCharInfo mySlot1;
    public PVPCharInfo mySlot2;
    public PVPCharInfo mySlot3;

    public PVPCharInfo enemySlot1;
    public PVPCharInfo enemySlot2;
    public PVPCharInfo enemySlot3;
	
	
	void Start()
	{
		
	}
	
	/// <summary>
	/// Nicknames are shortened with CompactNickname, using a limit of 8.
	/// </summary>
	override public void Show()
	{		
		myNick.text = CommonUtil.CompactNickname(FriendManager.instance.myData.nick, 8);
		enemyNick.text = CommonUtil.CompactNickname(FriendManager.instance.enemyData.nick, 8);
		
		string purl = FriendManager.instance.myData.data.pictureUrl;
		// The loader is also given the openid and character of each player.
		SingletonMono<ImageCacheLoader>.Instance.LoadImage(purl, myProfile, FriendManager.instance.myData.data.openid, FriendManager.instance.GetMyCharacter(), null, string.Empty);
		string purl_enemy = FriendManager.instance.enemyData.profile_image_url;
		SingletonMono<ImageCacheLoader>.Instance.LoadImage(purl_enemy, enemyProfile, FriendManager.instance.enemyData.openid, FriendManager.instance.enemyData.character, null, string.Empty);
		
		AI ai1 = LevelManager.instance.GetPvPAI(0);
		AI ai2 = LevelManager.instance.GetPvPAI(1);
		AI ai3 = LevelManager.instance.GetPvPAI(2);
		
		AI eai1 = LevelManager.instance.GetEnemyAI(0);
		AI eai2 = LevelManager.instance.GetEnemyAI(1);
		AI eai3 = LevelManager.instance.GetEnemyAI(2);
		
		// Each slot receives the character id and strategy type of the AI at the same index.
		mySlot1.SetCharacterInfo(ai1.characterId, ai1.strategyType);
		mySlot2.SetCharacterInfo(ai2.characterId, ai2.strategyType);
		mySlot3.SetCharacterInfo(ai3.characterId, ai3.strategyType);
		
		enemySlot1.SetCharacterInfo(eai1.characterId, eai1.strategyType);
		enemySlot2.SetCharacterInfo(eai2.characterId, eai2.strategyType);
		enemySlot3.SetCharacterInfo(eai3.characterId, eai3.strategyType);
		
		
		// Same rule as the base Show(int): each end goes to twice the screen width, and an x of
		// zero counts as the right side.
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
