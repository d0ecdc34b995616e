/*
 * Static helpers for stage-index arithmetic, reward sprite and ticket decoding, string and number
 * parsing, NGUI label, sprite, texture and tween setup, back-key handling, MD5 hashing and party
 * buff checks. A stage index packs a theme and a stage number as theme*10000 + 100 + number, and
 * the stage methods read or build that form. They call GetNumOfStagePerTheme, so the Hero theme's
 * length follows UnlockManager instead of the fixed count. Back-key handling shares the
 * isBackKeyProcessed flag: IsBackKeyPressed sets it for the first caller that accepts a press, and
 * CheckQuit clears it each time it runs.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;

public static class CommonUtil
{
	static public int NumOfTheme			{ get { return 6; }}
	static public int NumOfStagePerTheme	= 15;
	/// <summary>
	/// Evaluated once at static initialization (6 * 15 = 90), so a later change to
	/// NumOfStagePerTheme does not update it.
	/// </summary>
	static public int MaxStageOffset		= NumOfTheme * NumOfStagePerTheme;
	static public int BoxGoldStandardOffset = 75;

	static public int MaxCharacterCount = 30;
	static public int MaxEquipmentCount = 30;

	static private int mMaxEquipmentExtendCount = 50;			// max extended equipment capacity
	static private int mMaxChracterExtendCount = 80;			// max extended character capacity
	static private int mInvenExtendCount = 5;					// number of inventory extension per upgrade
	static private int mEquipInvenExtendCost = 10;				// item count consumed per equipment inventory upgrade
	static private int mCharacterInvenExtendCost = 20;			// item count consumed per character inventory upgrade

	static public int MaxEquipmentExtendCount						{ get { return mMaxEquipmentExtendCount; }}
	static public int MaxChracterExtendCount						{ get { return mMaxChracterExtendCount; }}
	static public int InvenExtendCount 								{ get { return mInvenExtendCount; }}
	static public int EquipInvenExtendCost 							{ get { return mEquipInvenExtendCost; }}
	static public int CharacterInvenExtendCost						{ get { return mCharacterInvenExtendCost; }}
	/// <summary>
	/// Set by IsBackKeyPressed once a press is accepted, so further callers get false; only
	/// CheckQuit resets it.
	/// </summary>
	static public bool isBackKeyProcessed =	false;

	// 마지막 스테이지까지 클리어 했는지 체크에 사용
	static public bool IsClearedTheme(int themeIndex) {
		// myData.stage uses the packed index form, so dividing by 10000 gives the theme and % 100
		// gives the stage number.
		int currentTheme = FriendManager.instance.myData.stage / 10000;
		if(currentTheme == themeIndex) {
			int numStage = FriendManager.instance.myData.stage %100;
			// True only on exactly the last stage of this theme; a later theme returns false here,
			// unlike checkClearedTheme.
			if(numStage == GetNumOfStagePerTheme(themeIndex)) {
				return true;
			}
		}
		return false;
	}
	
	// 해당 테미 진행 여부를 나타낸다.
	static public bool checkClearedTheme(int themeIndex) {
		int currentTheme = FriendManager.instance.myData.stage / 10000;
		// Any later theme counts as cleared, and within the same theme the stage number only needs
		// to reach the theme's stage count.
		if(currentTheme > themeIndex)
		{
			return true;
		}
		else if(currentTheme == themeIndex) {
			int numStage = FriendManager.instance.myData.stage %100;
			if(numStage >= GetNumOfStagePerTheme(themeIndex)) {
				return true;
			}
		}
		return false;
	}
	
	static public int MakeStageIndex(int theme, int index) {
		// Example: theme 2, index 5 gives 20105; the fixed 100 keeps the middle digits at 01.
		return theme*10000 +100 +index;
	}
	
	static public int GetNumOfStagePerTheme(int theme) {
		//-------------------------------------------------헬승천
		if(theme == (int)StageTheme.Hero)
			return UnlockManager.getMaxUnlockStage()%100;

		return NumOfStagePerTheme;
	}
	
	// 이전 스테이지는 최소 1 스테이지, 남은 로비에서 체크함
	static public int GetPrevStageIndex(int stageIndex) {
		// Clamps to the first stage of the first theme, so 0 or anything below 10101 maps to
		// 10101.
		if( stageIndex <= 10101 )return 10101;
		
		// The first stage of a theme steps back to the last stage of the previous theme; e.g.
		// 30101 becomes 20115 when theme 2 has 15 stages.
		if(stageIndex%100 == 1) {
			int tempTheme = stageIndex/10000 - 1;
			return tempTheme *10000 + 100 + GetNumOfStagePerTheme(tempTheme);
		}
		
		return stageIndex -1;
	}
	
	// 다음 스테이지를 얻는다
	// 6-15 보다 큰 경우 6-15로 유지
	static public int GetNextStageIndex(int stageIndex) {
		int theme = stageIndex / 10000;
	
		// The final stage maps to itself, so repeated calls never run past the end.
		if(IsFinalStage(stageIndex))		return stageIndex;
		// 0 stands for no stage yet, and the next one is the first stage, 10101.
		if(stageIndex == 0) 				return 10101;

		// The last stage of a theme rolls over to the first stage of the next theme; e.g. 20115
		// becomes 30101. The last theme (NumOfTheme) stays put.
		if(stageIndex%100 == GetNumOfStagePerTheme(theme)) {
			if(stageIndex/10000 == NumOfTheme) {
				return stageIndex;
			}
			return (stageIndex/10000 +1) *10000 + 101;
		}
		
		return stageIndex +1;
	}
	
	// 모든 스테이지를 클리어하였는지 확인한다
	static public bool IsFinalStage(int stageIndex) {

		int theme = stageIndex / 10000;

		int finalTheme = 0;

		// The last reachable theme depends on whether hell is open: NumOfTheme (6) when open,
		// otherwise 5.
		if(UnlockManager.isOpenHell())
		{
			finalTheme = NumOfTheme;
		}
		else
		{
			finalTheme = NumOfTheme-1;
		}

		// True only for the last stage number of that final theme; e.g. with hell closed and 15
		// stages, 50115 is final.
		if( (stageIndex%100 == GetNumOfStagePerTheme(theme)) && (theme == finalTheme) ) 
			return true;
			
		return false;
	}

	//======================================
	//	헬승천용 수정
	////================================

	// 스테이지 인덱스 대한 해당 테마를 받아 온다
	static public StageTheme GetStageTheme(int stageIndex) {
		int theme = stageIndex/10000;
		
		// Themes from 1 up to Hero and the single Ascend value map straight to the enum; anything
		// else, including 0, gives None.
		if(0 < theme && theme <= (int)StageTheme.Hero || theme == (int)StageTheme.Ascend)
			return (StageTheme)theme;
		
		return StageTheme.None;
	}

	static public StageTheme GetHeroStageDungeonTheme(int stageIndex) {

		// Indexes below 60000 are not Hero stages and have no dungeon theme.
		if (stageIndex < 60000) return StageTheme.None;
		
		int theme =0;
		// The stage number cycles through five themes as (number - 1) % 5 + 1; e.g. 60107 gives (7
		// - 1) % 5 + 1 = 2. A stage number of 0 gives -1 % 5 = -1 in C#, so the result is 0.
		theme = stageIndex % 100;
		theme--;
		theme %= 5;
		theme++;

		return (StageTheme)theme;
	}
	
	// 다음 스테이지의 테마(다음 스테이지가 아닌 다음 테마 순엔 될 수도 있음)
	static public StageTheme GetNextStageTheme(int stageIndex) {
		// Theme of the index GetNextStageIndex returns, so at the end of a theme this is the next
		// theme, and at the final stage it stays the same theme.
		int nextStage = GetNextStageIndex(stageIndex);
		
		return GetStageTheme(nextStage);
	}
	
	static public int GetStageNum(int stageIndex) {
		int stageNum = stageIndex % 100;
		return stageNum;
	}
	
	static public bool IsFinalStageInTheme(int stageIndex, StageTheme theme) {
		// Only the stage number is compared with the given theme's stage count; the theme packed
		// in stageIndex is ignored.
		return ((stageIndex%100 == GetNumOfStagePerTheme((int)theme)));
	}
	
	static public bool IsFinalTheme(int stageIndex) {
		StageTheme theme = GetStageTheme(stageIndex);

		// Which theme counts as last depends on whether hell is open: Hero when open, Star
		// otherwise.
		if(UnlockManager.isOpenHell())
		{
			return (theme == StageTheme.Hero);
		}
		else
		{
			return (theme == StageTheme.Star);
		}
	}
	
	static public int GetNumberFromString(this string name)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder(10);
		
		// Collects every ASCII digit anywhere in the string, so "ab1c2" yields 12 and digits split
		// by letters are joined.
		for (int i=0; i<name.Length; ++i) {
			if (name[i] < '0' || name[i] > '9') continue;
			
			builder.Append(name[i]);
		}
		
		if (builder.Length == 0) {
			// -1 marks a string with no digits; int.Parse throws OverflowException when the
			// collected digits exceed the int range.
			return -1;
		}       
		
		return int.Parse(builder.ToString() );
	}
	
	static public float GetRandomValue(float[] array) {
		if(array == null)		return 0f;
		if(array.Length == 0)	return 0f;
		// A one-element array is a fixed value; with two or more, the first two elements are the
		// bounds and the rest are ignored.
		if(array.Length == 1)	return array[0];
		
		// Unity's float Range includes both ends.
		return UnityEngine.Random.Range(array[0], array[1]);
	}
	static public int GetRandomValue(int[] array) {
		if(array == null)		return 0;
		if(array.Length == 0)	return 0;
		if(array.Length == 1)	return array[0];
		
		// Unity's int Range excludes the upper bound, so the + 1 makes array[1] reachable; e.g.
		// {2, 4} yields 2, 3 or 4.
		return UnityEngine.Random.Range(array[0], array[1] +1);
	}
	static public int GetRandomValue(List<int> list) {
		// Picks one element uniformly; Range(0, Count) never returns Count.
		return list[UnityEngine.Random.Range(0, list.Count)];
	}
	static public float GetRandomValue(List<float> list) {
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	//. delimiter에 따른 id_list문자열을. id_list배열로 만든다
	static public int[] ParseStrToIntArray(string delimiter, string str) {
		return ParseStrToIntList(delimiter, str).ToArray();
	}
	static public List<int> ParseStrToIntList(string delimiter, string str) {
		// RemoveEmptyEntries drops empty pieces, so "1,,2," with delimiter "," gives [1, 2]; a
		// non-numeric piece makes Convert throw FormatException.
		string[] subStr = str.Split(new string[]{ delimiter }, StringSplitOptions.RemoveEmptyEntries);
		List<int> idList = new List<int>();
		for(int i=0; i<subStr.Length; ++i) {
			idList.Add(System.Convert.ToInt32(subStr[i]));
		}
		return idList;
	}
	static public float[] ParseStrToFloatArray(string delimiter, string str) {
		return ParseStrToFloatList(delimiter, str).ToArray();
	}
	static public List<float> ParseStrToFloatList(string delimiter, string str) {
		string[] subStr = str.Split(new string[]{ delimiter }, StringSplitOptions.RemoveEmptyEntries);
		List<float> idList = new List<float>();
		for(int i=0; i<subStr.Length; ++i) {
			// Convert.ToSingle parses with the current culture, so the decimal separator follows
			// the device locale.
			idList.Add(System.Convert.ToSingle(subStr[i]));
		}
		return idList;
	}
	
	static public Vector2 CalculatePrintedSize(UILabel label) {
		return CalculatePrintedSize(label.text, label);
	}
	
	static public Vector2 CalculatePrintedSize(string str, UILabel label) {
		// An empty string returns zero without asking the font for a size.
		if (str.Length == 0) return Vector2.zero;
		
		Vector2 v = label.font.CalculatePrintedSize(str, label.supportEncoding, label.symbolStyle);
		
		// The font returns a size in font units, and the label's transform scale turns it into
		// local units.
		v.x *= label.gameObject.transform.localScale.x;
		v.y *= label.gameObject.transform.localScale.y;
		
		return v;
	}
	
	static public string GetSlicedString(string str, UILabel label, float width) {

		int slicePos = str.Length;
		Vector2 size;
		string retStr;

		// Drops one character from the end per pass until the printed width fits. The do-while
		// measures the full string first, and the loop ends by slicePos 0 at the latest, because
		// an empty string measures zero.
		do
		{
			retStr = str.Substring(0, slicePos);
			size = CalculatePrintedSize(retStr, label);
			slicePos--;
		}while (size.x > width);

		return retStr;
	}
	
	static public int GetRoundOffset() {
		if(SharedData.IsEventStage()) {
			// Event stages use a fixed round offset of 21 instead of one derived from the stage
			// index.
			return 21;
		}
		
		return GetRoundOffset(SharedData.stageIndex);
	}
	// ( 현재테마 -1 ) * 스테이지 당 스테이지 수 + 현재 스테이지
	static public int GetRoundOffset(int stageIndex) {
		// Example: 30104 gives (3 - 1) * 15 + 4 = 34.
		return (stageIndex/10000 -1) *CommonUtil.NumOfStagePerTheme + (stageIndex % 100);
	}
	
	///////////////////////////////////////////////////////////////////////////
	// 유틸리티 함수..이동이 필요하다면 이동시켜야 한다
	//	Object
	///////////////////////////////////////////////////////////////////////////
	static public void ChangeLayer(GameObject obj, int layer) {
		obj.layer = layer;
		// Recurses through every descendant, inactive ones included, because iterating a Transform
		// visits all of its children.
		foreach (Transform child in obj.transform) {
			ChangeLayer(child.gameObject, layer);
		}
	}
	
	static public void Swap<T>(ref T a , ref T b)
	{
		T c = b;
		b = a;
		a = c;
	}
	
	static public void SetLocalPositionX(GameObject obj, float x) {
		// localPosition returns a copy of a struct, so the component has to be changed on a local
		// copy and assigned back.
		Vector3 vec = obj.transform.localPosition;
		vec.x = x;
		obj.transform.localPosition = vec;
	}
	
	static public void SetLocalPositionY(GameObject obj, float y) {
		Vector3 vec = obj.transform.localPosition;
		vec.y = y;
		obj.transform.localPosition = vec;
	}
	
	
	static public void SetLocalPositionZ(GameObject obj, float z) {
		Vector3 vec = obj.transform.localPosition;
		vec.z = z;
		obj.transform.localPosition = vec;
	}
	
	static public void SetLocalScale(GameObject obj, float x, float y) {
		// x and y are usually pixel sizes, since NGUI widgets here are sized through the transform
		// scale; z is kept.
		Vector3 localScale = obj.transform.localScale;
		localScale.x = x;
		localScale.y = y;
		obj.transform.localScale = localScale;
	}
	
	static public void SetLocalScaleX(GameObject obj, float x) {
		Vector3 localScale = obj.transform.localScale;
		localScale.x = x;
		obj.transform.localScale = localScale;
	}
	
	static public void SetLocalScaleY(GameObject obj, float y) {
		Vector3 localScale = obj.transform.localScale;
		localScale.y = y;
		obj.transform.localScale = localScale;
	}
	
	static public string EscapeUriString(string str) {
		return WWW.EscapeURL(str);
	}
	
	static public string UnEscapeUriString(string str) {
		string buf = WWW.UnEscapeURL(str);
		// A result that still starts with '%' is unescaped once more to undo double escaping; e.g.
		// "%2541" becomes "%41" and then "A".
		if( buf.Length > 0 && buf[0] == '%' ) {
			buf = WWW.UnEscapeURL(buf);
		}
		return buf;
	}
	
	static public string CompactNickname(string nick, int len) {
		// Longer names are cut to len characters plus "...", so the result can be up to len + 3
		// characters.
		if( nick.Length > len ) {
			return nick.Substring(0, len) + "...";
		}
		
		return nick;
	}

	static public void SetMeshColor(GameObject obj, Color color) {
		// Includes inactive children; reading .material gives each renderer its own material
		// instance, so the colour change does not reach shared materials.
		SkinnedMeshRenderer[] arrSkinnedMesh = obj.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		foreach(SkinnedMeshRenderer meshRenderer in arrSkinnedMesh) {
			meshRenderer.material.color = color;
		}
		
		MeshRenderer[] arrMesh = obj.GetComponentsInChildren<MeshRenderer>(true);
		foreach(MeshRenderer meshRenderer in arrMesh) {
			meshRenderer.material.color = color;
		}
	}

	static public void HideParticles(GameObject obj, bool bHide) {
		NcParticleSystem[] particles = obj.GetComponentsInChildren<NcParticleSystem>(true);
		foreach(NcParticleSystem particle in particles) {
			// Hides each child object that has an NcParticleSystem component, inactive ones
			// included, by turning its GameObject off or on.
			particle.gameObject.SetActive(!bHide);
		}
	}

	static public void SetTexture(UITexture texture, Texture mainTexture) {
		texture.mainTexture	= mainTexture;
		// A null texture hides the widget through alpha instead of deactivating it; otherwise the
		// widget is scaled to the texture's pixel size.
		if(null == mainTexture) {
			texture.alpha = 0;
		}
		else {
			SetLocalScale(texture.gameObject, mainTexture.width, mainTexture.height);
			texture.alpha = 1;
		}
	}
	
	static public void SetSprite(UISprite sprite, string spriteName, float scale = 1.0f) {
		UIAtlas.Sprite atlasSprite = sprite.atlas.GetSprite(spriteName);
		if(atlasSprite != null) {
			// When the atlas's replacement is one of the SD atlases, the size is doubled.
			if(IsSdAtlas(sprite.atlas.replacement)) {
				scale *= 2.0f;
			}
			
			sprite.spriteName			= spriteName;
			Rect innerRect				= atlasSprite.inner;
			// The inner rectangle of the atlas sprite sets the widget size, so the sprite shows at
			// its atlas pixel size times scale.
			sprite.transform.localScale = new Vector2(innerRect.width * scale, innerRect.height * scale);
			sprite.gameObject.SetActive(true);
		}
		else {
			// A sprite name missing from the atlas hides the widget instead of showing a wrong
			// image.
			sprite.gameObject.SetActive(false);
		}
	}
	
	static public bool IsSdAtlas(UIAtlas atlas) {
		if (null == atlas)
			return false;
		
		// Matches by atlas name only; a null replacement returns false above.
		if ("characterIcons" == atlas.name
			|| "gameUI_lobby_front" == atlas.name
			|| "gameUI_lobby_front2" == atlas.name
			|| "gameUI_lobby_main" == atlas.name) {
			return true;
		}
		
		return false;
	}

	static public void SetRewardSprite(UISprite sprite, REWARD_TYPE rewardType, int rewardValue = 0, float scale = 1.0f) {
		SetSprite (sprite, GetRewardSpriteName(rewardType, rewardValue), scale);
	}
	
	static public void UpdateNewIcon() {
		// Marks messages as unread and broadcasts UI_MSG_NEW_UPDATE so listeners can refresh the
		// new-message badge.
		FriendManager.instance.myData.unread_msg = 1;
		SingletonMono<EventManager>.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_MSG_NEW_UPDATE));
	}

	static public void UpdateNewIconByReward(REWARD_TYPE reward_type) {
	
		// Nothing to do when an unread flag is already set.
		if (FriendManager.instance.myData.unread_msg != 0) return ;
		
		switch(reward_type) {
		// These reward types never raise the new-message badge.
		case REWARD_TYPE.NONE:
		case REWARD_TYPE.COIN:
		case REWARD_TYPE.CASH:
		case REWARD_TYPE.FORTUNE_EVENT:
			return ;
		}
		
		UpdateNewIcon ();
	}

	static public void AddTweenPosition(GameObject obj, Vector3 p1, Vector3 p2, float duration, float delay) {
		// The object jumps to the start position at once, so it does not show at its old place
		// during the delay.
		obj.transform.localPosition	= p1;
		
		// Each call adds another tween component; ClearTweens removes them.
		TweenPosition tweenPos	= obj.AddComponent<TweenPosition>();
		tweenPos.from			= p1;
		tweenPos.to				= p2;
		tweenPos.duration		= duration;
		tweenPos.delay			= delay;
	}
	
	static public void AddTweenAlpha(GameObject obj, float a1, float a2, float duration, float delay) {
		TweenAlpha tweenAlpha	= obj.AddComponent<TweenAlpha>();
		tweenAlpha.from			= a1;
		tweenAlpha.to			= a2;
		tweenAlpha.duration		= duration;
		tweenAlpha.delay		= delay;
	}
	
	static public void AddTweenScale(GameObject obj, Vector2 a1, Vector2 a2, float duration, float delay = 0f) {
		TweenScale tweenScale	= obj.AddComponent<TweenScale>();
		tweenScale.from			= a1;
		tweenScale.to			= a2;
		tweenScale.duration		= duration;
		tweenScale.delay		= delay;
	}
	
	static public void ClearTweens(GameObject obj) {
		ClearTweens(obj.GetComponents<UITweener>());
	}
	
	static public void ClearTweens(UITweener[] tweens) {
		foreach(UITweener tween in tweens) {
			// Destroy takes effect at the end of the frame, so the tweens are still attached until
			// then.
			GameObject.Destroy(tween);
		}
	}
	
	static public void ResetTweens(GameObject obj, bool tweenStart = false) {
		ResetTweens(obj.GetComponents<UITweener>(), tweenStart);
	}
	
	static public void ResetTweens(UITweener[] tweens, bool tweenStart) {
		foreach(UITweener tween in tweens) {
			// Reset returns each tween to its start; enabled decides whether it plays at once.
			tween.Reset();
			tween.enabled = tweenStart;
		}
	}
	
	static public string GetRewardSpriteName(REWARD_TYPE rewardType, int rewardValue = 0) {
		string resultName = string.Empty;
		
		switch(rewardType) {
		case REWARD_TYPE.CHARACTER:
			if (rewardValue == 0) {
				// A character reward with no character id falls back to the grade-1 icon;
				// otherwise the icon suffix is that character's grade.
				resultName = "ico_send_ch1";
			} else {
				resultName = "ico_send_ch" + CharacterDataManager.GetCharacterGrade(rewardValue);
			}
			break;
		case REWARD_TYPE.EQUIPMENT:			resultName = "ico_send_equ1";		break;
		case REWARD_TYPE.CASH:				resultName = "ico_send_Crystal";	break;
		case REWARD_TYPE.COIN:				resultName = "ico_send_gold";		break;
		case REWARD_TYPE.KEY:				resultName = "ico_send_key";		break;
		case REWARD_TYPE.FRIENDPOINT:		resultName = "ico_heart";			break;
		case REWARD_TYPE.PONG_GACHA:		resultName = "ico_send_ch1";		break;
		case REWARD_TYPE.PONG_CHARACTER:	resultName = "ico_send_mongu";		break;
		case REWARD_TYPE.HONOR:			    resultName = "icon_honor";	        break;
		case REWARD_TYPE.HALLOWEEN_GACHA:	resultName = "ico_send_halloween_box";	break;
		case REWARD_TYPE.HALLOWEEN_CHARACTER:	resultName = "ico_send_halloween_pumpkin";	break;
		case REWARD_TYPE.FORTUNE_EVENT:		resultName = "luckybag_mission";	break;
		case REWARD_TYPE.CHRISTMAS_GACHA:	resultName = "popup_christmasbox";	break;
		case REWARD_TYPE.CHRISTMAS_CHARACTER: resultName = "2014"; break;
		default:
			int rewardId = (int)rewardType;
			// Packed ticket ids: the last digit picks the kind (1 character, 3 equipment, 4
			// equipment set) and the hundreds digit is the grade; e.g. 301 gives "ico_send_ch3"
			// and 404 gives "ico_send_equ_set4".
			if(101 <= rewardId && rewardId <= 604) {
				if(rewardId % 10 == 1)				resultName = "ico_send_ch";
				else if(rewardId % 10 == 3) 		resultName = "ico_send_equ";
				else if(rewardId % 10 == 4)			resultName = "ico_send_equ_set";
				resultName += rewardId / 100;
			}
			else if(rewardId >= 10000) {
				// Ids of 10000 and up take the thousands digit as the grade; e.g. 35001 ends in 1
				// and gives "ico_send_ch5". Ids matching no branch return an empty string.
				if(rewardId % 10 == 1)				resultName = "ico_send_ch" + rewardId / 1000 % 10;
				else								resultName = "ico_send_equ" + rewardId / 1000 % 10;
			}
			break;
		}
		
		return resultName;
	}
	
	static public bool IsCharacterTicketReward(REWARD_TYPE rewardType) {
		switch(rewardType) {
		case REWARD_TYPE.PONG_GACHA				:
		case REWARD_TYPE.CHARACTER_GACHA1		:
		case REWARD_TYPE.CHARACTER_GACHA2		:	
		case REWARD_TYPE.CHARACTER_GACHA3		:	
		case REWARD_TYPE.CHARACTER_GACHA4		:
		case REWARD_TYPE.CHARACTER_GACHA5		:	
		case REWARD_TYPE.CHARACTER_GACHA6		:
			return true;
		default:
			// Any id of 10000 or more whose last digit is 1 is also a character ticket, matching
			// the character branch of GetRewardSpriteName.
			if((int)rewardType >= 10000 && (int)rewardType % 10 == 1) {
				return true;
			}
			break;
		}
		return false;
	}
	
	static public void GetCharacterTicketGrade(REWARD_TYPE rewardType, out int fromGrade, out int toGrade) {
		if(101 <= (int)rewardType && (int)rewardType <= 601) {
			// Ids 101 to 601 hold a single grade in the hundreds digit; e.g. 301 gives 3 to 3.
			fromGrade = toGrade = (int)rewardType / 100;
		}
		else {
			// Larger ids hold a grade range: the ten-thousands digit is the lower grade and the
			// thousands digit the upper one; e.g. 35001 gives 3 to 5.
			fromGrade = (int)rewardType / 10000 % 10;
			toGrade = (int)rewardType / 1000 % 10;
		}
	}

	static public List<T> Randomize<T>(List<T> list) {
		List<T> randomList = new List<T>();
		
		// Draws a random remaining element each pass, so every order is equally likely. This
		// empties the list passed in, and each RemoveAt shifts the later elements.
		while(list.Count > 0) {
			int index = UnityEngine.Random.Range(0, list.Count);
			randomList.Add(list[index]);
			list.RemoveAt(index);
		}
		
		return randomList;
	}
	
	//. 백키 처리. 다른 백키 처리 로직에 닿기 전에 먼저 불리도록 한다
	static public bool IsBackKeyPressed(GameObject obj) {
		if (CommonUtil.isBackKeyProcessed == true) {
			return false;
		}
		
		// While the ad plugin's escape flag is set, key presses are not treated as a back press.
		if (true == Plugins.chartboost.ChartboostEscapeFlag) {
			return false;
		}
		
		if (false == Input.GetKeyDown(KeyCode.Escape) &&
		    false == Input.GetKeyDown(KeyCode.Backspace)) {
			return false;
		}
		
		bool result = true;
		
		// With an object given, the press only counts when the nearest UICamera above it, or else
		// one below it, has collisions enabled; a null object accepts any press.
		if (null != obj) {
			UICamera rootCamera = NGUITools.FindInParents<UICamera>(obj);
			
			if (null == rootCamera)
				rootCamera = obj.GetComponentInChildren<UICamera>();

			if (null == rootCamera) {
				result = false;
			}
			else {
				result = rootCamera.IsCollisionEnabled();
			}
		}
		
		// Only an accepted press sets the shared flag, so a rejected caller does not block later
		// callers in the same frame.
		if (result == true) {
			CommonUtil.isBackKeyProcessed = result;
		}
		return result;
	}
	
	static public void CheckQuit() {
		
		// Clears the flag on every call before checking keys, so each press can be accepted again
		// by IsBackKeyPressed.
		CommonUtil.isBackKeyProcessed = false;
		
		if(true == Plugins.chartboost.ChartboostEscapeFlag) return;
			
		if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Backspace)) {
			
			// Only the UI camera rendering layer 10 decides whether the back key acts here; a
			// missing or inactive camera, or one with collisions off, skips handling.
			Camera rootCamera = NGUITools.FindCameraForLayer(10);
			
			if(null == rootCamera) {
				return;
			}
			
			if(false == rootCamera.gameObject.activeSelf) {
				return;
			}
			
			UICamera rootUICamera = rootCamera.GetComponent<UICamera>();
			
			if(null == rootUICamera) {
				return;
			}
			
			if(false == rootUICamera.IsCollisionEnabled()) {
				return;
			}
			
			AudioManager.PlaySFX("click_01", 0f);
			
			if (LobbySceneBase.IsCurrentScene(LobbyScene.Main)) {
				// On the main lobby screen LobbyMain handles the key first, and the exit prompt
				// appears only when it returns false; other screens go back one scene.
				if (false == LobbyMain.instance.ProcessBackKey()) {
					Plugins.common.ShowExit();
				}
			}
			else {
				LobbySceneBase.instance.SwitchToPrevScene();
			}
		}
	}
	
	static public bool IsInLobby() {
		// Presence of the scene singletons decides the mode: a lobby instance means lobby, and
		// either level instance means in-game.
		return (LobbySceneBase.instance != null);
	}
	
	static public bool IsInGame() {
		return (LevelBase.instance != null || LevelBase_pvp.instance != null);
	}

	//. 문자열을 MD5로 암호화 시킨다. md5 라이브러리가 없어서 직접 구현
	public static string MD5Sum(string strToEncrypt) {
	
		System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);
	
		// encrypt bytes
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);
	
		// Convert the encrypted bytes back to a string (base 16)
		string hashString = "";
	
		for (int i = 0; i < hashBytes.Length; i++)
		{                
			// Each byte becomes two lowercase hex digits; PadLeft keeps the leading zero for
			// values below 0x10.
			hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}
	
		// An MD5 hash is 16 bytes, so the string is already 32 characters and this padding changes
		// nothing.
		return hashString.PadLeft(32, '0');
	}

	//. 이상 체크. 시나리오 모드에 적용. 자기 자신이 다른 편성에 중복되어 있는지 확인한다.
	//. 레벨이나 강화 단계가 너무 높은지 확인한다
	public static bool CheckCheatingInGame() {
		//. 중복 확인
		if (SharedData.myCsn == SharedData.slot[0].Get())
			return true;
		
		if (SharedData.myCsn == SharedData.slot[1].Get())
			return true;
		
		if (SharedData.slot[0].Get() == SharedData.slot[1].Get())
			return true;
		
		//. 중복 캐릭터 확인
		CharacterData myCharacterData = FriendManager.instance.GetMyCharacterData(SharedData.myCsn);
		CharacterData companion1CharacterData = FriendManager.instance.GetMyCharacterData(SharedData.slot[0].Get());
		CharacterData companion2CharacterData = FriendManager.instance.GetMyCharacterData(SharedData.slot[1].Get());
		
		if (myCharacterData.character == companion1CharacterData.character)
			return true;
		
		if (myCharacterData.character == companion2CharacterData.character)
			return true;
		
		if (companion1CharacterData.character == companion2CharacterData.character)
			return true;
		
		//. 강화 단계 체크
		if (myCharacterData.enchant_lv > 5)
			return true;
		
		if (companion1CharacterData.enchant_lv > 5)
			return true;
		
		if (companion2CharacterData.enchant_lv > 5)
			return true;
		
		//. 레벨 체크
		if (myCharacterData.level > 30)
			return true;
		
		if (companion1CharacterData.level > 30)
			return true;
		
		if (companion2CharacterData.level > 30)
			return true;
		
		return false;
	}


	//. 등급에 의한 파티 버프 체크
	public static PARTY_BUFF CheckPartyBuff1(CharacterData c1, CharacterData c2, CharacterData c3, out int grade, out int count) {

		// A missing character counts as grade 0, so two empty slots match each other and give
		// NONE.
		int grade0 = (null != c1) ? c1.grade : 0;
		int grade1 = (null != c2) ? c2.grade : 0;
		int grade2 = (null != c3) ? c3.grade : 0;

		//. 3개 모두 등급이 같으면
		if(grade0 == grade1 && grade1 == grade2) {
			grade = grade0;
			count = 3;
			
			switch(grade0) {
		      	case 6: 	return PARTY_BUFF.GRADE6_3;
		      	case 5: 	return PARTY_BUFF.GRADE5_3;
		      	case 4:		return PARTY_BUFF.GRADE4_3;
		      	case 3: 	return PARTY_BUFF.GRADE3_3;
		      	case 2: 	return PARTY_BUFF.GRADE2_3;
		      	case 1: 	return PARTY_BUFF.GRADE1_3;
			}
			
			return PARTY_BUFF.NONE;
		}
		
		//. 2개 등급이 같으면
		int findGrade = 0;
		
		// Only the first matching pair is used; e.g. grades 4, 2, 4 match on grade0 and grade2 and
		// give GRADE4_2. With no pair, findGrade stays 0 and the result is NONE, but count is
		// still set to 2.
		if(grade0 == grade1)		findGrade = grade0;
		else if(grade0 == grade2) 	findGrade = grade2;
		else if(grade1 == grade2) 	findGrade = grade1;
		
		grade = findGrade;
		count = 2;
		switch(findGrade) {
	      	case 6: 	return PARTY_BUFF.GRADE6_2;
	      	case 5: 	return PARTY_BUFF.GRADE5_2;
	      	case 4:		return PARTY_BUFF.GRADE4_2;
	      	case 3: 	return PARTY_BUFF.GRADE3_2;
	      	case 2: 	return PARTY_BUFF.GRADE2_2;
	      	case 1: 	return PARTY_BUFF.GRADE1_2;
		}
	
		return PARTY_BUFF.NONE;
	}
	
	//. 속성에 의한 파티 버프 체크
	public static PARTY_BUFF CheckPartyBuff2(CharacterData c1, CharacterData c2, CharacterData c3, out AttackType type, out int count) {
	
		// Missing characters count as AttackType.None, which matches no buff case.
		AttackType type0 = (null != c1) ? CharacterDataManager.GetAttackType(c1.character) : AttackType.None;
		AttackType type1 = (null != c2) ? CharacterDataManager.GetAttackType(c2.character) : AttackType.None;
		AttackType type2 = (null != c3) ? CharacterDataManager.GetAttackType(c3.character) : AttackType.None;
		
		if(type0 == type1 && type1 == type2) {
			type = type0;
			count = 3;
			
			switch(type0) {
		      	case AttackType.Attack		: return PARTY_BUFF.ATK_3;
		      	case AttackType.Defense		: return PARTY_BUFF.DEF_3;
		      	case AttackType.Complex		: return PARTY_BUFF.COMPLEX_3;
		      	case AttackType.Support		: return PARTY_BUFF.SUPPORT_3;
			}
			
			return PARTY_BUFF.NONE;
		}
		
		AttackType findType = AttackType.None;
		
		// Same pairing order as CheckPartyBuff1; no pair leaves None, returns NONE and still
		// reports count 2.
		if(type0 == type1)			findType = type0;
		else if(type0 == type2) 	findType = type2;
		else if(type1 == type2) 	findType = type1;
		
		type = findType;
		count = 2;
		switch(findType) {
	      	case AttackType.Attack		: return PARTY_BUFF.ATK_2;
	      	case AttackType.Defense		: return PARTY_BUFF.DEF_2;
	      	case AttackType.Complex		: return PARTY_BUFF.COMPLEX_2;
	      	case AttackType.Support		: return PARTY_BUFF.SUPPORT_2;
		}
	
		return PARTY_BUFF.NONE;
	}
	

	///////////////////////////////////////////////////////////////////////////
	// 캐릭터 관련 util
	///////////////////////////////////////////////////////////////////////////

	//. 캐릭터 이미지를 설정한다
	public static void SetCharacterTexture(UITexture texture, int character) {
	
		// The portrait comes from a file named by the character id, and one shared alpha.png
		// supplies the alpha mask for every portrait.
		Texture tempTexture = AssetBundleLoader.Load("ui/character/" + character + ".png", typeof(Texture)) as Texture;
		Texture alphaTexture = AssetBundleLoader.Load("ui/character/alpha.png", typeof(Texture)) as Texture;
		
		texture.mainTexture = tempTexture;
		// The Extend/UI shader reads the separate alpha texture; the shader is swapped only when
		// it is not set already.
		if (texture.shader.name != "Extend/UI") {
			texture.material.shader = texture.shader = Shader.Find("Extend/UI");
		}
		texture.alphaTexture = alphaTexture;
	}
	
	//. 데노 이미지를 설정한다
	public static void SetExtendTexture(UITexture texture, Texture tex, Texture alpha) {
	
		texture.mainTexture = tex;
		// With an alpha texture the Extend/UI shader is used to read it; without one the plain
		// transparent shader is used, and alphaTexture is cleared.
		if (alpha != null) {
			texture.shader = Shader.Find("Extend/UI");
			texture.material.shader = Shader.Find("Extend/UI");
		}
		else {
			texture.shader = Shader.Find("Unlit/Transparent Colored");
			texture.material.shader = Shader.Find("Unlit/Transparent Colored");
		}
		texture.alphaTexture = alpha;
	}
	
	//. 알파 값의 텍스쳐 경로를 얻어온다.
	public static string GetAlphaTexturePath(string path) {
		// Example: "ui/a/b.png" gives "ui/a/b_alpha.png"; with no directory part the result starts
		// with "/".
		return System.IO.Path.GetDirectoryName(path) + '/' + System.IO.Path.GetFileNameWithoutExtension(path) + "_alpha" + System.IO.Path.GetExtension(path);
	}
	
	//. 타겟 안에서 이름이 일치하는 오브젝트를 찾는다
	public static GameObject GetChildObjectByName(GameObject target, string name) {
	
		// Depth-first pre-order search that checks the target itself first and returns the first
		// match, inactive children included; null when nothing matches.
		if (target.name == name)
			return target;
		
		foreach (Transform child in target.transform) {
			GameObject ret = CommonUtil.GetChildObjectByName(child.gameObject, name);
			
			if (ret != null)
				return ret;
		}
		
		return null;
	}
	
	//. 타겟 안에서 컴포넌트에 해당하는 오브젝트를 찾는다
	public static T GetComponentInAllChildren<T>(GameObject target) where T : Component {
	
		// Same depth-first order as GetChildObjectByName, but it looks for a component type, so
		// the target's own component wins over any child's.
		T ret = target.GetComponent<T>();
		
		if (null != ret)
			return ret;
		
		foreach (Transform child in target.transform) {
			ret = GetComponentInAllChildren<T>(child.gameObject);
			
			if (null != ret)
				return ret;
		}
		
		return null;
	}
	
	static public bool IsBossId(int characterId) {
		// Character ids 8000 to 8003, both ends included, count as bosses.
		return 8000 <= characterId && characterId <= 8003;
	}
	
	static public int RoundToInt(float v) {
        float fmod = v - (int)v;
    	// Mathf.RoundToInt rounds exact halves to the even number, so positive halves are forced
    	// up; e.g. 2.5 gives 3, not 2. For -2.5, fmod is -0.5 and misses this test, so
    	// Mathf.RoundToInt returns -2.
    	if(Mathf.Abs(fmod - 0.5f) < 0.0001f) {
			return Mathf.CeilToInt(v);
		}
    	return Mathf.RoundToInt(v);
    }
    
    static public void EnableUICameraCollision(bool enable, UICamera rootCamera, List<UICamera> cameraList) {
		// Disabling clears the caller's list and records only the cameras it turned off, skipping
		// rootCamera; enabling turns exactly those back on and does not clear the list, so both
		// calls need the same list.
		if(false == enable) {
			cameraList.Clear();
			
			UICamera[] camers = UnityEngine.Object.FindObjectsOfType(typeof(UICamera)) as UICamera[];
			
			foreach(UICamera camera in camers) {
				if(camera == rootCamera) {
					continue;
				}
				if(camera.IsCollisionEnabled()) {
					camera.EnableCollision(false);
					cameraList.Add(camera);
				}
			}
		}
		else {
			foreach(UICamera camera in cameraList) {
				camera.EnableCollision(true);
			}
		}
	}

	public static long GetCurrentTimestamp() {
		// Integer division truncates the milliseconds to whole seconds since the Unix epoch.
		return GetCurrentTimestampMilliseconds() / 1000;
	}
	public static long GetCurrentTimestampMilliseconds() {
		// Milliseconds elapsed since 1970-01-01 measured on the UTC clock.
		return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds;
	}

	// 데이터의 키가 데노 수식어인지 체크합니다.
	public static bool IsDanoEmblemProprty(string property) {
		// Only "emb" itself or "emb" plus one character matches; e.g. "emb1" is true and "emb12"
		// (length 5) is false.
		return property.StartsWith("emb") && property.Length < 5;
	}

	public static long GetRandomInt() {
		// Returns the local clock's current tick count in 100-nanosecond units.
		return DateTime.Now.Ticks;
	}

	public static void SetEquipmentSlot(EquipmentSlot slot_1, EquipmentSlot slot_2, int item_id_1, int item_id_2) {
		if(null != slot_1) {
			slot_1.SetItem(item_id_1);
		}
		if(null != slot_2) {
			slot_2.SetItem(item_id_2);
		}

		// Set ids are read even for null slots, so the set bonus depends only on the two item ids.
		int set_id_1 = EquipDataManager.GetSetId(item_id_1);
		int set_id_2 = EquipDataManager.GetSetId(item_id_2);

		// The set bonus is on only when both items belong to the same non-zero set; 0 means no
		// set.
		bool is_set_on = (0 != set_id_1 && 0 != set_id_2 && set_id_1 == set_id_2);

		if(null != slot_1) {
			slot_1.SetSetAbil(set_id_1, is_set_on);
		}
		if(null != slot_2) {
			slot_2.SetSetAbil(set_id_2, is_set_on);
		}
	}

	public static bool IsExoCharacter(int character) {
		return (2064 <= character && character <= 2075);
	}

	public static void DebugErrorPopup(string msg) {
		Debug.LogError(msg);
	}

	public static void ResizingBackground(UISprite bg, float x, float y) {
		if(null == bg) {
			return;
		}

		Vector3 scale = bg.cachedTransform.localScale;
		// Height is set to the first UI root's active height and width keeps the x:y ratio; e.g.
		// 1280x720 at height 640 gives a width of about 1137.8.
		scale.x = x * UIRoot.list[0].activeHeight / y;
		scale.y = UIRoot.list[0].activeHeight;
		bg.cachedTransform.localScale = scale;
	}

	public static void ResizingBackgroundForTexture(UITexture bg, float x, float y) {
		if(null == bg) {
			return;
		}

		// A centred pivot makes the texture grow evenly from the middle when scaled.
		bg.pivot = UIWidget.Pivot.Center;
		Vector3 scale = bg.cachedTransform.localScale;
		scale.x = x * UIRoot.list[0].activeHeight / y;
		scale.y = UIRoot.list[0].activeHeight;
		bg.cachedTransform.localScale = scale;
	}

	public static string GetAtkTypeText(AttackType type) {
		string color = string.Empty;

		switch(type) {
		// An NGUI colour tag is put before the localized name; types without a case get no tag.
		case AttackType.Attack:		color = "[FA2F00]";		break;
		case AttackType.Defense:	color = "[329BFD]";		break;
		case AttackType.Support:	color = "[44900D]";		break;
		case AttackType.Complex:	color = "[8626B8]";		break;
		}

		return color + Localization.Localize("ATKTYPE" + (int)type);
	}

	public static void SetLevelText(UILabel label, int character, int level) {
		// A sibling label named "Label_maxlv" is reused when present; otherwise it is created the
		// first time the level is at maximum.
		Transform maxLevelTransform = label.transform.parent.Find("Label_maxlv");
		UILabel maxLevelLabel = null;
		if(maxLevelTransform != null) {
			maxLevelLabel = maxLevelTransform.GetComponent<UILabel>();
		}

		label.text = Localization.Localize("PRIVETOR_COMMON_LEVEL") + level;

		// Only an exact maximum level shows the MAX text; any other level blanks an existing max
		// label instead of destroying it.
		if(CharacterDataManager.GetMaxLevel(character) == level) {
			if(maxLevelLabel == null) {
				maxLevelLabel = NGUITools.AddWidget<UILabel>(label.transform.parent.gameObject);
				maxLevelLabel.name = "Label_maxlv";
				maxLevelLabel.effectStyle = UILabel.Effect.Outline;
				maxLevelLabel.font = label.font;
				maxLevelLabel.pivot = label.pivot;
				maxLevelLabel.transform.localScale = new Vector3(20f, 20f, 1f);
			}

			maxLevelLabel.text = "[F7F404]" + Localization.Localize("PRIVETOR_COMMON_EXP_MAX");

			Vector3 pos = label.transform.localPosition;
			// The max label sits 4 units past the level text's printed width, to the right for
			// left-side pivots and to the left otherwise.
			float offset = CalculatePrintedSize(label).x + 4f;
			if(maxLevelLabel.pivot == UIWidget.Pivot.BottomLeft
				|| maxLevelLabel.pivot == UIWidget.Pivot.Left
				|| maxLevelLabel.pivot == UIWidget.Pivot.TopLeft) {
				pos.x += offset;
			}
			else {
				pos.x -= offset;
			}
			maxLevelLabel.transform.localPosition = pos;
		}
		else if(maxLevelLabel != null) {
			maxLevelLabel.text = string.Empty;
		}
	}

	public static string GetNumFromLanguage(long num) {
		string result = num.ToString();
		string comma = LocalizationModule.GetLanguageComma();

		// Inserts the locale's separator every three digits from the right; e.g. 1234567 with ","
		// gives "1,234,567", while numbers of three digits or fewer stay unchanged.
		for(int i = result.Length - 3; i > 0; i -= 3) {
			result = result.Insert(i, comma);
		}

		return result;
	}
}
