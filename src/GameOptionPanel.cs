/*
 * Each OnSelect handler receives a 1-based option index and stores it 0-based in ConfigUI, and
 * most also log a breadcrumb. Start checks the box that matches each stored value.
 */
using UnityEngine;

public class GameOptionPanel : MonoBehaviour
{
	public UICheckbox[] bgmBoxes;
	public UICheckbox[] sfxBoxes;
	public UICheckbox[] vibrationBoxes;
	public UICheckbox[] autoScreenOffBoxes;
	public UICheckbox[] autoCounterAttackBoxes;
	
	private bool isStarted_;

	private bool update_;

	/// <summary>
	/// The stored value is the array index, so choosing option 2 stores 1 and checks bgmBoxes[1]
	/// next time. Frame, quality, message and picture settings get no checkbox set here.
	/// </summary>
	private void Start()
	{
		vibrationBoxes[ConfigUI.vibration].isChecked = true;
		autoScreenOffBoxes[ConfigUI.autoScreenOff].isChecked = true;
		autoCounterAttackBoxes[ConfigUI.autoCounterAttack].isChecked = true;

		bgmBoxes[ConfigUI.bgm].isChecked = true;
		sfxBoxes[ConfigUI.sfx].isChecked = true;
	}
	
	private void OnEnable()
	{
		update_ = true;
	}
	
	private void Update()
	{
	}
	
	private void OnSelectFrame( int idx )
	{
		ConfigUI.frame = idx - 1;
	}
	
	private void OnSelectQuality( int idx )
	{
		ConfigUI.quality = idx - 1;
	}
	
	private void OnSelectVibration( int idx )
	{
		ConfigUI.vibration = idx - 1;
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb ("Settings/Game/Vibration");
	}
	
	private void OnSelectMessageBlock( int idx )
	{
		// The first call after creation only sets the flag and is otherwise ignored; later calls
		// act.
		if(!isStarted_) {
			isStarted_ = true;
			return;
		}
		// While messages are blocked in the player's data the setting stays unchanged, and
		// choosing option 1 shows an error popup instead.
		if(FriendManager.instance.myData.message_blocked) {
			if(idx == 1) 
				PopupUI.instance.ShowOk(Localization.Localize("ERROR28"), null, string.Empty);
		}
		else
			ConfigUI.kakaoMsg = idx - 1;
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb ("Settings/Game/FB Msg");
	}
	
	private void OnSelectAutoScreenOff( int idx )
	{
		ConfigUI.autoScreenOff = idx - 1;
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb ("Settings/Game/Sleep Mode");
	}
	
	private void OnSelectShowPicture( int idx )
	{
		ConfigUI.showPicture = idx - 1;
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb ("Settings/Game/My Photo");
	}
	
	private void OnSelectAutoCounterAttack( int idx )
	{
		ConfigUI.autoCounterAttack = idx - 1;
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb ("Settings/Game/Counter");
	}
	
	private void OnSelectBGM( int idx )
	{
		ConfigUI.bgm = idx - 1;
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb ("Settings/Game/BGM");
	}
	
	private void OnSelectSFX( int idx )
	{
		ConfigUI.sfx = idx - 1;
		PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb ("Settings/Game/Sound Effect");
	}
}
