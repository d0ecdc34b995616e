/*
 * UI event names, and the event type that carries named arguments: a sender builds one with a
 * name, fills arguments and sends it through EventManager to the listeners registered under that
 * name.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A UI event with named arguments; a name that was not added reads as null.
/// </summary>
public class CustomEventObj : CustomEvent
{
	/// <summary>
	/// EventManager matches these strings exactly, so each value must stay distinct from the
	/// others.
	/// </summary>
	public const string UI_UPDATE = "UI_UPDATE";
	/// <summary>
	/// EnchantMain's handler casts arguments["data"] to CharacterData, so senders must add that
	/// key.
	/// </summary>
	public const string UI_CLICK_CHARACTER = "UI_CLICK_CHARACTER";
	public const string UI_ENCHANT_RESULT = "UI_ENCHANT_RESULT";
	public const string UI_EQUIP = "UI_EQUIP";
	public const string UI_FRIEND_TAP_NEW = "UI_FRIEND_TAP_NEW";
	public const string UI_GAME_MODE = "UI_GAME_MODE";
	public const string UI_MISSION_NEW_UPDATE = "UI_MISSION_NEW_UPDATE";
	public const string UI_MSG_NEW_UPDATE = "UI_MSG_NEW_UPDATE";
	public const string UI_OPEN_FRIEND_TAB = "UI_OPEN_FRIEND_TAB";
	public const string UI_OPEN_HISTORY_TAB = "UI_OPEN_HISTORY_TAB";
	public const string UI_OPEN_SHOP = "UI_OPEN_SHOP";
	public const string UI_PARTY_CHANGED = "UI_PARTY_CHANGED";
	public const string UI_RANDOM_LEVELUP = "UI_RANDOM_LEVELUP";
	public const string UI_REPOSITION_CHARACTERLIST = "UI_REPOSITION_CHARACTERLIST";
	public const string UI_SELECT_CHARACTER_SLOT = "UI_SELECT_CHARACTER_SLOT";
	public const string UI_SELECT_HISTORY_SLOT = "UI_SELECT_HISTORY_SLOT";
	public const string UI_SELECT_ONESHOT_ITEM = "UI_SELECT_ONESHOT_ITEM";
	public const string UI_SELL_CHARACTER = "UI_SELL_CHARACTER";
	public const string UI_SHOP_BUY_KEY = "UI_SHOP_BUY_KEY";
	public const string UI_SLOT_START_DRAG_CHARACTER = "UI_SLOT_START_DRAG_CHARACTER";
	public const string UI_SLOT_STOP_DRAG_CHARACTER = "UI_SLOT_STOP_DRAG_CHARACTER";

	/// <summary>
	/// An untyped Hashtable: readers cast the values, so a wrong type fails only when read.
	/// </summary>
	public Hashtable arguments = new Hashtable();

	/// <summary>
	/// The name becomes CustomEvent.type.
	/// </summary>
	public CustomEventObj(string type) : base(type)
	{
	}
}
