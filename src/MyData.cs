/*
 * Holds the local player's account state: currencies, lives for several modes, stage, attendance
 * and event counters, owned characters, inventory and Dano emblem counts. Most numbers and flags
 * sit in NMSGSV.CSecureVar wrappers created in the constructor, each reached through a property
 * that calls Get and Set. coin alone changes the value on read, subtracting
 * SharedData.GetOneshotItemPrice(). Clear empties the character and inventory lists and drops the
 * emblem array, leaving every other value as it was.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyData : CustomScoreData
{
	/// <summary>
	/// data starts as a new FriendData, so it is non-null from construction; being public, it can
	/// still be replaced.
	/// </summary>
	public FriendData data;
	public string sid;
	public string nick;
	public string userid;
	private NMSGSV.CSecureVar<int> csn_;
	/// <summary>
	/// message_blocked, block_info and friendship_recv_cnt are plain fields with no wrapper.
	/// </summary>
	public bool message_blocked;
	public bool block_info;
	public int friendship_recv_cnt;
	private NMSGSV.CSecureVar<int> slot2csn_;
	private NMSGSV.CSecureVar<int> slot3csn_;
	private NMSGSV.CSecureVar<int> coin_;
	private NMSGSV.CSecureVar<int> life_;
	private NMSGSV.CSecureVar<int> cash_;
	private NMSGSV.CSecureVar<int> friendship_;
	private NMSGSV.CSecureVar<int> stage_;
	private NMSGSV.CSecureVar<int> randomitemid_;
	private NMSGSV.CSecureVar<int> pvprandomitemid_;
	private NMSGSV.CSecureVar<int> bossrandomitemid_;
	public bool enabled_gift_cash;
	public bool enabled_coupon;
	public List<CharacterData> character_list;
	public List<InventoryData> inventory_list;
	private NMSGSV.CSecureVar<long> tutorial_step_;
	private NMSGSV.CSecureVar<int> invite_cnt_;
	private NMSGSV.CSecureVar<int> max_survivor_life_;
	private NMSGSV.CSecureVar<int> survivor_life_;
	private NMSGSV.CSecureVar<int> max_pvp_life_;
	private NMSGSV.CSecureVar<int> pvp_life_;
	private NMSGSV.CSecureVar<int> max_newbiepvp_life_;
	private NMSGSV.CSecureVar<int> newbiepvp_life_;
	private NMSGSV.CSecureVar<int> boss_id_;
	private NMSGSV.CSecureVar<int> honor_;
	private NMSGSV.CSecureVar<int> max_boss_life_;
	private NMSGSV.CSecureVar<int> boss_life_;
	private NMSGSV.CSecureVar<int> attendance_cnt_;
	private NMSGSV.CSecureVar<int> attendance_new_;
	private NMSGSV.CSecureVar<int> attendance_month_;
	private NMSGSV.CSecureVar<int> buy_life_step_;
	/// <summary>
	/// lifetime_spend is a plain long, unlike the wrapped counters around it.
	/// </summary>
	public long lifetime_spend;
	private NMSGSV.CSecureVar<bool> available_nextday_login_reward_;
	private NMSGSV.CSecureVar<bool> available_login_reward_;
	private NMSGSV.CSecureVar<bool> available_free_life_charge_;
	private NMSGSV.CSecureVar<int> total_save_amount_;
	/// <summary>
	/// This is null until the first SetDanoEmblem and again after Clear, so reads should go through
	/// GetDanoEmblem, which handles that case.
	/// </summary>
	public NMSGSV.CSecureVar<int>[] dano_emblem_list;
	private NMSGSV.CSecureVar<int> event_stageInit_;
	private NMSGSV.CSecureVar<int> event_play_cnt_;
	private NMSGSV.CSecureVar<int> event_play_limit_;
	/// <summary>
	/// first_buy_dt, unread_msg and tap_newicon are plain fields set and read directly.
	/// </summary>
	public long first_buy_dt;
	public int unread_msg;
	public bool tap_newicon;
	public PARTY_BUFF partyBuff1;
	public PARTY_BUFF partyBuff2;
	private NMSGSV.CSecureVar<int> fortune_qty_;
	public bool isFirstBuy;
	/// <summary>
	/// Every private wrapper is created here; one left null would make its property throw
	/// NullReferenceException on first use. dano_emblem_list is the exception and is built lazily.
	/// </summary>
	public MyData()
	{
		this.data = new FriendData();
		this.csn_ = new NMSGSV.CSecureVar<int>();
		this.slot2csn_ = new NMSGSV.CSecureVar<int>();
		this.slot3csn_ = new NMSGSV.CSecureVar<int>();
		this.coin_ = new NMSGSV.CSecureVar<int>();
		this.life_ = new NMSGSV.CSecureVar<int>();
		this.cash_ = new NMSGSV.CSecureVar<int>();
		this.friendship_ = new NMSGSV.CSecureVar<int>();
		// stage starts at 10101, not zero.
		this.stage_ = new NMSGSV.CSecureVar<int>(10101);
		this.randomitemid_ = new NMSGSV.CSecureVar<int>();
		this.pvprandomitemid_ = new NMSGSV.CSecureVar<int>();
		this.bossrandomitemid_ = new NMSGSV.CSecureVar<int>();
		// Gift cash and coupons start enabled until a caller turns them off.
		this.enabled_gift_cash = true;
		this.enabled_coupon = true;
		this.character_list = new List<CharacterData>();
		this.inventory_list = new List<InventoryData>();
		this.tutorial_step_ = new NMSGSV.CSecureVar<long>(0L);
		// invite_cnt starts at -1, not zero like the other counters.
		this.invite_cnt_ = new NMSGSV.CSecureVar<int>(-1);
		this.max_survivor_life_ = new NMSGSV.CSecureVar<int>();
		this.survivor_life_ = new NMSGSV.CSecureVar<int>();
		this.max_pvp_life_ = new NMSGSV.CSecureVar<int>();
		this.pvp_life_ = new NMSGSV.CSecureVar<int>();
		this.max_newbiepvp_life_ = new NMSGSV.CSecureVar<int>();
		this.newbiepvp_life_ = new NMSGSV.CSecureVar<int>();
		this.boss_id_ = new NMSGSV.CSecureVar<int>(0);
		this.honor_ = new NMSGSV.CSecureVar<int>();
		this.max_boss_life_ = new NMSGSV.CSecureVar<int>();
		this.boss_life_ = new NMSGSV.CSecureVar<int>();
		this.attendance_cnt_ = new NMSGSV.CSecureVar<int>();
		this.attendance_new_ = new NMSGSV.CSecureVar<int>();
		this.attendance_month_ = new NMSGSV.CSecureVar<int>();
		this.buy_life_step_ = new NMSGSV.CSecureVar<int>();
		// Both login-reward flags start false explicitly.
		this.available_nextday_login_reward_ = new NMSGSV.CSecureVar<bool>(false);
		this.available_login_reward_ = new NMSGSV.CSecureVar<bool>(false);
		this.available_free_life_charge_ = new NMSGSV.CSecureVar<bool>();
		this.total_save_amount_ = new NMSGSV.CSecureVar<int>();
		this.event_stageInit_ = new NMSGSV.CSecureVar<int>();
		this.event_play_cnt_ = new NMSGSV.CSecureVar<int>();
		this.event_play_limit_ = new NMSGSV.CSecureVar<int>();
		this.fortune_qty_ = new NMSGSV.CSecureVar<int>();
	}
	/// <summary>
	/// Each property from here on passes values through unchanged, with no range check, so negative
	/// values are stored as given.
	/// </summary>
	public int csn
	{
		get
		{
			return this.csn_.Get();
		}
		set
		{
			this.csn_.Set(value);
		}
	}
	public int slot2csn
	{
		get
		{
			return this.slot2csn_.Get();
		}
		set
		{
			this.slot2csn_.Set(value);
		}
	}
	public int slot3csn
	{
		get
		{
			return this.slot3csn_.Get();
		}
		set
		{
			this.slot3csn_.Set(value);
		}
	}
	public int life
	{
		get
		{
			return this.life_.Get();
		}
		set
		{
			this.life_.Set(value);
		}
	}
	public int cash
	{
		get
		{
			return this.cash_.Get();
		}
		set
		{
			this.cash_.Set(value);
		}
	}
	public int friendship
	{
		get
		{
			return this.friendship_.Get();
		}
		set
		{
			this.friendship_.Set(value);
		}
	}
	public int stage
	{
		get
		{
			return this.stage_.Get();
		}
		set
		{
			this.stage_.Set(value);
		}
	}
	public int randomitemid
	{
		get
		{
			return this.randomitemid_.Get();
		}
		set
		{
			this.randomitemid_.Set(value);
		}
	}
	public int pvprandomitemid
	{
		get
		{
			return this.pvprandomitemid_.Get();
		}
		set
		{
			this.pvprandomitemid_.Set(value);
		}
	}
	public int bossrandomitemid
	{
		get
		{
			return this.bossrandomitemid_.Get();
		}
		set
		{
			this.bossrandomitemid_.Set(value);
		}
	}
	/// <summary>
	/// tutorial_step is the only long among these wrapped values.
	/// </summary>
	public long tutorial_step
	{
		get
		{
			return this.tutorial_step_.Get();
		}
		set
		{
			this.tutorial_step_.Set(value);
		}
	}
	public int invite_cnt
	{
		get
		{
			return this.invite_cnt_.Get();
		}
		set
		{
			this.invite_cnt_.Set(value);
		}
	}
	/// <summary>
	/// Each mode's life is paired with a separate maximum, and the two are set independently.
	/// </summary>
	public int max_survivor_life
	{
		get
		{
			return this.max_survivor_life_.Get();
		}
		set
		{
			this.max_survivor_life_.Set(value);
		}
	}
	public int survivor_life
	{
		get
		{
			return this.survivor_life_.Get();
		}
		set
		{
			this.survivor_life_.Set(value);
		}
	}
	public int max_pvp_life
	{
		get
		{
			return this.max_pvp_life_.Get();
		}
		set
		{
			this.max_pvp_life_.Set(value);
		}
	}
	public int pvp_life
	{
		get
		{
			return this.pvp_life_.Get();
		}
		set
		{
			this.pvp_life_.Set(value);
		}
	}
	public int max_newbiepvp_life
	{
		get
		{
			return this.max_newbiepvp_life_.Get();
		}
		set
		{
			this.max_newbiepvp_life_.Set(value);
		}
	}
	public int newbiepvp_life
	{
		get
		{
			return this.newbiepvp_life_.Get();
		}
		set
		{
			this.newbiepvp_life_.Set(value);
		}
	}
	/// <summary>
	/// boss_id starts at 0 and has its own life pair below.
	/// </summary>
	public int boss_id
	{
		get
		{
			return this.boss_id_.Get();
		}
		set
		{
			this.boss_id_.Set(value);
		}
	}
	public int honor
	{
		get
		{
			return this.honor_.Get();
		}
		set
		{
			this.honor_.Set(value);
		}
	}
	public int max_boss_life
	{
		get
		{
			return this.max_boss_life_.Get();
		}
		set
		{
			this.max_boss_life_.Set(value);
		}
	}
	public int boss_life
	{
		get
		{
			return this.boss_life_.Get();
		}
		set
		{
			this.boss_life_.Set(value);
		}
	}
	/// <summary>
	/// The attendance count, new flag and month are kept as three independent ints.
	/// </summary>
	public int attendance_cnt
	{
		get
		{
			return this.attendance_cnt_.Get();
		}
		set
		{
			this.attendance_cnt_.Set(value);
		}
	}
	public int attendance_new
	{
		get
		{
			return this.attendance_new_.Get();
		}
		set
		{
			this.attendance_new_.Set(value);
		}
	}
	public int attendance_month
	{
		get
		{
			return this.attendance_month_.Get();
		}
		set
		{
			this.attendance_month_.Set(value);
		}
	}
	public int buy_life_step
	{
		get
		{
			return this.buy_life_step_.Get();
		}
		set
		{
			this.buy_life_step_.Set(value);
		}
	}
	/// <summary>
	/// These flags are wrapped the same way as the numbers, through bool wrappers.
	/// </summary>
	public bool available_nextday_login_reward
	{
		get
		{
			return this.available_nextday_login_reward_.Get();
		}
		set
		{
			this.available_nextday_login_reward_.Set(value);
		}
	}
	public bool available_login_reward
	{
		get
		{
			return this.available_login_reward_.Get();
		}
		set
		{
			this.available_login_reward_.Set(value);
		}
	}
	public bool available_free_life_charge
	{
		get
		{
			return this.available_free_life_charge_.Get();
		}
		set
		{
			this.available_free_life_charge_.Set(value);
		}
	}
	public int total_save_amount
	{
		get
		{
			return this.total_save_amount_.Get();
		}
		set
		{
			this.total_save_amount_.Set(value);
		}
	}
	/// <summary>
	/// The event counters are stored independently; nothing here compares the play count with its
	/// limit.
	/// </summary>
	public int event_stageInit
	{
		get
		{
			return this.event_stageInit_.Get();
		}
		set
		{
			this.event_stageInit_.Set(value);
		}
	}
	public int event_play_cnt
	{
		get
		{
			return this.event_play_cnt_.Get();
		}
		set
		{
			this.event_play_cnt_.Set(value);
		}
	}
	public int event_play_limit
	{
		get
		{
			return this.event_play_limit_.Get();
		}
		set
		{
			this.event_play_limit_.Set(value);
		}
	}
	public int fortune_qty
	{
		get
		{
			return this.fortune_qty_.Get();
		}
		set
		{
			this.fortune_qty_.Set(value);
		}
	}
	/// <summary>
	/// A reply's field embN (emb1, emb2...) holds the count of Dano emblem N, one digit; the
	/// list is made on the first one after Clear, and an emblem never sent counts 0.
	/// </summary>
	public void SetDanoEmblem(string property, int count)
	{
		// The array is made on demand, so emblem slots never sent stay null.
		if (this.dano_emblem_list == null)
		{
			this.dano_emblem_list = new NMSGSV.CSecureVar<int>[10];
		}
		// The index comes from the property name, so "emb3" fills slot 3. Only 0 to 9 fit the
		// array; other indexes throw IndexOutOfRangeException. A repeated name replaces the
		// wrapper, so the last count wins.
		this.dano_emblem_list[CommonUtil.GetNumberFromString(property)] = new NMSGSV.CSecureVar<int>(count);
	}
	public int GetDanoEmblem(int id)
	{
		// With no array, any id returns 0 without a bounds check. With an array, an id outside 0
		// to 9 throws, and an unset slot returns 0.
		if (this.dano_emblem_list == null || this.dano_emblem_list[id] == null)
		{
			return 0;
		}
		return this.dano_emblem_list[id].Get();
	}
	public int coin
	{
		get
		{
			// Reads return the stored amount minus SharedData.GetOneshotItemPrice(), while the
			// setter stores the raw value. Set 500 with that price at 100 and coin reads 400; coin
			// -= 50 then stores 350.
			int num = this.coin_.Get() - SharedData.GetOneshotItemPrice();
			return num;
		}
		set
		{
			this.coin_.Set(value);
		}
	}
	public bool isMessageBlocked
	{
		// This is a read-only view of the public message_blocked field.
		get
		{
			return this.message_blocked;
		}
	}
	public void Clear()
	{
		// Only the two lists are emptied; the list objects stay the same, so outside references to
		// them see the change.
		this.character_list.Clear();
		this.inventory_list.Clear();
		// After this, GetDanoEmblem returns 0 for every id until the next SetDanoEmblem rebuilds
		// the array.
		this.dano_emblem_list = null;
	}
}
