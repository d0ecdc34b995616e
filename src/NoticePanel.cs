/*
 * Parses a server notice list, sorts it so higher msg_type entries come first, and shows the
 * entries one at a time: type 1 as label text, type 2 as an image downloaded from msg_dtl. Each
 * close pops the next entry. Image notices are skipped for the rest of the day once OnCloseWebView
 * runs with the checkbox checked. When the queue runs out, the panel hides and TitleMain receives
 * a ReadyToLogin message, while clicking the panel opens the current entry's click URL if it has
 * one.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;

public class NoticePanel : MonoBehaviour
{
	public class NoticeData
	{
		public int msg_type;
		public string msg_dtl;
        public string redirect_url;
	}
	
	public GameObject imageNotice;
    public GameObject textNotice;

    public UILabel noticeLabel;

	public UICheckbox dontShowCheckbox;
    
	/// <summary>
	/// Pending notices in display order; OnCloseNotice consumes them from the front.
	/// </summary>
	private List<NoticeData> noticeList_ = new List<NoticeData>();

    /// <summary>
    /// Click URL of the notice currently shown, replaced each time the next entry is popped.
    /// </summary>
    private string redirect_url_;

	void Start()
    {
	}

    void OnDisable()
	{
    }

    /// <summary>
    /// Returns false only when the stored NoticeDate ticks fall on today's calendar date; with no
    /// key saved, image notices may open.
    /// </summary>
    private bool IsWebViewOpenable()
    {
        if (!PlayerPrefs.HasKey("NoticeDate"))
            return true;

        long pickDate = long.Parse(PlayerPrefs.GetString("NoticeDate"));
        DateTime pickDateTime = new DateTime(pickDate);
        if (DateTime.Today.Year == pickDateTime.Year && DateTime.Today.Month == pickDateTime.Month && DateTime.Today.Day == pickDateTime.Day)
        {
            return false;
        }

        return true;
    }

    private void OnCloseWebView()
    {
        if (dontShowCheckbox.isChecked)
        {
            // Storing today's midnight ticks makes IsWebViewOpenable suppress image notices until
            // the date changes.
            PlayerPrefs.SetString("NoticeDate", DateTime.Today.Ticks.ToString());
        }

        OnCloseNotice();
    }

	/// <summary>
	/// Shows the next queued notice, or hands off to login when none remain; Show calls it once,
	/// and each close calls it again.
	/// </summary>
	private void OnCloseNotice()
	{
        if (noticeList_.Count == 0)
        {
            ReadyToLogin();
            return;
        }

		gameObject.SetActive (true);
		
		int type = noticeList_[0].msg_type;
		string dtl = noticeList_[0].msg_dtl;
        redirect_url_ = noticeList_[0].redirect_url;

        // The entry is removed before it is displayed, so the queue holds only notices not yet
        // shown.
        noticeList_.RemoveAt(0);

        // A suppressed image notice is skipped by recursing to the next entry; e.g. a queue of
        // types [2, 2, 1] on a suppressed day shows only the type 1 text.
        if (type == 2 && IsWebViewOpenable() == false)
        {
            OnCloseNotice();
        }
        else
        {
            if (type == 1)
            {
                noticeLabel.text = dtl;
            }
            else if (type == 2)
            {                    
                // For type 2 entries, msg_dtl holds the image URL.
                StartCoroutine("LoadImage", dtl);
            }

            // Any msg_type other than 1 or 2 leaves both views hidden while the panel itself stays
            // active.
            textNotice.SetActive(type == 1);
            imageNotice.SetActive(type == 2);
        }
	}

    /// <summary>
    /// Downloads the notice image and puts it on the first UITexture under imageNotice; a request
    /// that returns an error leaves the texture untouched.
    /// </summary>
    private IEnumerator LoadImage(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            UITexture t = imageNotice.GetComponentInChildren<UITexture>();

            if (t != null)
            {
                bool isGifImage = (www.bytes[0] == 0x47 && www.bytes[1] == 0x49 && www.bytes[2] == 0x46);

				Texture2D tex = null;
				if (isGifImage) {
					tex = GifDecoder.Decode(www.bytes);
				}
				else {
					tex = www.texture;
				}
                t.mainTexture = tex;

                if (tex != null)
                {
                    // Keeps the aspect ratio at a fixed width of 1520 using integer math: an
                    // 800x400 image gives 1520*400/800 = 760.
                    CommonUtil.SetLocalScaleY(t.gameObject, 1520 * tex.height / tex.width);
                }
            }
        }
        www.Dispose();
    }

    void OnClick()
    {
        // Nothing opens when the shown entry had no click_url.
        if (string.IsNullOrEmpty(redirect_url_) == false)
        {
            Plugins.common.OpenWeb(redirect_url_);    
        }
    }

	/// <summary>
	/// The panel is hidden first, then TitleMain is found by scene search and notified by message.
	/// </summary>
	private void ReadyToLogin()
	{
        gameObject.SetActive(false);
        TitleMain t = (TitleMain)FindObjectOfType(typeof(TitleMain));
		t.SendMessage("ReadyToLogin");
	}

    /// <summary>
    /// Reads each object inside the notice_list array into a NoticeData, storing click_url as
    /// redirect_url; new entries are appended to any already queued before sorting.
    /// </summary>
    public void Show(string text)
    {
        NoticeData data = null;

        JsonReader reader = new JsonReader(text);
        while (reader.Read())
        {
            if (JsonUtil.IsPropertyName(reader, "notice_list"))
            {
                while (reader.Read())
                {
                    if (JsonUtil.IsArrayEndToken(reader))
                        break;

                    if (JsonUtil.IsObjectStartToken(reader))
                    {
                        // Property values are written into the object created here, so each entry
                        // must begin with an object start token.
                        data = new NoticeData();
                    }
                    else if (JsonUtil.IsObjectEndToken(reader))
                    {
                        noticeList_.Add(data);
                    }
                    else if (JsonUtil.IsPropertyToken(reader))
                    {
                        if (JsonUtil.IsPropertyName(reader, "msg_type"))
                        {
                            data.msg_type = JsonUtil.GetValueInt(reader);
                        }
                        else if (JsonUtil.IsPropertyName(reader, "msg_dtl"))
                        {
                            data.msg_dtl = JsonUtil.GetValue(reader);
                        }
                        else if (JsonUtil.IsPropertyName(reader, "click_url"))
                        {
                            data.redirect_url = JsonUtil.GetValue(reader);
                        }
                    }
                }
            }
        }

        noticeList_.Sort(SortFunction);
		OnCloseNotice();
	}

    /// <summary>
    /// Orders by descending msg_type, so type 2 image notices come before type 1 text; List.Sort is
    /// not stable, so entries of equal type may change order.
    /// </summary>
    private static int SortFunction(NoticeData a, NoticeData b)
    {
        if (a.msg_type < b.msg_type)
        {
            return 1;
        }
        else if (a.msg_type > b.msg_type)
        {
            return -1;
        }

        return 0;
    }
}
