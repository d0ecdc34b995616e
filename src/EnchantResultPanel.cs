/*
 * Plays the result animation after an enhance or evolve request and applies the server's response
 * to the local roster. SetData must run before the panel is enabled, because OnEnable loads the
 * stored target's model and then starts a timed coroutine: the enhance one in ENHANCE mode,
 * otherwise the evolve one. Each coroutine shows its effects, calls the matching Update…Result to
 * parse the response, drop consumed materials and update the target, then slides in an info panel.
 * The enhance path hands the new point total to EnhancePointProgress and waits for its
 * OnEnhanceComplte callback before showing the title and confirm button. ClosePanel resets the
 * backgrounds and, depending on mode, returns to the previous scene.
 */
using System.Collections;
using UnityEngine;
using LitJson;

public class EnchantResultPanel : MonoBehaviour
{	
	public CustomEffectComponent buildUpEndEnhance;
	public CustomEffectComponent buildUpEndEvolve;
	public EnhancePointProgress	enhancePointProgress;
	public LobbyCharacterView		characterView;	
	public EnchantWihte			whitePanel;

	public GameObject _enchantBG;

	public EnchantResultEffects _reusltEffects;
	public GameObject 	spriteBg;		// 한번만 연출
	public GameObject 	enhanceEffectBg;
	public GameObject	evolveEffectBg;
	
	public GameObject	greateSuccess;		
	
	public UISprite		uiSpriteTitle;		// 타이틀
	public UIButton		uiButtonConfirm;	// 확인버튼
	
	/// <summary>
	/// Refers to EnchantMain's target character as captured in SetData; OnEnhanceComplte writes the
	/// new enchant level and points into it, and both info UIs read level, grade and character from
	/// it.
	/// </summary>
	CharacterData	mCharacterData;
	int				mPrevCharacter;
	private string[] enhanceGradeStringArr 			= { "Rank 0", "Rank 1", "Rank 2", "Rank 3", "Rank 4", "Rank 5" };
	private string[] enhanceGradeProgressNameArr 	= { "Foreground0", "Foreground1", "Foreground2", "Foreground3", "Foreground4" };	
			
	public GameObject 	enhanseInfo;	
	public UILabel		uiLabelName;						// 캐릭터 이름
	public UILabel		uiLabelLevel;						// 캐릭터 레벨
	
	public GameObject	enhanceEffect;				// 강화 연출
	public GameObject	greateEnhanceEffect;				// 대성공 강화 연출
		
	public GameObject	evolveEffect;						// 진화 연출
	public GameObject	evolveInfo;						// 진화 정보
	public UIImageGauge	uiImageGuageStarGrade;				// 별등급
	public UILabel		uiLableEvolveType;					// 유닛 타입
	public UILabel		uiLableEvolveHP;					// 유닛 HP
	public UILabel		uiLabelEvolvePower;					// 유닛 공격력
	public UILabel		uiLableEvolveDefence;				// 유닛 방어력
	public UILabel		uiLableEvolveLevel;					// 유닛 레벨
	public UILabel		uiLableEvolveName;					// 유닛 이름
	public MyCharacterSkillIcons	skillIcons;				// 스킬 아이콘 
		
	/// <summary>
	/// Raw response text from SetData. Each Update…Result parses it twice: once as a JSONObject and
	/// once with a streaming JsonReader to find mission_list.
	/// </summary>
	string			mResultJsonData;

	/// <summary>
	/// Length in seconds of each of the first two waits in both coroutines, so the lead-in plus the
	/// effect phase take 4 seconds before the particles start.
	/// </summary>
	float			mWaitTime = 2;
	
	bool			isEnhanceGreateSuccess = false;
	/// <summary>
	/// Enhance level and point total from the server, held until OnEnhanceComplte copies them into
	/// mCharacterData; if the target is missing from the roster they keep whatever they held
	/// before.
	/// </summary>
	int				mEnhanceLevelUp = 0;
	int				mEnhancePoint = 0;
	
