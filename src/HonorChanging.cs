/*
 * Trades honor points for goods. Each of four buttons picks a goods index, and CheckData checks
 * that the player has enough honor. Update then fills the confirmation popup once per choice, and
 * PopupOk sends the exchange request with that index.
 */
using UnityEngine;

public class HonorChanging : MonoBehaviour
{
	public UILabel starLabel;
	public UILabel honorLabel;
	public UILabel changingHonorLabel;
	public UIPanel popupPanel;
	public UISprite honorIcon;
	public GameObject main;

	bool popup_update_;

	/// <summary>
	/// Honor cost of goods index 1 to 4, looked up at index id - 1.
	/// </summary>
	int[] honorNum = {150, 300, 800, 1800};
	int sendId = 0;
	int star;

	void OnEnable()
	{
		honorLabel.text = CommonUtil.GetNumFromLanguage (FriendManager.instance.myData.honor);
		sendId = 0;
		popup_update_ = true;
	}

	void Update()
	{
		if (sendId == 0)
			return;

		// The popup text is refreshed once per choice; CheckData sets the flag again.
		if (!popup_update_)
			return;

		// The star count is sendId + 2, so choice 2 shows 4 stars and costs 300 honor.
		star = 3 + (sendId-1);

		starLabel.text = string.Format (Localization.LocalizeStatic ("PREFAB73"), star);
		changingHonorLabel.text = honorNum [sendId - 1].ToString ();
		
		// The honor icon sits 5 units to the right of the printed cost text.
		CommonUtil.SetLocalPositionX (honorIcon.gameObject, changingHonorLabel.transform.localPosition.x + changingHonorLabel.printSize.x + 5f);
		popup_update_ = false;
	}

	void PopupOk()
	{
		string url = "exchangehonorpnt?goods_index=" + sendId.ToString ();
		
		WWWUtil.instance.Get (url, main, "onSuccessChangeHonor", "LoadTitle", true, true);
	}

	void SetSendId_1()
	{
		CheckData (1);
	}

	void SetSendId_2()
	{
		CheckData (2);
	}

	void SetSendId_3()
	{
		CheckData (3);
	}

	void SetSendId_4()
	{
		CheckData (4);
	}

	void CheckData(int id)
	{
		if (honorNum [id - 1] <= FriendManager.instance.myData.honor) {
			popupPanel.gameObject.SetActive(true);
			sendId = id;
			popup_update_ = true;
		}
		else {
			// With too little honor, this panel closes and an error message is shown instead.
			this.gameObject.SetActive (false);
			PopupUI.instance.ShowOk( Localization.Localize("ERROR34"), null, string.Empty);
			sendId =0;
		}
	}
}
