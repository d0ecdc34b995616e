/*
 * Drives the dungeon screen's currency labels and holds the theme-clear reward table. Awake
 * registers this object with LobbySceneBase and in the static instance, then loads the reward
 * table from a JSON text asset. Start subscribes UpdateUI to UI_UPDATE events, OnEnable refreshes
 * the labels, and OnDestroy clears instance.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class DungeonMain : MonoBehaviour
{
    public UILabel coinLabel;
    public UILabel cashLabel;

    public static DungeonMain instance;

    /// <summary>
    /// Maps a theme number to its clear reward in gold.
    /// </summary>
    public Dictionary<int, int> themeRewardDic = new Dictionary<int, int>(); // key, gold

    private void Awake()
    {
        if (null != LobbySceneBase.instance)
            LobbySceneBase.instance.dungeonMain = gameObject;

        instance = this;

        LoadThemeClearRewardData();
    }

    private void Start()
    {
        SingletonMono<EventManager>.Instance.addEventListener(CustomEventObj.UI_UPDATE, gameObject, "UpdateUI");
    }

    private void OnEnable()
    {
        UpdateUI();
    }

    private void OnDisable()
    {
        
    }

    private void OnDestroy()
    {
        instance = null;
    }

    private void UpdateUI()
    {
        MyData myData = FriendManager.instance.myData;

        // A negative cash value is shown as "-" rather than a number.
        if (myData.cash >= 0)
            cashLabel.text = CommonUtil.GetNumFromLanguage(myData.cash);
        else
            cashLabel.text = "-";

        coinLabel.text = CommonUtil.GetNumFromLanguage(myData.coin);

    }

    /// <summary>
    /// Reads the reward JSON object by object. Each object resets theme and reward at its start and
    /// is added at its end only when theme is not 0. A missing asset leaves the table empty, and a
    /// repeated theme makes Dictionary.Add throw.
    /// </summary>
    private void LoadThemeClearRewardData()
    {
        themeRewardDic.Clear();

        TextAsset dataAsset = AssetBundleLoader.Load("text/data/themeClearReward.txt", typeof(TextAsset)) as TextAsset;
        if (dataAsset == null)
            return;

        int theme = 0;
        int reward = 0;

        JsonReader reader = new JsonReader(dataAsset.text);
        while (reader.Read())
        {
            if (JsonUtil.IsObjectEndToken(reader))
            {
                if( theme != 0 )
                    themeRewardDic.Add(theme, reward);
            }
            else if (JsonToken.ObjectStart == reader.Token )
            {
                theme = 0;
                reward = 0;
            }
            else if (JsonUtil.IsPropertyToken(reader))
            {
                if (JsonUtil.IsPropertyName(reader, "theme"))
                    theme = JsonUtil.GetValueInt(reader);
                else if (JsonUtil.IsPropertyName(reader, "reward"))
                    reward = JsonUtil.GetValueInt(reader);
            }
        }
    }

    /// <summary>
    /// Returns 0 for any theme not in the table.
    /// </summary>
    public int GetThemeClearReward(int theme)
    {
        if (themeRewardDic.ContainsKey(theme) == false)
            return 0;

        return themeRewardDic[theme];
    }
}