	/// <summary>
	/// Hides the result effects, restores the static background and calls Run on this object's
	/// components. Enhance and evolve with a known target switch back to the previous scene and
	/// dispatch UI_CLICK_CHARACTER carrying the character and the now-current scene. Ultimate
	/// enchant switches back only once the enchant level has reached the maximum, and MIX does
	/// nothing more.
	/// </summary>
	void	ClosePanel()
	{
		_reusltEffects.HideAll();	
		_enchantBG.SetActive(false);
		spriteBg.SetActive(true);

		// No SendMessageOptions is given, so Unity logs an error if no component on this
		// GameObject has a Run method.
		SendMessage( "Run", string.Empty );
		
		if(EnchantMain.instance.mode == EnchantMain.ENCHANT_MODE.ENHANCE ||
			EnchantMain.instance.mode == EnchantMain.ENCHANT_MODE.EVOLVE )
		{
			if(mCharacterData != null)
			{
				// The switch comes first, so GetCurrentScene below is read after the switch.
				LobbySceneBase.instance.SwitchToPrevScene();				
				CustomEventObj customEventObj = new CustomEventObj( CustomEventObj.UI_CLICK_CHARACTER );	
				customEventObj.arguments.Add("data", mCharacterData  );
				customEventObj.arguments.Add("scene", LobbySceneBase.GetCurrentScene() );
				SingletonMono<EventManager>.Instance.dispatchEvent( customEventObj );
			}
		}
		else if(EnchantMain.instance.mode == EnchantMain.ENCHANT_MODE.ULTIMATE_ENCHANT )
		{
			if(mCharacterData != null && mCharacterData.enchant_lv >= CharacterDataManager.MAX_ULTIMATE_ENCHANT_LEVEL )
			{
				LobbySceneBase.instance.SwitchToPrevScene();
			}
		}
		
		else if(EnchantMain.instance.mode == EnchantMain.ENCHANT_MODE.MIX )
		{
		}
	}
	
	/// <summary>
	/// Must be called before the panel is enabled, because OnEnable reads mCharacterData. The
	/// target is captured here, so later changes to EnchantMain's target do not affect this run.
	/// </summary>
	public void SetData(string serverJsonData)
	{
		mCharacterData		= EnchantMain.instance.TargetCharacterData;
		mResultJsonData 	= serverJsonData;
	}
	
	/// <summary>
	/// Hides the title, the confirm button and the great-success mark, so they appear only at the
	/// end of the animation.
	/// </summary>
	void OnEnable()
	{
		greateSuccess.SetActive(false);
		uiSpriteTitle.gameObject.SetActive( false );
		uiButtonConfirm.gameObject.SetActive( false );

		// Shows the model from before the result; the Update…Result methods reload it with the
		// character from the roster lookup.
		characterView.LoadCharacter(1, mCharacterData.character, true);

		if( EnchantMain.instance.mode == EnchantMain.ENCHANT_MODE.ENHANCE )
			StartCoroutine("StartEnhanceEffect");
		else
			StartCoroutine("StartEvolveEffect");
	}
	/// <summary>
	/// Stops the particles and puts both cameras back at zero and both info panels back at x =
	/// -510. The coroutines tween from these positions, so the next OnEnable starts from the same
	/// layout.
	/// </summary>
	void OnDisable()
	{
		buildUpEndEnhance.Stop();
		buildUpEndEvolve.Stop();
		
		_reusltEffects.HideAll();	
		_reusltEffects.camera.transform.localPosition = Vector3.zero;
		characterView.mainCamera.transform.localPosition = Vector3.zero;
		_enchantBG.SetActive(false);
		
		evolveInfo.transform.localPosition = new Vector3(-510,0,0);
		evolveInfo.gameObject.SetActive(false);
		
		enhanseInfo.transform.localPosition = new Vector3(-510,0,0);
		enhanseInfo.gameObject.SetActive(false);
	}

