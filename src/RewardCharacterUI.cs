/*
 * Shows a modal popup that reveals a newly obtained character, either as a simple reward card or
 * as a gacha panel. The gacha panel can run a cycling preview roulette, reveal a queue of result
 * characters one by one, and send a repeat purchase request. A single lazily created instance
 * holds the shared state. Each static entry point resets its flags and queue and then calls one
 * private show routine. OnClose either reveals the next queued result or notifies the listener and
 * destroys the popup. While the popup is open, every other UI camera has its input collision
 * turned off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RewardCharacterUI : MonoBehaviour
{
    /// <summary>
    /// Set by the instance getter and cleared in OnDestroy and OnClose, so a later call after a
    /// close builds a new popup from the prefab.
    /// </summary>
    private static RewardCharacterUI instance_ = null;

    public UICamera rootCamera = null;
    public UILabel titleLabel = null;
    public UILabel nameLabel = null;
    public UITexture iconTexture = null;
    public UIImageGauge gradeGauge = null;

    public GameObject normalPanel = null;

    public GameObject gachaPanel = null;
    public LobbyCharacterView gachaCharacterView = null;
    public UILabel gachaTitleLabel = null;
    public GameObject gachaNameObj = null;
    public UILabel gachaNameLabel = null;
    public UIImageGauge gachaGradeGauge = null;
    public UIButton okButton = null;
    public UIButton buyButton = null;
    public UIButton closeButton = null;
    public GameObject shareButtons = null;
    public GameObject discountObj = null;
    public CharacterSlotBase[] gachaSlots = null;
    public GameObject whitePanel = null;

	public RewardPriceInfo priceInfo = null;
    public UILabel gachaDesc = null;

    public GameObject characterBG = null;
    public GameObject nonCharacterBG = null;

    /// <summary>
    /// Cameras whose collision EnableCollision(false) turned off, so that EnableCollision(true) can
    /// turn only those back on.
    /// </summary>
    private List<UICamera> cameraList_ = new List<UICamera>();
    private GameObject eventListener_ = null;
    /// <summary>
    /// Message name sent to eventListener_ through SendMessage when a popup finishes or when the
    /// gacha buy button is clicked.
    /// </summary>
    private string methodName_ = string.Empty;

    /// <summary>
    /// When non-empty, a revealed character of grade 5 or higher is posted to chat under this type.
    /// Only the gacha entry points set it.
    /// </summary>
    private string chatMsgType_ = string.Empty;
    private bool isGacha_ = false;
    private bool rebuy_ = false;
    /// <summary>
    /// Guards ClickRebuy against overlapping purchase requests. It is cleared when a request starts
    /// and set again 0.5 seconds after a successful response.
    /// </summary>
    private bool rebuyEnabled_ = false;

    private int currentCharacter_ = 0;
    /// <summary>
    /// Queue of characters still to reveal. ShowNextResult pops from the front, and OnClose keeps
    /// revealing while it is non-empty in gacha mode.
    /// </summary>
    private List<int> characterList_ = new List<int>();

    private void OnDestroy() {
        instance_ = null;
    }

    /// <summary>
    /// Loads and instantiates the prefab on first access. Because of this, even Close() creates a
    /// popup when none exists.
    /// </summary>
    public static RewardCharacterUI instance {
        get{
            if(null == instance_) {
                GameObject prefab = AssetBundleLoader.Load("ui/RewardCharacterUI.prefab", typeof(GameObject)) as GameObject;
                GameObject obj = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
                instance_ = obj.GetComponent<RewardCharacterUI>();
            }

            return instance_;
        }
    }

    /// <summary>
    /// Each entry point resets mode, rebuy flag and queue first, because a live instance may still
    /// hold values from an earlier call.
    /// </summary>
    public static void Show(int character, string title, GameObject eventListener = null, string methodName = "") {
        instance.isGacha_ = false;
        instance.rebuy_ = false;
        instance.characterList_.Clear();

        instance.ShowPopup(character, title, eventListener, methodName);
    }

    public static void ShowGacha(ShopItemData itemData, GameObject eventListener = null, string methodName = "") {
        instance.chatMsgType_ = "GACHA";
        instance.isGacha_ = true;
        instance.rebuy_ = false;
        instance.characterList_.Clear();

        instance.ShowGachaPopup(itemData, eventListener, methodName);
    }

    public static void ShowGacha(REWARD_TYPE rewardType, GameObject eventListener = null, string methodName = "") {
        instance.chatMsgType_ = "GACHATKT";
        instance.isGacha_ = true;
        instance.rebuy_ = false;
        instance.characterList_.Clear();

        instance.ShowGachaPopup(rewardType, eventListener, methodName);
    }

    public static void ShowGachaResult(int[] character_list, bool rebuy = false) {
        instance.chatMsgType_ = "GACHA";
        instance.isGacha_ = true;
        instance.rebuy_ = rebuy;
        instance.rebuyEnabled_ = true;
        instance.characterList_.Clear();
        instance.characterList_.AddRange(character_list);

        instance.ShowNextResult();
    }

    public static void ShowCharacterBuy(int[] character_list, string title, string desc) {
        instance.isGacha_ = true;
        instance.rebuy_ = false;
        instance.characterList_.Clear();
        instance.characterList_.AddRange(character_list);

        instance.ShowCardBuy(title, desc);
    }

    public static void Close() {
        instance.OnClose();
    }

    /// <summary>
    /// Grade 5 or higher also triggers a vibration.
    /// </summary>
    private void ShowPopup(int character, string title, GameObject eventListener, string methodName) {
        gameObject.SetActive(true);
        EnableCollision(false);

        normalPanel.SetActive(true);
        gachaPanel.SetActive(false);
        titleLabel.text = title;
        nameLabel.text = CharacterDataManager.GetCharacterName(character);
        CommonUtil.SetCharacterTexture(iconTexture, character);
        int grade = CharacterDataManager.GetCharacterGrade(character);
        gradeGauge.SetCharacter(character);
        if( grade >= 5 )
            VibrationManager.Vibrate();

        this.eventListener_ = eventListener;
        this.methodName_ = methodName;

        AudioManager.PlaySFX("item_lottery");
    }
    /// <summary>
    /// Does not activate the popup itself. Visibility comes from ShowNextResult, which returns
    /// false without showing anything when the queue is empty.
    /// </summary>
    private void ShowCardBuy(string title, string desc) {
        EnableCollision(false);
        discountObj.SetActive(false);

        closeButton.gameObject.SetActive(false);
        buyButton.gameObject.SetActive(false);

        gachaTitleLabel.text = title;
        gachaDesc.text = string.Empty;

        ShowNextResult();
    }
    /// <summary>
    /// Pops the first queued character, switches to the gacha panel with roulette slots hidden, and
    /// flashes the white panel with an alpha tween from 1 to 0.
    /// </summary>
    private bool ShowNextResult()
    {
        if( characterList_.Count == 0 )
            return false;

        currentCharacter_ = characterList_[0];

        normalPanel.SetActive(false);
        gachaPanel.SetActive(true);
        for(int n = 0; n < gachaSlots.Length; n++) {
            gachaSlots[n].gameObject.SetActive(false);
        }
        priceInfo.Hide ();
        gameObject.SetActive(true);
        EnableCollision(false);
        
        whitePanel.SetActive(true);
        CommonUtil.ClearTweens(whitePanel);
        CommonUtil.AddTweenAlpha(whitePanel, 1.0f, 0.0f, 1.5f, 0.0f);
        
        // The front entry is removed only after currentCharacter_ is read. OnClose uses the
        // remaining count to decide whether to reveal another result.
        characterList_.RemoveAt(0);
        gachaCharacterView.LoadCharacter(1, currentCharacter_);
        int grade = CharacterDataManager.GetCharacterGrade(currentCharacter_);
        ShowCharacterBG(true);

        gachaNameObj.SetActive(true);
        gachaNameLabel.text = CharacterDataManager.GetCharacterName(currentCharacter_);

        gachaGradeGauge.SetCharacter(currentCharacter_);

        if( !string.IsNullOrEmpty(chatMsgType_) && grade >= 5 ) {
            ChatUI.SendChat(chatMsgType_, currentCharacter_.ToString());
            VibrationManager.Vibrate();
        }

        AudioManager.PlaySFX("item_lottery", 0.1f);

        // The OK button's visibility is always the inverse of the share buttons'.
        shareButtons.SetActive(IsSharable(grade));
        okButton.gameObject.SetActive(!IsSharable(grade));
        buyButton.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(false);

        // A discounted rebuy offer appears only on a rebuy result after the gacha tutorial is
        // cleared. The OK button then moves to x = 330 to make room, and it is re-centred
        // otherwise.
        if(rebuy_ && FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.GATCHA)) {
            discountObj.SetActive(true);
            CommonUtil.SetLocalPositionX(okButton.gameObject, 330f);
        }
        else {
            discountObj.SetActive(false);
            CommonUtil.SetLocalPositionX(okButton.gameObject, 0.0f);
        }

        return true;
    }
    private bool IsSharable(int grade)
    {
        return false;
    }
    private void onShare(ShareHandler shareCallback)
    {
        shareCallback.onShareCallback(string.Format(Localization.LocalizeStatic("SHARE3"), CharacterDataManager.GetCharacterGrade(currentCharacter_), CharacterDataManager.GetCharacterName(currentCharacter_)), PatchSystem.base_url + "SNS/monster/" + currentCharacter_ + ".png");
    }
    /// <summary>
    /// Restores input on the other cameras and clears the character view. In gacha mode with queued
    /// results, it reveals the next one and returns early, so the listener is notified only after
    /// the last result.
    /// </summary>
    private void OnClose() {
        EnableCollision(true);
        gachaCharacterView.LoadCharacter(1, 0);
        ShowCharacterBG(false);
        gachaNameObj.SetActive(false);
        gachaNameLabel.text = string.Empty;

        gachaGradeGauge.SetCount(0);
        gameObject.SetActive(false);

        if(instance.isGacha_ && 0 < characterList_.Count) {
            ShowNextResult();
            return;
        }

        if(null != eventListener_) {
            eventListener_.SendMessage(methodName_, SendMessageOptions.DontRequireReceiver);
        }

        if(!FriendManager.instance.IsGenericTutorialCleared() && !FriendManager.instance.CheckTutorialCleared(TUTORIAL_STEP.CHARACTER)) {
            TutorialUI.Show(403);
        }

        // Destroying the popup and clearing instance_ means the next static call loads a fresh
        // prefab.
        Destroy(gameObject);
        instance_ = null;
    }

    /// <summary>
    /// A shop item with id 1 previews grades 2 to 6 and allows rebuy. Other items preview grades 1
    /// to 4.
    /// </summary>
    private void ShowGachaPopup(ShopItemData itemData, GameObject eventListener, string methodName) {
        gameObject.SetActive(true);
        EnableCollision(false);

        normalPanel.SetActive(false);
        gachaPanel.SetActive(true);

        gachaNameObj.SetActive(false);
        gachaNameLabel.text = string.Empty;

        gachaGradeGauge.SetCount(0);
        whitePanel.SetActive(false);

        gachaTitleLabel.text = itemData.name;
        gachaNameLabel.text = string.Empty;
        string description = itemData.desc;
        gachaDesc.text = description.Replace("\n", " ");

        gachaGradeGauge.SetCount(0);

        this.eventListener_ = eventListener;
        this.methodName_ = methodName;

        discountObj.SetActive(false);

        okButton.gameObject.SetActive(false);
        buyButton.gameObject.SetActive(true);
        closeButton.gameObject.SetActive(true);

        priceInfo.SetPrice (itemData);
        List<int> list;
        if( itemData.id == 1 ) {
            list = CharacterDataManager.GetRandomCharacterIds(2, 6);
            rebuyEnabled_ = true;
        }
        else {
            list = CharacterDataManager.GetRandomCharacterIds(1, 4);
        }
        // Started by name so that ClickGacha can stop it with StopCoroutine("GachaRoutine").
        StartCoroutine("GachaRoutine", list);
    }

    private void ShowGachaPopup(REWARD_TYPE rewardType, GameObject eventListener, string methodName) {
        gameObject.SetActive(true);
        EnableCollision(false);

        normalPanel.SetActive(false);
        gachaPanel.SetActive(true);

        whitePanel.SetActive(false);

        gachaTitleLabel.text = Localization.Localize("REWARDNAME" + (int)rewardType);
        gachaNameLabel.text = string.Empty;
        gachaDesc.text = string.Empty;

        gachaGradeGauge.SetCount(0);

        this.eventListener_ = eventListener;
        this.methodName_ = methodName;

        discountObj.SetActive(false);

        okButton.gameObject.SetActive(false);
        buyButton.gameObject.SetActive(true);
        closeButton.gameObject.SetActive(true);

        priceInfo.Hide();

        List<int> list;
        // Ticket types map to a grade range through CommonUtil. PONG_GACHA instead uses its own
        // fixed character set.
        if( rewardType != REWARD_TYPE.PONG_GACHA ) {
            int grade_min;
            int grade_max;
            CommonUtil.GetCharacterTicketGrade(rewardType, out grade_min, out grade_max);
            list = CharacterDataManager.GetRandomCharacterIds(grade_min, grade_max);
        }
        else {
            list = CharacterDataManager.GetPongCharacterIds();
        }
        StartCoroutine("GachaRoutine", list);
    }

    /// <summary>
    /// Shows a sliding window of the preview list across the slots every 0.5 seconds. For example,
    /// with 5 characters, 3 slots and number = 3, the indices are 3, 4 and 5 - 5 = 0. The wrap
    /// subtracts the count only once, so the list needs at least as many entries as there are
    /// slots.
    /// </summary>
    private IEnumerator GachaRoutine(List<int> characterList) {
        int number = 0;
        while(true) {
            for(int n = 0; n < gachaSlots.Length; n++) {
                gachaSlots[n].gameObject.SetActive(true);
                int idx = number + n;
                if(idx >= characterList.Count) {
                    idx -= characterList.Count;
                }
                gachaSlots[n].SetCharacter(characterList[idx]);
            }

            number++;
            if(number >= characterList.Count) {
                number = 0;
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Hands the purchase to the listener, hides buy and close so they cannot be pressed twice, and
    /// freezes the roulette.
    /// </summary>
    private void ClickGacha() {
        if(null != eventListener_) {
            eventListener_.SendMessage(methodName_, SendMessageOptions.DontRequireReceiver);
        }

        buyButton.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(false);

        StopCoroutine("GachaRoutine");
    }

    private void ClickRebuy() {
        if(!rebuyEnabled_) {
            return;
        }

        rebuyEnabled_ = false;
        
        // Sends a fixed store query. The response goes to onSuccess or onFail on this object.
        PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/BuyStart");

        string query = "buyitem?category=1&index=5";
        WWWUtil.instance.Get(query, gameObject, "onSuccess", "onFail");
    }

    /// <summary>
    /// Walks the JSON token stream. Each "character" entry inside gacha_list is parsed by
    /// AddCharacter until the array ends, while mission_list and cash update other managers.
    /// </summary>
    private void onSuccess(string param) {
        PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/BuySucceed");
        List<int> csnList = new List<int>();
        List<int> characterList = new List<int>();
        LitJson.JsonReader reader = new LitJson.JsonReader(param);
        while(reader.Read()) {
            if("PropertyName" == reader.Token.ToString()) {
                if(JsonUtil.IsPropertyName(reader, "gacha_list")) {
                    while(reader.Read()) {
                        if(JsonUtil.IsArrayEndToken(reader)) {
                            break;
                        }

                        if(JsonUtil.IsPropertyToken(reader) && JsonUtil.IsPropertyName(reader, "character")) {
                            int character;
                            int csn;
                            AddCharacter(reader, out character, out csn);
                            characterList.Add(character);
                            csnList.Add(csn);
                        }
                    }
                }
                else if(JsonUtil.IsPropertyName(reader, "mission_list")) {
                    MissionManager.UpdateMissionList(reader);
                }
                else if(JsonUtil.IsPropertyName(reader, "cash")) {
                    FriendManager.instance.myData.cash = JsonUtil.GetValueInt(reader);
                }
            }
        }

        // Only the first purchased character is logged with the purchase record. All purchased
        // characters are queued for reveal, keeping the current rebuy flag.
        if(0 != characterList.Count) {
            ShowGachaResult(characterList.ToArray(), rebuy_);
            NMLog.BuyChar(csnList[0], characterList[0], 25, ITEM_PRICE_TYPE.CASH);
        }

        EventManager.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_UPDATE));
        // Delays re-enabling rebuy so a quick second tap cannot start another request.
        Invoke("RebuyDelayRoutine", 0.5f);
    }

    private void RebuyDelayRoutine() {
        rebuyEnabled_ = true;
    }

    /// <summary>
    /// Reads one character object until ObjectEnd, starting from level 1. The character is
    /// registered, and flagged as new in history when new_char_hist is true, only if ObjectEnd is
    /// reached.
    /// </summary>
    private void AddCharacter(LitJson.JsonReader reader, out int character, out int csn) {
        CharacterData data = new CharacterData();
        data.level = 1;
        bool new_char_hist = false;
        while(reader.Read()) {
            if("ObjectEnd" == reader.Token.ToString()) {
                if(new_char_hist) {
                    CharacterDataManager.SetHistoryNew(data.character, true);
                }

                FriendManager.instance.AddMyCharacter(data);
                break;
            }
            else if("PropertyName" == reader.Token.ToString()) {
                if(JsonUtil.IsPropertyName(reader, "csn")) {
                    data.csn = JsonUtil.GetValueInt(reader);
                }
                else if(JsonUtil.IsPropertyName(reader, "ctype")) {
                    data.character = JsonUtil.GetValueInt(reader);
                }
                else if(JsonUtil.IsPropertyName(reader, "new_char_hist")) {
                    new_char_hist = JsonUtil.GetValueBoolean(reader);
                }
            }
        }

        character = data.character;
        csn = data.csn;
    }

    /// <summary>
    /// Closes the popup before choosing a follow-up popup by error string. Unknown errors show a
    /// numeric code from Error.StringToCode.
    /// </summary>
    private void onFail(string error) {
        PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Store/BuyFailed");
        Close();

        if("not-enough-cash" == error) {
            PopupUI.instance.ShowOkCancel(Localization.Localize("SHOP3"), gameObject, "MoveToCashShop");
        }
        else if("not-enough-character-slot" == error) {
            PopupUI.instance.ShowCharacterError(null, "MoveToManage");
        }
        else {
            PopupUI.instance.ShowOk(string.Format(Localization.Localize("ERROR4"), Error.StringToCode(error)), gameObject, "LoadTitle");
        }
    }

    private void ShowCharacterBG(bool show) {
        nonCharacterBG.SetActive(!show);
        characterBG.SetActive(show);
    }

    /// <summary>
    /// Disabling rescans all UICameras except rootCamera and records them. Enabling touches only
    /// the recorded list, so a call with true does nothing unless a call with false came first.
    /// </summary>
    private void EnableCollision(bool enable) {
        if(!enable) {
            cameraList_.Clear();
            Object[] camList = FindObjectsOfType(typeof(UICamera));
            foreach(UICamera cam in camList) {
                if(cam == rootCamera) {
                    continue;
                }

                cam.EnableCollision(false);
                cameraList_.Add(cam);
            }
        }
        else {
            foreach(UICamera cam in cameraList_) {
                cam.EnableCollision(true);
            }
        }
    }

    /// <summary>
    /// The back key takes the same path as closing, including revealing queued gacha results.
    /// </summary>
    private void Update() {
        if(CommonUtil.IsBackKeyPressed(gameObject)) {
            OnClose();
        }
    }
}
