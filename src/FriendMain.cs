/*
 * Friend screen controller. It registers its object with the lobby, refreshes the friendship label
 * whenever it is enabled and on UI_UPDATE events, and forwards back presses to the friend list.
 * While the friend tutorial is not cleared, it starts the tutorial at step START and reacts to the
 * step callbacks sent to it.
 */
using UnityEngine;

public class FriendMain : MonoBehaviour
{
    public UILabel friendPointLabel;

    public MyFriendList friendList;

    //Custom CheckBox
    public UICustomCheckbox tab_Facebook_Friend;
    public UICustomCheckbox tab_Game_Friend;
    public UICustomCheckbox tab_Requested;

    public static readonly string TUTORIAL_DUMMY_USERID = "GM_GGOOL";

    void Awake()
    {
        if (null != LobbySceneBase.instance)
        {
            LobbySceneBase.instance.friendMain = gameObject;
        }
    }

    void Start()
    {
        // The listener is added in Start, after the first OnEnable, so the label is first filled
        // by OnEnable and later refreshed by the event.
        SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_UPDATE, gameObject, "UpdateUI");
        if (!FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.FRIEND))
        {
            TutorialUI.Show((int)STEP.START, gameObject);
        }
    }

    void OnEnable()
    {
        UpdateUI();
    }

    void OnBack()
    {
        friendList.SendMessage("OnBack", SendMessageOptions.DontRequireReceiver);
    }

    void UpdateUI()
    {
        MyData myData = FriendManager.instance.myData;

        friendPointLabel.text = myData.friendship + "/1000";
    }

    private enum STEP
    {
        START = 900,
        TAB_GAME_FRIENDS = 904,
        TAB_MAKE_FRIENDS = 905,
    }

    void OnStepStart(TutorialData data)
    {
        // Each tab step sets one tab on and the other two off. Steps not listed leave the tabs
        // unchanged.
        switch ((STEP)data.step)
        {
            case STEP.TAB_GAME_FRIENDS:
                tab_Facebook_Friend.isChecked = false;
                tab_Game_Friend.isChecked = true;
                tab_Requested.isChecked = false;
                break;
            case STEP.TAB_MAKE_FRIENDS:
                tab_Facebook_Friend.isChecked = false;
                tab_Game_Friend.isChecked = false;
                tab_Requested.isChecked = true;
                break;

        }
    }

    void OnStepEnd(TutorialData data)
    {
        STEP step = (STEP)data.step;

        switch (step)
        {
            // Only the end of TAB_MAKE_FRIENDS reports the friend tutorial as finished. The ends
            // of the other steps do nothing here.
            case STEP.TAB_MAKE_FRIENDS:
                FriendManager.instance.SendTutorialEnd(TUTORIAL_STEP.FRIEND, null, null);
                break;
        }
    }
}