	/// <summary>
	/// Consumed characters are removed before the target is looked up, so the local roster matches
	/// the server. The target's level and points are only stored here and are written to
	/// mCharacterData in OnEnhanceComplte, after the bar has finished animating. Each consumed
	/// character is also sent to the material list (UI_ENCHANT_RESULT), which drops it.
	/// </summary>
	void UpdateEnhanceResult()
	{
		EnhanceSeverData enhanceSeverData 			= new EnhanceSeverData (new JSONObject(mResultJsonData));
		for( int i = 0; i < enhanceSeverData.mcsn.Length; ++i )
		{
			FriendManager.instance.RemoveMyCharacter( System.Convert.ToInt32(enhanceSeverData.mcsn[i]) );
			CustomEventObj customEventObj = new CustomEventObj( CustomEventObj.UI_ENCHANT_RESULT );
			customEventObj.arguments.Add( "m_csn", System.Convert.ToInt32(enhanceSeverData.mcsn[i]) );
			SingletonMono<EventManager>.Instance.dispatchEvent( customEventObj );
		} 
		EnhanceSeverCharacterData serverCharacterData = new EnhanceSeverCharacterData (enhanceSeverData.character);
		
		// csn arrives as a string and is converted to long for the roster lookup.
		CharacterData		characterData 			= FriendManager.instance.GetMyCharacterData (System.Convert.ToInt64(enhanceSeverData.csn));
		
		if (characterData != null)
		{
			mEnhanceLevelUp = serverCharacterData.enhanceLv;
			mEnhancePoint =	serverCharacterData.enhancePoint;
		}

		characterView.LoadCharacter(1, characterData.character, true);
		characterView.GetAnimation(1).Play("succ");

		// Taken from the response; OnEnhanceComplte uses it to choose the title sprite and whether
		// to show the great-success mark.
		isEnhanceGreateSuccess = enhanceSeverData.greatsuccess;
		
		// Reports the server's running total of enhances, not an increment.
		Plugins.GameCenter.ReportScore(PluginsGameCenter.eLeaderBoardID.TotalNumberofUpgrades, enhanceSeverData.enhance_cnt);
		
		// A second pass over the raw text with LitJson's reader; each mission_list property it
		// finds is passed to MissionManager with the reader positioned on it.
		JsonReader reader = new JsonReader (mResultJsonData);
		while (reader.Read())
			if (JsonUtil.IsPropertyName (reader, "mission_list")) {
				MissionManager.UpdateMissionList (reader, true, true, false);
			}
		
	}
	
	
	/// <summary>
	/// Consumed characters leave the roster and the material list as in the enhance path.
	/// Unlike the enhance path, this copies the server fields straight onto the local character,
	/// including the new character type and level.
	/// </summary>
	void UpdateEvolveResult()
	{
		EnhanceSeverData enhanceSeverData 			= new EnhanceSeverData (new JSONObject(mResultJsonData));
		for( int i = 0; i < enhanceSeverData.mcsn.Length; ++i )
		{
			FriendManager.instance.RemoveMyCharacter( System.Convert.ToInt32(enhanceSeverData.mcsn[i]) );
			CustomEventObj customEventObj = new CustomEventObj( CustomEventObj.UI_ENCHANT_RESULT );
			customEventObj.arguments.Add( "m_csn", System.Convert.ToInt32(enhanceSeverData.mcsn[i]) );
			SingletonMono<EventManager>.Instance.dispatchEvent( customEventObj );
		} 
		EnhanceSeverCharacterData serverCharacterData = new EnhanceSeverCharacterData (enhanceSeverData.character);
		
		CharacterData		characterData 			= FriendManager.instance.GetMyCharacterData (System.Convert.ToInt64(enhanceSeverData.csn));
		if (characterData != null)
		{
			characterData.character 	= serverCharacterData.ctype;
			characterData.enchant_lv 	= serverCharacterData.enhanceLv;
			characterData.enchant_pnt 	= serverCharacterData.enhancePoint;
			characterData.exp			= serverCharacterData.exp;
			characterData.csn			= serverCharacterData.csn;
			characterData.level			= serverCharacterData.level;	// 레벨 변경 되기 때문에 설정
		}
		
		characterView.LoadCharacter(1, characterData.character, true);
		characterView.GetAnimation(1).Play("succ");
		
		Plugins.GameCenter.ReportScore(PluginsGameCenter.eLeaderBoardID.TotalNumberofEvolves, enhanceSeverData.evolve_cnt);
		
		// Opens the history entry for the resulting character type; the server's new_char_hist
		// flag also marks it as new.
		CharacterDataManager.OpenHistory(characterData.character);
		if (serverCharacterData.new_char_hist)
		{
			CharacterDataManager.SetHistoryNew(characterData.character, true);
		}
		
		JsonReader reader = new JsonReader (mResultJsonData);
		while (reader.Read())
			if (JsonUtil.IsPropertyName (reader, "mission_list")) {
				MissionManager.UpdateMissionList (reader, true, true, false);
			}
	
		NMLog.ComposeChar(characterData.character, characterData.csn);
		// Characters of grade 5 and above also post a COM chat message that carries the character
		// type id.
		if (characterData.grade >= 5)
		{
			ChatUI.SendChat("COM", characterData.character + "");
		}
	}
	
