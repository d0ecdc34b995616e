/*
 * Event stage selection popup with three difficulty slots. Start fills each slot's title,
 * subtitle, level info, image, visibility and stage index from a local JSON text asset. OnEnable
 * runs each time the object is activated and asks the server for remaining and maximum play
 * counts. onSuccess applies those counts to the count labels, the lock markers and the enabled
 * state. Clicking a slot that has plays left stores its stage index and play count in shared data,
 * switches the lobby to the ready scene and hides the popup.
 */
using UnityEngine;
using LitJson;

public class ChristmasPopupUI : MonoBehaviour
{
    public UICamera rootCamera; // 最上段カメラ
    public UILabel m1_cntText;
    public UILabel m2_cntText;
    public UILabel m3_cntText;
    public GameObject[] uiLabelLockTextArr;
    public UITexture[] uiTextureImgArr;
    public UILabel[] uiLabelTitleArr;
    public UILabel[] uiLabelSubTitleArr;
    public UILabel[] uiLabelLevelInfoArr;
    public GameObject[] modeSlots;
    /// <summary>
    /// Filled by LoadEventData: indices 0, 1 and 2 hold the stage ids of the easy, normal and hard
    /// slots, read by ClickEasy, ClickNormal and ClickHard.
    /// </summary>
    public int[] stageIndexArr;
    public GameObject disabled; // 無効状態の表示

    // *_cnt 残りの挑戦回数　*_maxCnt 最大挑戦回数
    private int easy_cnt;
    private int easy_maxCnt;
    private int normal_cnt;
    private int normal_maxCnt;
    private int hard_cnt;
    private int hard_maxCnt;

    /// <summary>
    /// Last "enabled" value from the server; it stays true until a response says otherwise.
    /// </summary>
    private bool pEnabled = true;

    void Start()
    {
        LoadEventData(90103);
        UpdatePlayCountUI();
    }

    private void UpdatePlayCountUI()
    {
        // With 2 plays left of 5 this gives "[FFFF00]2[-] / 5": the remaining count in yellow NGUI
        // color markup and the maximum in the default color.
        m1_cntText.text = "[FFFF00]" + easy_cnt  + "[-] / " + easy_maxCnt;
        m2_cntText.text = "[FFFF00]" + normal_cnt + "[-] / " + normal_maxCnt;
        m3_cntText.text = "[FFFF00]" + hard_cnt + "[-] / " + hard_maxCnt;
    }

    private void OnEnable()
    {
        string url = "geteventdungeongateinfo?sid=" + FriendManager.instance.myData.sid;
        WWWUtil.instance.Get(url, gameObject, "onSuccess", "LoadTitle", true, true);
    }

