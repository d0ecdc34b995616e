/*
 * Shows the player's cash, coin, friendship and honor totals from FriendManager. It refreshes on
 * enable and on each UI_UPDATE event, such as those ShopItemSlot dispatches after purchases.
 */
using UnityEngine;

public class ShopMain : MonoBehaviour
{
    public UILabel cashLabel;
    public UILabel coinLabel;
    public UILabel friendPointLabel;
    public UILabel honorPointLabel;

    void Awake()
    {
        if (null != LobbySceneBase.instance)
            LobbySceneBase.instance.shopMain = gameObject;
    }

    void Start()
    {
        EventManager.Instance.addEventListener(CustomEventObj.UI_UPDATE, gameObject, "UpdateUI");
    }

    void OnEnable()
    {
        UpdateUI();
    }

    void OnDisable()
    {
    }

    void UpdateUI()
    {
        MyData myData = FriendManager.instance.myData;

        if (myData.cash >= 0)
        {
            cashLabel.text = CommonUtil.GetNumFromLanguage(myData.cash);
        }
        else
        {
            // Negative cash is shown as a dash; CheckPrice lets cash items pass in that state.
            cashLabel.text = "-";
        }

        coinLabel.text = CommonUtil.GetNumFromLanguage(myData.coin);
        friendPointLabel.text =  string.Format("{0}/{1}", myData.friendship, 1000);
        honorPointLabel.text = CommonUtil.GetNumFromLanguage(myData.honor);
    }
}
