/*
 * Holds one mission's definition, rewards and progress flags as plain fields. The visible property
 * reports true for every buy-accumulate event mission whatever was set, and category simply
 * exposes daily_type.
 */
using UnityEngine;

public class MissionData
{
	public int		id;
	public string	title;
	public string	desc;
	public string 	icon_sprite = string.Empty;
	public string	text_color = string.Empty;
	public int 		mission_type;
	public int 		daily_type;
	public int		reward_type;
	public int 		reward_qty;
	public int		reward_type_2;
	public int 		reward_qty_2;
	public int 		cond1;
	public int 		cond2;
	public bool 	accomplish_yn;
	public bool 	reward_yn;
	public int		acc_cnt;
	public int		required_mission_id;

	private bool 	visible_;
	public  bool	visible
	{
		get
		{
			// The stored flag is kept but ignored for event missions, so setting false on one has
			// no visible effect.
			if (is_buy_accumulate_event) return true;
			return visible_;
		}

		set
		{
			visible_ = value;
		}
	}

	public bool		updated;


	public static readonly int BUY_ACCUMULATE_EVENT_TYPE = 999; // Mission table에 mission_type으로 입력되는 999값이 BuyAccumulateEvent임.

	public bool is_buy_accumulate_event
	{
		get
		{
			return (mission_type == BUY_ACCUMULATE_EVENT_TYPE);
		}
	}

	public int category
	{
		get
		{
			return daily_type;
		}
	}
}
