/*
 * Queues mission ids and shows each as a tweened banner, one at a time. Show appends ids and calls
 * ShowNext, which does nothing while the banner is active. OnEndTween hides the banner and pulls
 * the next id. The instance getter loads and instantiates the prefab on first use and keeps it
 * inactive until something is shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionAlarmUI : MonoBehaviour 
{
	/// <summary>
	/// Set by Awake and cleared by OnDestroy, so the getter recreates the banner once it is
	/// destroyed.
	/// </summary>
	static MissionAlarmUI instance_ = null;	
	List<int> mission_list_ = new List<int>();	
	public UILabel descLabel;
	public UILabel titleLabel;
	public UITweener tweener;
	
	void Awake()
	{
		instance_ = this;
	}
	
	void OnDestroy()
	{
		instance_ = null;	
	}
	
	public static void Show(List<int> mission_list)
	{
		instance.mission_list_.AddRange(mission_list);
		ShowNext();
	}
	
	/// <summary>
	/// The active check keeps a showing banner from being replaced. An empty queue hides the
	/// object, and ids with no mission data are skipped by recursing to the next one.
	/// </summary>
	static void ShowNext()
	{
		if(instance.gameObject.activeSelf)
			return;
		
		if(instance_.mission_list_.Count == 0)
		{
			instance_.gameObject.SetActive(false);
			return;
		}
		
		int mission_id = instance_.mission_list_[0];
		instance_.mission_list_.RemoveAt(0);
		
		MissionData data = MissionManager.GetMissionData(mission_id);
		if( data == null )
		{
			ShowNext();
			return;
		} 
		
		string category = Localization.Localize("MISSION" + data.category);		
		instance.descLabel.text = WrapText(category + " " + Localization.Localize("MISSION5"), data);
		instance.titleLabel.text = data.title;
		instance.gameObject.SetActive(true);
		
		instance.tweener.Reset();
		instance.tweener.Play(true);
	}
	
	static string WrapText(string text, MissionData data)
	{
		return GetTextColor(data) + text;
	}
	
	/// <summary>
	/// A mission's own text_color takes priority. Otherwise the color comes from the category, and
	/// any category other than 1 to 3 gets no color prefix.
	/// </summary>
	static string GetTextColor(MissionData data)
	{
		if(!string.IsNullOrEmpty(data.text_color))
			return data.text_color;
		
		switch(data.category)
		{
		case 1:
			return "[FF5951]";	//"red - 이벤트",		//빨강
		case 2:
			return "[FFA45A]";	//"orange - 일반",		//주황
		case 3:
			return "[BAD874]";	//"green - 도전"			//초록
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Hiding first lets ShowNext's active check pass, so the next queued mission can be shown.
	/// </summary>
	void OnEndTween()
	{
		instance_.gameObject.SetActive(false);
		ShowNext();
	}
	
	public static MissionAlarmUI instance
	{
		get
		{
			if (null == instance_)
			{
				GameObject prefab = AssetBundleLoader.Load("ui/MissionAlarmUI.prefab", typeof(GameObject)) as GameObject;
				GameObject go = Instantiate(prefab, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
				instance_ = go.GetComponent<MissionAlarmUI>();
				instance_.gameObject.SetActive(false);
			}
			return instance_;		
		}
	}
}
