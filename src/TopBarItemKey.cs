/*
 * While enabled, refreshes the key count and the recharge countdown once a second. When no time
 * remains and keys are at the maximum, it shows the localized max text. When no time remains below
 * the maximum, the time label keeps its last text.
 */
using UnityEngine;
using System.Collections;

public class TopBarItemKey : MonoBehaviour 
{
	public UILabel timeLabel;
	public UILabel keyLabel;
	
	private void OnEnable()
	{
		StartCoroutine("UpdateTime");
	}
	
	private void OnDisable()
	{
		StopCoroutine("UpdateTime");
	}
	
	private IEnumerator UpdateTime()
	{
		while(true)
		{
			int remain = TimerManager.instance.UpdateLifeChargeTimer();
			if(remain != 0)
			{
				timeLabel.text = TimerManager.GetTimeString(remain);
			}
			else if(FriendManager.instance.myData.life >= TimerManager.instance.max_life)
			{
				timeLabel.text = Localization.Localize("PRIVETOR_COMMON_KEY_MAX");
			}
			
			keyLabel.text = "x " + FriendManager.instance.myData.life + "/" + TimerManager.instance.max_life;
			
			yield return new WaitForSeconds(1f);
		}
	}
}
