/*
 * Plain data for one reward tier: id, required count, reward type and value.
 */
using UnityEngine;

public class EventDanoData
{
    public int id;
    public int require;
    public REWARD_TYPE reward_type;
    public int reward_value;
}
