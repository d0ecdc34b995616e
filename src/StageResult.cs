/*
 * Runs the stage result screen. SavePrevExp copies each party slot's current experience into
 * fields that Show later passes to the character slots, so the values shown are those present when
 * SavePrevExp last ran. Show fills in the time, slots and rewards, then starts a success or
 * failure coroutine. That coroutine animates the panels, counts the coin label up and reveals the
 * bottom buttons. Their visibility and placement depend on tutorial state, event stage and Hell
 * mode. Both paths can end by offering a friend request, whose reply goes to onSuccessAdd or
 * onFailAdd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;


public class StageResult : MonoBehaviour
{
    public GameObject resultInfo;
    public GameObject bottomButtons;
    public UILabel timeLabel;
    public UILabel coinLabel;
    public UISprite newRecord;
    public UISprite expWarning;
    public StageResultCharacterSlot[] characterSlots;
    public StageResultCharacterInfo[] rewardItems;
    public UIButton nextStageButton;
    public UIButton retryButton;
    public UIButton okButton;

    //지난 경험치를 확인하기위해서
    private int prevExp1;
    private int prevExp2;
    private int prevExp3;

	/// <summary>
	/// Next stage is hidden for event stages, for stage 10101 when not cleared, and for a cleared
	/// final stage.
	/// </summary>
	private void Start()
	{
        if(!SharedData.IsEventStage()) {
            if(!LevelScoreData.instance.isCleared && SharedData.stageIndex == 10101) {
                nextStageButton.gameObject.SetActive(false);
            }

            if (LevelScoreData.instance.isCleared && CommonUtil.IsFinalStage(SharedData.stageIndex))
            {
                nextStageButton.gameObject.SetActive(false);
            }
        }else{
            nextStageButton.gameObject.SetActive(false);
        }
	}
	
    /// <summary>
    /// A slot with no character data keeps its previously stored value, which starts at 0.
    /// </summary>
    public void SavePrevExp()
    {
        CharacterData prev_data;
        prev_data = FriendManager.instance.GetMyCharacterDataBySlotIndex(1);
        if( prev_data != null )
        {
            prevExp1 = prev_data.exp;
        }
        prev_data = FriendManager.instance.GetMyCharacterDataBySlotIndex(2);
        if( prev_data != null )
        {
            prevExp2 = prev_data.exp;
        }
        prev_data = FriendManager.instance.GetMyCharacterDataBySlotIndex(3);
        if( prev_data != null )
        {
            prevExp3 = prev_data.exp;
        }
    }

    /// <summary>
    /// receiveList may be null. Each entry needs a matching rewardItems element.
    /// </summary>
    public void Show(List<StageResultRewardData> receiveList = null)
    {
        gameObject.SetActive(true);
        bottomButtons.SetActive(false);

        // Rounds to the nearest whole value, with halves going to even: 12.5 becomes 12 and 12.6
        // becomes 13.
        int time = Mathf.RoundToInt(LevelScoreData.instance.elapsedTime);
        timeLabel.text = TimerManager.GetTimeString(time);

        if( IsExpGatherableStage() )
        {
            expWarning.gameObject.SetActive(false);

            // Slot 0 always shows the player's own csn. When slot2csn is 0, the third slot's
            // character moves up into characterSlots[1] and characterSlots[2] is left unfilled.
            characterSlots[0].SetData(FriendManager.instance.myData.csn, prevExp1);
            if (FriendManager.instance.myData.slot2csn != 0)
            {
                characterSlots[1].SetData(FriendManager.instance.myData.slot2csn, prevExp2);
                characterSlots[2].SetData(FriendManager.instance.myData.slot3csn, prevExp3);
            }
            else
                characterSlots[1].SetData(FriendManager.instance.myData.slot3csn, prevExp3);
        }
        else
        {
            // Outside exp-gatherable stages (Hell mode or event stages), the slots are left
            // unfilled and the warning is shown.
            expWarning.gameObject.SetActive(true);
        }

        // Every reward item is hidden first, so only entries of this receiveList end up visible.
        for (int i = 0; i < rewardItems.Length; i++)
            rewardItems[i].Hide();

        if (receiveList != null)
        {
            for (int i = 0; i < receiveList.Count; i++)
                rewardItems[i].Show(receiveList[i]);

            // Exactly three rewards reports the DropItem event once to Game Center.
            if (receiveList.Count == 3)
                Plugins.GameCenter.ReportEvent((int)PluginsGameCenter.eEventID.DropItem, 1);
        }

        if (LevelScoreData.instance.isCleared)
        {
            if (LevelScoreData.instance.isNewRecord)
            {
                newRecord.gameObject.SetActive(true);
                AudioManager.PlaySFX("record_best", 2.5f);
            }

            StartCoroutine("OnStartSuccess");
        }
        else
        {
            StartCoroutine("OnStartFailed");
        }
    }

    /// <summary>
    /// The failure path has no slide-in. It starts the coin count, updates the slots with the same
    /// layout rule as Show and reveals the buttons at once.
    /// </summary>
    IEnumerator OnStartFailed()
    {
        StartCoroutine("UpdateRoutine");

        if( IsExpGatherableStage() )
        {
            characterSlots[0].OnUpdateRoutine();
            if (FriendManager.instance.myData.slot2csn != 0)
            {
                characterSlots[1].OnUpdateRoutine();
                characterSlots[2].OnUpdateRoutine();
            }
            else
                characterSlots[1].OnUpdateRoutine();
        }

        bottomButtons.SetActive(true);

        //이벤트 스테이지일 때 재도전할 기회가 있다면
        if( ( SharedData.IsEventStage() && SharedData.GetGameMode() == GameMode.Stage ) || SharedData.GetGameMode() == GameMode.Hell)
        {
            // In event Stage mode and Hell mode, retry is enabled only while event_play_cnt is
            // above 0, and retry and OK move to x -250 and 250.
            retryButton.isEnabled = ( FriendManager.instance.myData.event_play_cnt > 0 );
            CommonUtil.SetLocalPositionX(retryButton.gameObject, -250);
            CommonUtil.SetLocalPositionX(okButton.gameObject, 250);
        }

        // Waits one frame before the friend invite popup.
        yield return null;

        OpenRandomFriendInvite();
    }

    /// <summary>
    /// The success path slides each active reward item to x 265 in turn, then slides resultInfo in
    /// from x -1600. It then counts the coins, updates the slots and finally shows the buttons.
    /// </summary>
    IEnumerator OnStartSuccess()
    {
        resultInfo.transform.localPosition = new Vector3(-1600f, 0, 0);

        for (int i = 0; i < rewardItems.Length; i++)
        {
            // Only items activated by Show count, so hidden items take no time in the sequence.
            if (rewardItems[i].gameObject.activeInHierarchy)
            {
                Vector3 movePos = rewardItems[i].transform.localPosition;
                movePos.x = 265f;
                TweenPosition.Begin(rewardItems[i].gameObject, 0.3f, movePos);
                // Each 0.3 s tween is followed by a 0.1 s gap. Two rewards take 0.8 s before the
                // 0.5 s pause.
                yield return new WaitForSeconds(0.4f);
            }
        }
        yield return new WaitForSeconds(0.5f);

        {
            Vector3 movePos = resultInfo.transform.localPosition;
            movePos.x = 0;
            TweenPosition.Begin(resultInfo, 0.3f, movePos);
        }
        yield return new WaitForSeconds(0.4f);

        StartCoroutine("UpdateRoutine");

        if( IsExpGatherableStage() )
        {
            characterSlots[0].OnUpdateRoutine();
            if (FriendManager.instance.myData.slot2csn != 0)
            {
                characterSlots[1].OnUpdateRoutine();
                characterSlots[2].OnUpdateRoutine();
            }
            else
                characterSlots[1].OnUpdateRoutine();
        }

        yield return new WaitForSeconds(0.5f);
        bottomButtons.SetActive(true);

        // Either tutorial step, or the Stage1_5_FirstClear flag set to 1, hides both retry and
        // next stage.
        if( FriendManager.instance.IsTutorialPlaying( TUTORIAL_STEP.STAGE ) )
        {
            retryButton.gameObject.SetActive(false);
            nextStageButton.gameObject.SetActive(false);
        }
        else if (FriendManager.instance.IsTutorialPlaying(TUTORIAL_STEP.PVP_INFO))
        {
            retryButton.gameObject.SetActive(false);
            nextStageButton.gameObject.SetActive(false);
        }
        else
        {
            if (PlayerPrefs.GetInt("Stage1_5_FirstClear", 0) == 1)
            {
                retryButton.gameObject.SetActive(false);
                nextStageButton.gameObject.SetActive(false);
            }
        }

        // OK is centered when both other buttons are hidden and is otherwise placed at x 360.
        if (!nextStageButton.gameObject.activeSelf && !retryButton.gameObject.activeSelf)
            CommonUtil.SetLocalPositionX(okButton.gameObject, 0);
        else
            CommonUtil.SetLocalPositionX(okButton.gameObject, 360);

        //이벤트 스테이지일 때 재도전할 기회가 있다면
        if (( SharedData.IsEventStage() && SharedData.GetGameMode() == GameMode.Stage ) || SharedData.GetGameMode() == GameMode.Hell)
        {
            // This runs after the placement above, so in event Stage mode and Hell mode OK ends at
            // x 250 either way.
            retryButton.isEnabled = ( FriendManager.instance.myData.event_play_cnt > 0 );
            CommonUtil.SetLocalPositionX(retryButton.gameObject, -250);
            CommonUtil.SetLocalPositionX(okButton.gameObject, 250);
        }
        OpenRandomFriendInvite();
    }

    /// <summary>
    /// True outside Hell mode and event stages. Every use of characterSlots is guarded by it.
    /// </summary>
    bool IsExpGatherableStage()
    {
        return SharedData.GetGameMode() != GameMode.Hell && !SharedData.IsEventStage();
    }


    /// <summary>
    /// Counts the coin label up from 0 to the stage's coin over about two seconds, after a 0.5 s
    /// pause. With 0 coins the label just shows 0.
    /// </summary>
    IEnumerator UpdateRoutine()
    {
        int prev = 0;
        int next = LevelScoreData.instance.coin;
        float t = 0.0f;

        coinLabel.text = "0";
        if (next == 0)
            yield break;

        yield return new WaitForSeconds(0.5f);
        AudioManager.PlaySFX("record_count");
        while (true)
        {
            // t grows by half the frame time, so it reaches 1 after two seconds. At 60 fps each
            // frame adds about 0.0083.
            t += Time.deltaTime * 0.5f;
            {
                coinLabel.text = CommonUtil.GetNumFromLanguage((int)Mathf.Lerp(prev, next, t));
            }

            // t can pass 1 on the last frame, but Mathf.Lerp clamps it, so the label ends exactly
            // at the coin value.
            if (t >= 1.0f)
                break;
            yield return 0;
        }
    }

    private void OnStepEnd(TutorialData data)
    {

    }

    /// <summary>
    /// Offers a friend request only when the random friend's userid equals SharedData.friendUserId
    /// and the stage tutorial is not running. The popup is given the method name
    /// SendRandomFriendAdd.
    /// </summary>
    void OpenRandomFriendInvite()
    {
        if( FriendManager.instance.RandomFriendData != null 
            && FriendManager.instance.RandomFriendData.userid == SharedData.friendUserId 
            && !FriendManager.instance.IsTutorialPlaying( TUTORIAL_STEP.STAGE ) )
        {
            string message = string.Format( Localization.Localize("FRIEND1"), FriendManager.instance.RandomFriendData.nick );
            PopupUI.instance.ShowOkCancel( message, gameObject, "SendRandomFriendAdd", string.Empty );
        }
    }

    void SendRandomFriendAdd()
    {
        // The friend's userid goes out as fopenid. Replies are routed by name to onSuccessAdd or
        // onFailAdd.
        string url = "addfriend?fopenid=" + FriendManager.instance.RandomFriendData.userid;
        WWWUtil.instance.Get(url, this.gameObject, "onSuccessAdd", "onFailAdd");
    }

    /// <summary>
    /// ret 0 marks the random friend as a friend and flags it as new. Any other ret marks it as a
    /// pending request. exp updates the friend's level, and mission_list is handed to
    /// MissionManager.
    /// </summary>
    void onSuccessAdd(string text)
    {
        JsonReader reader = new JsonReader(text);

        while (reader.Read())
        {
            if (JsonUtil.IsPropertyName(reader, "ret"))
            {
                int ret = JsonUtil.GetValueInt(reader);
                if (ret == 0)
                {
                    string message = string.Format(Localization.Localize("FRIEND9"), FriendManager.instance.RandomFriendData.nick );
                    PopupUI.instance.ShowOk(message, null);

                    FriendManager.instance.RandomFriendData.buddystate = FRIEND_STATE.ISFRIEND;
                    FriendManager.instance.RandomFriendData.isNew = true; //새로운 친구이므로 New 표시해준다.

                    NMLog.AddFriend(FriendManager.instance.RandomFriendData.userid, FriendManager.instance.RandomFriendData.nick);
                }
                else
                {
                    string message = string.Format(Localization.Localize("FRIEND10"), FriendManager.instance.RandomFriendData.nick);
                    PopupUI.instance.ShowOk(message, null);

                    FriendManager.instance.RandomFriendData.buddystate = FRIEND_STATE.REQUEST;

                    NMLog.RequestFriend(FriendManager.instance.RandomFriendData.userid, FriendManager.instance.RandomFriendData.nick);
                }
            }
            else if (JsonUtil.IsPropertyName(reader, "exp"))
            {
                //레벨 업데이트
                FriendManager.instance.RandomFriendData.level = CharacterDataManager.GetLevel(JsonUtil.GetValueInt(reader), FriendManager.instance.RandomFriendData.character);
            }
            else if (JsonUtil.IsPropertyName(reader, "mission_list"))
            {
                MissionManager.UpdateMissionList(reader, true);
            }
        }

        // The random friend is added locally only when its userid is not in the list yet, so
        // repeated replies add no duplicates.
        if (FriendManager.instance.FindUserData(FriendManager.instance.RandomFriendData.userid) == null)
            FriendManager.instance.AddFriend(FriendManager.instance.RandomFriendData);
    }

    /// <summary>
    /// Known error strings map to localized popups. Any other error shows nothing.
    /// </summary>
    void onFailAdd(string error)
    {
        if ("already-friend" == error)
        {
            string message = string.Format(Localization.Localize("FRIEND2"), FriendManager.instance.RandomFriendData.nick);
            PopupUI.instance.ShowOk(message, null);
        }
        else if ("already-request" == error)
        {
            string message = string.Format(Localization.Localize("FRIEND3"), FriendManager.instance.RandomFriendData.nick);
            PopupUI.instance.ShowOk(message, null);
        }
        else if ("max-request" == error)
        {
            PopupUI.instance.ShowOk(Localization.Localize("FRIEND4"), null);
        }
        else if ("max-friend" == error)
        {
            PopupUI.instance.ShowOk(Localization.Localize("FRIEND8"), null);
        }
        else if ("friend-cannot-recv" == error)
        {
            string message = string.Format(Localization.Localize("FRIEND5"), FriendManager.instance.RandomFriendData.nick);
            PopupUI.instance.ShowOk(message, null);
        }
        else if ("cooltime" == error)
        {
            string message = Localization.Localize("FRIEND6");
            PopupUI.instance.ShowOk( message, null );
        }
    }
}
