/*
 * PvP HUD with three portraits per side plus name and profile bars for both players. It overrides
 * the base image setup and routes HP and skill cooldown updates by index to the own or enemy
 * portrait arrays.
 */
using UnityEngine;

public class HUDManager_pvp : HUDManager
{
	public PlayerImage player2;
	public PlayerImage player3;
	public PlayerImage enemy;
	public PlayerImage enemy2;
	public PlayerImage enemy3;
	
	public UITexture myProfile;
	public UILabel myName;
	public UITexture enemyProfile;
	public UILabel enemyName;
	
	PlayerImage[] pvpImage;
	PlayerImage[] enemyImage;

    protected override void Awake()
    {
    	// The arrays must exist before base.Awake runs, because base.Awake calls the
    	// SetPlayerImages override, which indexes them.
    	pvpImage = new PlayerImage[] {player, player2, player3};
    	enemyImage = new PlayerImage[] {enemy, enemy2, enemy3};

        base.Awake();
    }

	public override void SetPlayerImages()
	{
		// Three slots per side. An ID above zero marks a filled slot, and empty slots leave their
		// portrait untouched.
		for(int i = 0; i < 3; ++i)
		{
			if(SharedData.pvpSlot[i].Get() > 0)
			{
				CharacterData characterData = FriendManager.instance.GetMyCharacterData(SharedData.pvpSlot[i].Get());
				pvpImage[i].SetPlayerImage(characterData.character);
				pvpImage[i].SetLevel(characterData.character, characterData.level);
				pvpImage[i].SetStrategy(characterData.strategyType);
                pvpImage[i].SetEnchantLevel(characterData.enchant_lv);
			}

			if(SharedData.enemySlot[i].Get() > 0)
			{
				CharacterData characterData = FriendManager.instance.GetEnemyCharacterData(SharedData.enemySlot[i].Get());
				enemyImage[i].SetPlayerImage(characterData.character);
				enemyImage[i].SetLevel(characterData.character, characterData.level);
				enemyImage[i].SetStrategy(characterData.strategyType);
                enemyImage[i].SetEnchantLevel(characterData.enchant_lv);
			}
		}

		// Own data comes from myData and opponent data from enemyData in FriendManager, so both
		// must be loaded before Awake runs.
		SetMyPVPBar(FriendManager.instance.myData.nick, 
					FriendManager.instance.myData.data.pictureUrl, 
					FriendManager.instance.myData.data.openid,
					FriendManager.instance.GetMyCharacter());

		SetEnemyPVPBar(FriendManager.instance.enemyData.nick, 
					FriendManager.instance.enemyData.profile_image_url, 
					FriendManager.instance.enemyData.openid,
					FriendManager.instance.enemyData.character);

	}

	public override void UpdatePvPHP(int index, int hp, int maxhp)
	{
		// index selects portrait 0 to 2. Any other value throws IndexOutOfRangeException.
		pvpImage[index].UpdateHP(hp, maxhp);
	}
	
	public override void UpdateEnemyHP(int index, int hp, int maxhp)
	{
		enemyImage[index].UpdateHP(hp, maxhp);
	}

    public override void UpdatePvPCooltime(int index, int skillindex, float delta)
    {
        pvpImage[index].UpdateSkillCooltime(skillindex, delta);
    }
    
    public override void UpdateEnemyCooltime(int index, int skillindex, float delta)
    {
        enemyImage[index].UpdateSkillCooltime(skillindex, delta);
    }

    void SetMyPVPBar(string nick, string profile_url, string userid, int character)
    {
        myName.text = CommonUtil.CompactNickname(nick, 8);	// 4byte 이모지까지 표시
        // The profile picture is loaded into the UITexture through the ImageCacheLoader singleton,
        // keyed by the URL, user id and character.
        SingletonMono<ImageCacheLoader>.Instance.LoadImage(profile_url, myProfile, userid, character, null, string.Empty);
    }

    void SetEnemyPVPBar(string nick, string profile_url, string userid, int character)
    {
        enemyName.text = CommonUtil.CompactNickname(nick, 8);	// 4byte 이모지까지 표시
        SingletonMono<ImageCacheLoader>.Instance.LoadImage(profile_url, enemyProfile, userid, character, null, string.Empty);
    }
}