    private void LoadEventData(int stage)
    {
        TextAsset ta = AssetBundleLoader.Load("text/popup/" + stage + ".txt", typeof(TextAsset)) as TextAsset;
        int stageCount = 0;
        // 0->初級 1->中級 2->上級
        stageIndexArr = new int[3];
        // Walks the token stream, and each ObjectEnd moves to the next slot, so every property
        // read is written to the arrays at the current slot index. For example, a "title" inside
        // the second object fills uiLabelTitleArr[1].
        JsonReader reader = new JsonReader(ta.text);
        while (reader.Read())
        {
            if ("ObjectStart" == reader.Token.ToString())
            {
                if (stageCount > 2) // 3つを超えたら終了
                {
                    break;
                }
            }
            else if ("ObjectEnd" == reader.Token.ToString()) // ステージ1つ分の終わり
            {
                stageCount++;
            }
            else if ("ArrayEnd" == reader.Token.ToString())
            {
                break;
            }
            else if ("PropertyName" == reader.Token.ToString())
            {
                if (JsonUtil.IsPropertyName(reader, "stage"))
                {
                    stageIndexArr[stageCount] = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "title"))
                {
                    uiLabelTitleArr[stageCount].text = Localization.Localize(JsonUtil.GetValue(reader));
                }
                else if (JsonUtil.IsPropertyName(reader, "sub"))
                {
                    uiLabelSubTitleArr[stageCount].text = Localization.Localize(JsonUtil.GetValue(reader));
                }
                else if (JsonUtil.IsPropertyName(reader, "levelinfo"))
                {
                    uiLabelLevelInfoArr[stageCount].text = Localization.Localize(JsonUtil.GetValue(reader));
                }
                else if (JsonUtil.IsPropertyName(reader, "img"))
                {
                    string imgId = JsonUtil.GetValue(reader);
                    Texture texture = AssetBundleLoader.Load(imgId, typeof(Texture)) as Texture;
                    uiTextureImgArr[stageCount].mainTexture = texture;
                    // Every slot image shares the same alpha mask texture, which is loaded again
                    // for each "img" property.
                    uiTextureImgArr[stageCount].alphaTexture = AssetBundleLoader.Load("ui/event/bg_alpha.png", typeof(Texture)) as Texture;
                }
                else if (JsonUtil.IsPropertyName(reader, "hide"))
                {
                    // A "hide" value of true deactivates the slot and false activates it; a slot
                    // without the key is left as the prefab set it.
                    modeSlots[stageCount].SetActive(!JsonUtil.GetValueBoolean(reader));
                }
            }
        }
    }

    /// <summary>
    /// Reply handler named in the request from OnEnable. Each count field also toggles its slot's
    /// lock marker, which is shown when the count is zero or below.
    /// </summary>
    private void onSuccess(string text) 
    {
        JsonReader reader = new JsonReader(text);
        while (reader.Read())
        {
            if (JsonUtil.IsPropertyName(reader, "easy_max_count"))
            {
                easy_maxCnt = JsonUtil.GetValueInt(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "normal_max_count"))
            {
                normal_maxCnt = JsonUtil.GetValueInt(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "hard_max_count"))
            {
                hard_maxCnt = JsonUtil.GetValueInt(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "easy_count"))
            {
                easy_cnt = JsonUtil.GetValueInt(reader);
                uiLabelLockTextArr[0].gameObject.SetActive(easy_cnt > 0 ? false : true);
            }
            else if (JsonUtil.IsPropertyName(reader, "normal_count"))
            {
                normal_cnt = JsonUtil.GetValueInt(reader);
                uiLabelLockTextArr[1].gameObject.SetActive(normal_cnt > 0 ? false : true);
            }
            else if (JsonUtil.IsPropertyName(reader, "hard_count"))
            {
                hard_cnt = JsonUtil.GetValueInt(reader);
                uiLabelLockTextArr[2].gameObject.SetActive(hard_cnt > 0 ? false : true);
            }
            else if (JsonUtil.IsPropertyName(reader, "enabled"))
            {
                // If "enabled" comes after the count fields, SetState shows the lock texts from
                // the counts already read when enabled.
                pEnabled = JsonUtil.GetValueBoolean(reader);
                
                SetState(pEnabled);
            }
        }

        // Runs after the whole reply is read, so the labels show the final counts and maxima
        // whatever order the fields arrive in.
        UpdatePlayCountUI();
    }

    private void ClickEasy()
    {
        // With no plays left the click is ignored and the popup stays open.
        if (easy_cnt == 0)
        {
            return;
        }
        SharedData.stageIndex = stageIndexArr[0];
        // The chosen difficulty's remaining count is copied into the player's data before the
        // scene switch.
        FriendManager.instance.myData.event_play_cnt = easy_cnt;
        LobbySceneBase.instance.SwitchScene(LobbyScene.Ready,false);
        gameObject.SetActive(false);
    }
    private void ClickNormal()
    {
        if (normal_cnt == 0)
        {
            return;
        }
        SharedData.stageIndex = stageIndexArr[1];
        FriendManager.instance.myData.event_play_cnt = normal_cnt;
        LobbySceneBase.instance.SwitchScene(LobbyScene.Ready, false);
        gameObject.SetActive(false);
    }
    private void ClickHard()
    {
        if (hard_cnt == 0)
        {
            return;
        }
        SharedData.stageIndex = stageIndexArr[2];
        FriendManager.instance.myData.event_play_cnt = hard_cnt;
        LobbySceneBase.instance.SwitchScene(LobbyScene.Ready, false);
        gameObject.SetActive(false);
    }

    private void SetState( bool enabled ) 
    { 
        disabled.SetActive( !enabled ); 
        m1_cntText.gameObject.SetActive(enabled);
        m2_cntText.gameObject.SetActive(enabled);
        m3_cntText.gameObject.SetActive( enabled );
        for (int i = 0; i < uiLabelLockTextArr.Length; i++)
        {
            // Indices past 2 count as zero, so any extra lock marker is shown whenever the popup
            // is enabled.
            int cnt = i == 0 ? easy_cnt : i == 1 ? normal_cnt : i == 2 ? hard_cnt : 0;
            uiLabelLockTextArr[i].gameObject.SetActive(enabled && cnt <= 0);
        }
    }

    private void Update()
    {
        // バックキーで閉じる
        if (CommonUtil.IsBackKeyPressed(gameObject))
        {
            // Only deactivates, so the next activation runs OnEnable again and refetches the
            // counts.
            gameObject.SetActive(false);
        }
    }
}
