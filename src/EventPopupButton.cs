/*
 * Cycles an event title label through the event popup entries while enabled, and on click opens a
 * notice for the entry currently shown. The coroutine owns the title index. The click handler
 * reads that same index against a freshly fetched data array to choose between showing text and
 * showing an image.
 */
using UnityEngine;
using System.Collections;

public class EventPopupButton : MonoBehaviour
{
	// Inspector References
	public UILabel  _labelEventTitle;
	
	// Member Data
	int _currentTitleIndex = 0;
	public int CurrentTitleIndex {get{ return _currentTitleIndex; }}
	EventPopupData[] _eventPopupData;
	
	// Esay Setting
	public float _changeDuration = 1f;
	
	void OnEnable()
	{
		// The index is not reset here, so re-enabling resumes from the last title shown.
		StartCoroutine(ChangeEventTileRoutine());
	}
	
	IEnumerator ChangeEventTileRoutine()
	{
		_eventPopupData = FriendManager.instance.GetEventPopupData();
		if (_eventPopupData == null)
		{
			yield break;
		}
		
		while (true)
		{
			_labelEventTitle.text = _eventPopupData[_currentTitleIndex].title;
			
			yield return new WaitForSeconds(_changeDuration);
			
			++_currentTitleIndex;
			if (_currentTitleIndex >= _eventPopupData.Length)
			{
				_currentTitleIndex = 0;
			}
			
			yield return null;
		}
	}
	
	void ClickEventInfo()
	{
        EventPopupData[] eventPopupData = FriendManager.instance.GetEventPopupData();
        int currentTitleIndex = CurrentTitleIndex;
        if (string.IsNullOrEmpty(eventPopupData[currentTitleIndex].webUrl) == true)
        {
            LobbyNoticePopupUI.Show(Localization.Localize("LOBBY_CN4"), eventPopupData[currentTitleIndex].text, null, string.Empty);
        }
        else
        {
			var url = eventPopupData[currentTitleIndex].webUrl;
            // A URL with no slash is taken as a file name under the version path, so event01.png
            // becomes the version path plus ui/event01.png.
            if( -1 == url.LastIndexOf( "/" ) )
            {
                url = PatchSystem.GetVersionPath() + "ui/"+url;
            }
            LobbyNoticePopupUI.ShowImage(Localization.Localize("LOBBY_CN4"), url, null, string.Empty);
        }
	}
}