	/// <summary>
	/// Timing: a 2 s lead-in, a 2 s evolve effect, then 0.6 s of particles, the white flash and a
	/// further 0.2 s before the result is applied under the flash. After 1.2 s the info panel and
	/// both cameras slide over 0.4 s. After two more 1 s waits, the star for the grade is enlarged
	/// and the title and confirm button appear.
	/// </summary>
	IEnumerator StartEvolveEffect( )
	{
		_enchantBG.SetActive(true);
		
		yield return new WaitForSeconds(mWaitTime);

		spriteBg.SetActive( false );
		evolveEffectBg.SetActive( true );
		
		evolveEffect.SetActive( true );
		AudioManager.PlaySFX("compose_loding", 0f);
				
		yield return new WaitForSeconds(mWaitTime);
		
		evolveEffect.SetActive( false );
		evolveEffectBg.SetActive( false );
		
		buildUpEndEvolve.Play();			// 파티클 시작

		yield return new WaitForSeconds(0.6f);
		
		// Fades the white overlay from opaque to clear over 0.5 s. With the default
		// isHideWhenFinished it deactivates itself when the fade ends, and the null receiver means
		// no callback is sent.
		whitePanel.Show(0.5f, false, null, string.Empty ) ;
		
		yield return new WaitForSeconds(0.2f);		// 하얀색으로 돌아가는 시간 약간 늦춤		
		
		// Runs while the flash is up, so the model swap to the new character happens under the
		// overlay.
		UpdateEvolveResult();
		_reusltEffects.Show( mCharacterData.grade );
		AudioManager.PlaySFX("intension_succeed", 0f);
		
		yield return new WaitForSeconds(1.2f);
		
		whitePanel.Hide();
		
		evolveInfo.gameObject.SetActive(true);
		TweenPosition.Begin(evolveInfo, 0.4f,  new Vector3(0,0,0));
		// The cameras shift left to make room for the info panel; OnDisable puts them back at
		// zero.
		TweenPosition.Begin(characterView.mainCamera.gameObject, 0.4f,  new Vector3(-1f,0,0));
		TweenPosition.Begin(_reusltEffects.camera, 0.4f,  new Vector3(-3.5f,0,0));
		UpdateEvolveInfoUI();
		
		yield return new WaitForSeconds(1f);
		
		// GetComponentsInChildren includes the gauge's own transform at index 0, so index n is its
		// n-th descendant in hierarchy order; a grade of 0 would select the gauge itself.
		Transform pocus = uiImageGuageStarGrade.GetComponentsInChildren<Transform>()[mCharacterData.grade];
		
		TweenScale.Begin( pocus.gameObject, 0.4f,  new Vector3(40,42,0));
	
		yield return new WaitForSeconds(1f);
		
		uiSpriteTitle.spriteName = "text_evolve";
		uiSpriteTitle.gameObject.SetActive( true );
		uiSpriteTitle.MakePixelPerfect();
		
		uiButtonConfirm.gameObject.SetActive( true );	// 확인 버튼
	}
	
