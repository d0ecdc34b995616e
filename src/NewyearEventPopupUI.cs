/*
 * Fortune-drawing event popup: shows the player's remaining draws, requests a draw from the server
 * and reveals the result on an unrolling scroll. Awake loads an id-keyed table of titles, reward
 * kinds and messages and sets up scale tweens on the scroll ends; each enable hides the last
 * result and refreshes the count. A draw response updates the count and passes the message id and
 * reward details to ShowResult, which looks up the table entry, shows the matching reward widget
 * and starts OpenScroll to widen the panel's clip area while input is blocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewyearEventPopupUI : AbstractPopupUI_NonDestroy<NewyearEventPopupUI>
{
    [Serializable]
    public class FortuneResult
    {
        public UIPanel scrollPanel;
        public UIPanel resultPanel;
        public UISprite scrollTop;
        public UISprite scrolllBottom;
        public UILabel title;
        public UILabel desc;

    }

    [Serializable]
    public class FortuneReward
    {
        public GameObject root;
        public UILabel descLabel;
        public UISprite sprite;
    }

    public UILabel fortuneCountLabel;
    public UIButton useFortuneButton;

    public CustomEffectComponent fxComponent;

    public FortuneResult resultScroll;

    public FortuneReward rewardMonster;
    public FortuneReward rewardGold;
    public FortuneReward rewardGacha;
    public FortuneReward rewardKey;

    /// <summary>
    /// Values match the integers read from the data file's reward_type field; MOB_GACHA and
    /// EQUIP_GACHA share one reward widget.
    /// </summary>
    enum FortuneRewardType
    {
        KEY = 0, // 열쇠
        COIN = 1, // 돈
        MOB_GACHA = 2, // 몬스터 뽑기권
        MOB = 3, // 몬스터 획득
        EQUIP_GACHA = 4, // 장비 뽑기권
    }

    class FortuneData
    {
        public FortuneRewardType rewardType;
        /// <summary>
        /// Appended to a localization key prefix in ShowResult; 1 is used when an entry gives no
        /// title_id.
        /// </summary>
        public int titleId = 1;
        public string msg = string.Empty;
    }
    Dictionary<int, FortuneData> dataTable_ = new Dictionary<int, FortuneData>();

    public static void Show()
    {
        instance.OnShow();
    }

    protected override void Awake()
    {
        // Loading only into an empty table keeps a repeated Awake from adding keys again, which
        // Dictionary.Add would reject.
        if (dataTable_.Count == 0)
        {
            LoadData();
        }

        Vector3 orgScale = resultScroll.scrolllBottom.transform.localScale;
        // Each scroll end gets a quick pop: one tween grows it and a second returns it to its
        // original scale, so a bottom scale of (100, 20) goes to (105, 21) and back; the top grows
        // by 5 on both axes.
        CommonUtil.AddTweenScale(resultScroll.scrolllBottom.gameObject, new Vector2(orgScale.x, orgScale.y), new Vector2(orgScale.x + 5f, orgScale.y + 1f), 0.05f);
        CommonUtil.AddTweenScale(resultScroll.scrolllBottom.gameObject, new Vector2(orgScale.x + 5f, orgScale.y + 1f), new Vector2(orgScale.x, orgScale.y), 0.1f, 0.05f);

        orgScale = resultScroll.scrollTop.transform.localScale;
        CommonUtil.AddTweenScale(resultScroll.scrollTop.gameObject, new Vector2(orgScale.x, orgScale.y), new Vector2(orgScale.x + 5f, orgScale.y + 5f), 0.05f);
        CommonUtil.AddTweenScale(resultScroll.scrollTop.gameObject, new Vector2(orgScale.x + 5f, orgScale.y + 5f), new Vector2(orgScale.x, orgScale.y), 0.1f, 0.05f);

        base.Awake();
    }

    void LoadData()
    {
        TextAsset textAsset = AssetBundleLoader.Load("text/data/eventFortune.txt", typeof(TextAsset)) as TextAsset;
        // Message keys from the data file are resolved to display text through this dictionary.
        StringDictionary stringDictionary = new StringDictionary("eventFortune.txt");

        FortuneData data = null;
        int id = 0;
        LitJson.JsonReader reader = new LitJson.JsonReader(textAsset.text);
        while (reader.Read())
        {
            if (JsonUtil.IsObjectEndToken(reader))
            {
                // The entry is stored under the id read last, so each object needs its own id; a
                // repeated id makes Dictionary.Add throw.
                dataTable_.Add(id, data);
            }
            else
            if (JsonUtil.IsObjectStartToken(reader))
            {
                data = new FortuneData();
            }
            else
            if (JsonUtil.IsPropertyToken(reader))
            {
                if (JsonUtil.IsPropertyName(reader, "id")) id = JsonUtil.GetValueInt(reader);
                else if (JsonUtil.IsPropertyName(reader, "reward_type")) data.rewardType = (FortuneRewardType)JsonUtil.GetValueInt(reader);
                else if (JsonUtil.IsPropertyName(reader, "title_id")) data.titleId = JsonUtil.GetValueInt(reader);
                else if (JsonUtil.IsPropertyName(reader, "msg")) data.msg = stringDictionary.Get(JsonUtil.GetValue(reader));
            }
        }
    }

    protected override void OnEnable()
    {
        HideResult();
        UpdateCount();
    }

    void HideResult()
    {
        resultScroll.resultPanel.gameObject.SetActive(false);
        resultScroll.scrollPanel.gameObject.SetActive(false);
        CommonUtil.ResetTweens(resultScroll.scrollTop.gameObject);
        CommonUtil.ResetTweens(resultScroll.scrolllBottom.gameObject);
    }

    void UpdateCount()
    {
        int cnt = FriendManager.instance.myData.fortune_qty;
        fortuneCountLabel.text = cnt.ToString();
        // The draw button is enabled only while at least one draw remains.
        useFortuneButton.isEnabled = cnt > 0;
    }

    void OnClickUseFortune()
    {
        string strURL = "fortuneevent";
        WWWUtil.instance.Get(strURL, gameObject, "onSuccess", "onFail", true, true);
    }

    void onSuccess(string text)
    {
        // Defaults stand for fields missing from the response; a missing message id stays 0 and
        // shows a result only if 0 is in the table.
        int messageId = 0;
        REWARD_TYPE rewardType = REWARD_TYPE.NONE;
        int rewardCount = 0;
        int characterId = 0;

        LitJson.JsonReader reader = new LitJson.JsonReader(text);
        while (reader.Read())
        {
            if (JsonUtil.IsPropertyName(reader, "message"))
            {
                messageId = JsonUtil.GetValueInt(reader);
            }
            else
            if (JsonUtil.IsPropertyName(reader, "fortune_qty"))
            {
                FriendManager.instance.myData.fortune_qty = JsonUtil.GetValueInt(reader);
            }
            else
            if (JsonUtil.IsPropertyName(reader, "msg_type"))
            {
                rewardType = (REWARD_TYPE)JsonUtil.GetValueInt(reader);
            }
            else
            if (JsonUtil.IsPropertyName(reader, "qty"))
            {
                rewardCount = JsonUtil.GetValueInt(reader);
            }
            else
            if (JsonUtil.IsPropertyName(reader, "char_id"))
            {
                characterId = JsonUtil.GetValueInt(reader);
            }
        }

        // The count refreshes before the result is shown, using the fortune_qty just read from the
        // response.
        CommonUtil.UpdateNewIcon();
        UpdateCount();
        ShowResult(messageId, rewardType, rewardCount, characterId);
    }

    void ShowResult(int message_id, REWARD_TYPE reward_type, int reward_count, int character_id)
    {
        // An unknown message id logs an error and leaves the result hidden.
        if (!dataTable_.ContainsKey(message_id))
        {
            Debug.LogError("[ERROR] message_id(" + message_id + ") is NOT EXIST in fortuneEvent.txt");
            return;
        }

        resultScroll.resultPanel.gameObject.SetActive(true);
        resultScroll.scrollPanel.gameObject.SetActive(true);

        FortuneData data = dataTable_[message_id];
        resultScroll.title.text = Localization.Localize("NEWYEAREVENT" + data.titleId);
        resultScroll.desc.text = data.msg;

        // Exactly one reward widget is active, chosen by the table's reward kind; the response's
        // reward type only picks the gacha sprite and name.
        rewardMonster.root.SetActive(data.rewardType == FortuneRewardType.MOB);
        rewardGold.root.SetActive(data.rewardType == FortuneRewardType.COIN);
        rewardGacha.root.SetActive(data.rewardType == FortuneRewardType.EQUIP_GACHA || data.rewardType == FortuneRewardType.MOB_GACHA);
        rewardKey.root.SetActive(data.rewardType == FortuneRewardType.KEY);

        switch (data.rewardType)
        {
            case FortuneRewardType.KEY:
                rewardKey.descLabel.text = reward_count.ToString();
                break;
            case FortuneRewardType.COIN:
                rewardGold.descLabel.text = reward_count.ToString();
                break;
            case FortuneRewardType.MOB_GACHA:
            case FortuneRewardType.EQUIP_GACHA:
                CommonUtil.SetSprite(rewardGacha.sprite, CommonUtil.GetRewardSpriteName(reward_type), 1f);
                rewardGacha.descLabel.text = Localization.Localize("REWARDNAME" + (int)reward_type);
                break;
            case FortuneRewardType.MOB:
                // The monster sprite is named after the character id.
                rewardMonster.sprite.spriteName = character_id.ToString();
                rewardMonster.descLabel.text = CharacterDataManager.GetCharacterName(character_id);
                break;
        }

        StartCoroutine(OpenScroll());
    }

    private IEnumerator OpenScroll()
    {
        // Resets the clip to a 48-unit-high strip and puts the bottom end just below it before
        // unrolling.
        resultScroll.resultPanel.clipRange = new Vector4(-102f, 78f, 250f, 48f);
        resultScroll.scrolllBottom.transform.localPosition = new Vector3(-102f, 76f, 0);

        // Input on the popup's camera stays off until the unrolling finishes.
        rootCamera_.EnableCollision(false);

        AudioManager.PlaySFX("item_lottery");

        CommonUtil.ResetTweens(resultScroll.scrollTop.gameObject, true);
        CommonUtil.ResetTweens(resultScroll.scrolllBottom.gameObject, true);

        fxComponent.Play();

        // Each step moves the clip centre down 3 and adds 6 to its height, so the top edge stays
        // put while the bottom edge and bottom sprite drop 6. The check tests the height read
        // before each update, so from 48 the loop runs 28 steps and ends at 216.
        float up = 3f;
        Vector4 clipRange = resultScroll.resultPanel.clipRange;
        while (clipRange.w < 210)
        {
            clipRange = resultScroll.resultPanel.clipRange;
            resultScroll.resultPanel.clipRange = new Vector4(-102f, clipRange.y - up, 250f, clipRange.w + up * 2);
            CommonUtil.SetLocalPositionY(resultScroll.scrolllBottom.gameObject, resultScroll.scrolllBottom.transform.localPosition.y - up * 2);
            yield return new WaitForSeconds(0.01f);
        }
        rootCamera_.EnableCollision(true);
    }

    void onFail(string error)
    {
        // On running out, the local count is set to 0 and the OK button calls UpdateCount to
        // disable drawing; any other error shows its code, and OK calls LoadTitle on this object.
        if (error == "not-enough-fortune_qty")
        {
            FriendManager.instance.myData.fortune_qty = 0;
            PopupUI.instance.ShowOk(Localization.Localize("NEWYEAREVENT7"), gameObject, "UpdateCount");
        }
        else
        {
            PopupUI.instance.ShowOk(string.Format(Localization.Localize("ERROR4"), Error.StringToCode(error)), gameObject, "LoadTitle");
        }
    }
}
