/*
 * Parses a reward reply in JSON with LitJson. It writes coin, cash and honor into FriendManager's
 * player data and fills reward slots from the rewards1 and rewards2 arrays. Each array feeds its
 * own pair of slots, so itemSlots needs four entries when both arrays are present. The title comes
 * from the key GAMEMODE plus the numeric mode.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class PVPRewardResultPanel : MonoBehaviour
{
    #region 변수

    public UILabel titleLabel;
    public UILabel rankLabel;
    public UILabel playCountLabel;

    public PVPRewardItemSlot[] itemSlots;

    #endregion

    public void Show( string text, string rank_str, int playCount, GAME_MODE mode )
    {
        gameObject.SetActive( true );

        titleLabel.text = Localization.Localize("GAMEMODE" + (int)mode);

        // Every slot starts hidden, and only slots filled by LoadReward are reactivated through
        // SetData.
        foreach( PVPRewardItemSlot slot in itemSlots )
            slot.gameObject.SetActive( false );

        JsonReader reader = new JsonReader(text);

        // LoadReward reads from this same reader, so the loop here resumes after the array it
        // consumed.
        while (reader.Read())
        {
            if (JsonUtil.IsPropertyName(reader, "coin"))
                FriendManager.instance.myData.coin = JsonUtil.GetValueInt(reader);
            else if (JsonUtil.IsPropertyName(reader, "cash"))
                FriendManager.instance.myData.cash = JsonUtil.GetValueInt(reader);
            else if (JsonUtil.IsPropertyName(reader, "rewards1"))
            {
                LoadReward( reader, 1 );
            }
            else if (JsonUtil.IsPropertyName(reader, "rewards2"))
            {
                LoadReward( reader, 2 );
            }
            else if (JsonUtil.IsPropertyName(reader, "honor_pnt"))
				FriendManager.instance.myData.honor = JsonUtil.GetValueInt(reader);
        }

		// Dispatched after parsing, so listeners read the updated coin, cash and honor.
		SingletonMono<EventManager>.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_UPDATE));

		rankLabel.text = rank_str;
        playCountLabel.text = playCount.ToString();
        AudioManager.PlaySFX("mission_reward");
    }

    /// <summary>
    /// Reads one rewards array up to its closing bracket and collects a type and a count for each
    /// object.
    /// </summary>
    void LoadReward( JsonReader reader, int rewardIndex )
    {
        List<KeyValuePair<REWARD_TYPE, int>> rewards = new List<KeyValuePair<REWARD_TYPE, int>>();
        // Type and count are not reset between objects, so an object that lacks a field reuses the
        // previous object's value.
        REWARD_TYPE rewardType = REWARD_TYPE.NONE;
        int rewardCount = 0;

        while (reader.Read())
        {
            if (JsonUtil.IsArrayEndToken(reader))
            {
                break;
            }
            else if( JsonUtil.IsObjectEndToken( reader ) )
            {
                // Each object end records one reward, then calls UpdateNewIconByReward and
                // NMLog.SurvivalReward for it.
                rewards.Add( new KeyValuePair<REWARD_TYPE, int>( rewardType, rewardCount ) );

                CommonUtil.UpdateNewIconByReward(rewardType);

                NMLog.SurvivalReward( rewardType, rewardCount );
                continue;
            }
            else if (JsonUtil.IsPropertyToken(reader))
            {
                if (JsonUtil.IsPropertyName(reader, "ticket_type"))
                    rewardType = (REWARD_TYPE)JsonUtil.GetValueInt(reader);
                else if (JsonUtil.IsPropertyName(reader, "count"))
                    rewardCount = JsonUtil.GetValueInt(reader);
                else if (JsonUtil.IsPropertyName(reader, "add_cash"))
                {
                    // add_cash, add_coin and add_honor_pnt each set both the type and the count in
                    // one property.
                    rewardType = REWARD_TYPE.CASH;
                    rewardCount = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "add_coin"))
                {
                    rewardType = REWARD_TYPE.COIN;
                    rewardCount = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "add_honor_pnt"))
                {
                    rewardType = REWARD_TYPE.HONOR;
                    rewardCount = JsonUtil.GetValueInt(reader);
                }
                continue;
            }
        }

        // Example: rewardIndex 1 fills slots 0 and 1 and rewardIndex 2 fills slots 2 and 3.
        // Rewards past the second in an array are not shown.
        int firstIndex = ( rewardIndex - 1 ) * 2;

        for( int i = 0; i < Mathf.Min( 2, rewards.Count ); i++ )
            itemSlots[firstIndex + i].SetData( rewards[i].Key, rewards[i].Value );
    }
}