	/// <summary>
	/// Follows the same timing as the evolve sequence up to the info panel. After 1 s the bar then
	/// animates to the server's point total, and OnEnhanceComplte runs when it arrives.
	/// </summary>
	IEnumerator StartEnhanceEffect( )
	{
		_enchantBG.SetActive(true);
		
		yield return new WaitForSeconds(mWaitTime);

		spriteBg.SetActive( false );
		enhanceEffectBg.SetActive( true );
		
		if( greateSuccess )
			greateEnhanceEffect.SetActive( true );
		else
			enhanceEffect.SetActive( true );
		
		AudioManager.PlaySFX("intension_loding", 0f);
		yield return new WaitForSeconds(mWaitTime);
		
		if( greateSuccess )
			greateEnhanceEffect.SetActive( false );
		else
			enhanceEffect.SetActive( false );

		enhanceEffectBg.SetActive( false );
		
		buildUpEndEnhance.Play();			// 파티클 시작
		
		yield return new WaitForSeconds(0.6f);
		
		whitePanel.Show(0.5f, false, null, string.Empty ) ;
		
		yield return new WaitForSeconds(0.2f);		// 하얀색으로 돌아가는 시간 약간 늦춤		
		
		UpdateEnhanceResult();
		_reusltEffects.Show( mCharacterData.grade );
		AudioManager.PlaySFX("intension_succeed", 0f);
		
		yield return new WaitForSeconds(1.2f);
		
		whitePanel.Hide();

		enhanseInfo.gameObject.SetActive(true);
		TweenPosition.Begin(enhanseInfo, 0.4f,  new Vector3(0,0,0));
		TweenPosition.Begin(characterView.mainCamera.gameObject, 0.4f,  new Vector3(-1f,0,0));
		TweenPosition.Begin(_reusltEffects.camera, 0.4f,  new Vector3(-3.5f,0,0));
		// Resets the bar to mCharacterData's old level and points, so SetPoint below animates from
		// the old total to the new one.
		UpdateEnhanceInfoUI();
				
		yield return new WaitForSeconds(1f);

		enhancePointProgress.SetPoint( mEnhancePoint );
		// Setting the callback after SetPoint in the same frame is early enough, because the bar
		// only advances in Update.
		enhancePointProgress.callbackObj = gameObject;
		enhancePointProgress.OnCompleteMehtod = "OnEnhanceComplte";
	}
	
	/// <summary>
	/// Invoked by SendMessage from EnhancePointProgress when the bar reaches the new total.
	/// mCharacterData gets the new level and points only here, so the bar could animate from the
	/// old values.
	/// </summary>
	void OnEnhanceComplte()
	{
		CommonUtil.SetSprite(uiSpriteTitle, isEnhanceGreateSuccess ? "text_10" : "tit_21" );
		uiSpriteTitle.gameObject.SetActive( true );
		uiSpriteTitle.MakePixelPerfect();

		if( isEnhanceGreateSuccess )
			greateSuccess.SetActive( true );
		
		mCharacterData.enchant_lv = mEnhanceLevelUp;
		mCharacterData.enchant_pnt = mEnhancePoint;
		
		uiButtonConfirm.gameObject.SetActive( true );// 확인 버튼
	}
	
	void UpdateEnhanceInfoUI()
	{
		// [EEAC4D] and [FFFFFF] are NGUI color tags: the level text shows in that color, and any
		// text after it shows in white.
		uiLabelLevel.text = "[EEAC4D]" +Localization.Localize("PRIVETOR_COMMON_LEVEL")  + mCharacterData.level + "[FFFFFF]";
		uiLabelName.text  = CharacterDataManager.GetCharacterName(mCharacterData.character);
		
		enhancePointProgress.SetData( mCharacterData );
	}
	
	void UpdateEvolveInfoUI()
	{
		uiLableEvolveLevel.text = "[EEAC4D]" +Localization.Localize("PRIVETOR_COMMON_LEVEL")  + mCharacterData.level + "[FFFFFF]";
		uiLableEvolveName.text  = CharacterDataManager.GetCharacterName(mCharacterData.character);
		
		int grade = CharacterDataManager.GetCharacterGrade(mCharacterData.character);	// EnchantResultPanel.cs에 정석적으로 grade와 index는 동일하게 하면 됨 
		uiImageGuageStarGrade.SetCharacter( mCharacterData.character );
		// The grade looked up from the character type selects a star, which is set to 80×80 here;
		// the coroutine later tweens the star for mCharacterData.grade to 40×42.
		Transform grateTransform =        uiImageGuageStarGrade.GetComponentsInChildren<Transform>()[grade];
		grateTransform.transform.localScale = new Vector3(80,80,0);
		
		uiLableEvolveType.text = CommonUtil.GetAtkTypeText(CharacterDataManager.GetAttackType(mCharacterData.character));	
		// Stats are recomputed for the current type and level rather than read from the response.
		sStatusData status = CharacterDataManager.GetStatusData(mCharacterData.csn, mCharacterData.character , mCharacterData.level, CharacterType.Player, false);
		uiLableEvolveHP.text    = status.hp.ToString();
		uiLabelEvolvePower.text = status.atk.ToString();
		uiLableEvolveDefence.text = status.def.ToString();
		
		skillIcons.UpdateUI( mCharacterData.character );
	}	
}
