/*
 * Holds a character's combat numbers in CSecureVar wrappers and works out their effective values
 * each time they are read. Getters combine the stored base value with buff parameters taken from
 * the linked AI's buff manager. For mobs they also apply boss-type rate data for the current game
 * mode, and for attack and defence the level's power-up rate as well. Setters store only the base
 * value. setAI must be called before the atk, def or maxhp getters are read, because they
 * dereference the AI.
 */
using UnityEngine;

public class CharacterStatus
{
	public int level;

	public float atk_delay;

	/// <summary>
	/// 동일한 처리가 필요한 PvP 게임에서 수치 조작을 막기 위해 필요.
	/// </summary>
	private NMSGSV.CSecureVar<int> hp_ = new NMSGSV.CSecureVar<int>(0);
	private NMSGSV.CSecureVar<int> atk_ = new NMSGSV.CSecureVar<int>(0);
	private NMSGSV.CSecureVar<int> def_ = new NMSGSV.CSecureVar<int>(0);
	private NMSGSV.CSecureVar<int> maxhp_ = new NMSGSV.CSecureVar<int>(0);
	private NMSGSV.CSecureVar<float> atk_speed_ = new NMSGSV.CSecureVar<float>(1);
	private NMSGSV.CSecureVar<float> move_speed_ = new NMSGSV.CSecureVar<float>(1);
	private NMSGSV.CSecureVar<float> base_move_speed_ = new NMSGSV.CSecureVar<float>(1);
	private NMSGSV.CSecureVar<float> critical_ = new NMSGSV.CSecureVar<float>(0f);
	private NMSGSV.CSecureVar<float> criticalDamage_ = new NMSGSV.CSecureVar<float>(0f);
	private NMSGSV.CSecureVar<float> dodge_ = new NMSGSV.CSecureVar<float>(0f);
	private NMSGSV.CSecureVar<float> tenacity_ = new NMSGSV.CSecureVar<float>(0f);
	private NMSGSV.CSecureVar<float> penetration_ = new NMSGSV.CSecureVar<float>(0f);

	private AI ai_;

	public void setAI(AI ai) { ai_ = ai; }
	public int atk
	{
		get {
			// Every buff term is a fraction of the base: base 100 with Buff_Atk 0.3 and Debuff_All
			// 0.1 gives 100 - 10 + 30 = 120 for a player.
			float atkDeBuf = atk_.Get()*GetBuffParam(BuffType.Debuff_All, 1);
			// Boss_Fury adds to attack through param1 and to attack speed through param2.
			float atkBuf = atk_.Get()*(GetBuffParam(BuffType.Buff_Atk, 1) + GetBuffParam(BuffType.Boss_Fury, 1));
			float atkDebuf = atk_.Get()*GetBuffParam(BuffType.Debuff_Atk, 1);
			
			float bloodlust = 0.0f;
			if (IsBuffExist(BuffType.BloodLust))
			{
				bloodlust = atk_.Get() * 0.2f;
			}

			float multiplier = 1.0f;
			float multiplier_UP = 1.0f;
			if (ai_.IsMob())
			{
				var rate = CharacterDataManager.GetBossRateData(ai_.data.bossType, SharedData.GetGameMode());
				multiplier *= rate.atk;
				// Power-up adds to 1 rather than multiplying, so a power-up rate of 0.2 scales mob
				// attack by 1.2 on top of the boss rate.
				multiplier_UP += LevelManager.instance.GetPowerUpRate();
			}

			return CommonUtil.RoundToInt((atk_.Get() - atkDeBuf + atkBuf - atkDebuf + bloodlust) * multiplier * multiplier_UP);
		}
		set {
			atk_.Set(value);
		}
	}

	public int def
	{
		get {
			float defDeBuf = def_.Get()*GetBuffParam(BuffType.Debuff_All, 1);
			float defBuf = def_.Get()*(GetBuffParam(BuffType.Buff_Def, 1) + GetBuffParam(BuffType.SuperArmor, 1));
			// Holic reduces defence in the same way Debuff_Def does, by its param1.
			float defDebuf = def_.Get()*(GetBuffParam(BuffType.Debuff_Def, 1) + GetBuffParam(BuffType.Holic, 1));

			float multiplier = 1.0f;
			float multiplier_UP = 1.0f;
			if (ai_.IsMob())
			{
				var rate = CharacterDataManager.GetBossRateData(ai_.data.bossType, SharedData.GetGameMode());
				multiplier *= rate.def;
				multiplier_UP += LevelManager.instance.GetPowerUpRate();
			}
			// The result is not clamped, so debuffs that total more than the buffs plus 1 give a
			// negative defence.
			return CommonUtil.RoundToInt((def_.Get() - defDeBuf + defBuf - defDebuf) * multiplier * multiplier_UP);
		}
		set {
			def_.Set(value);
		}
	}
	
	public int hp
	{
		get { return hp_.Get(); }
		set { hp_.Set(value); }
	}

	public float atk_speed
	{
		get {
			// Buff_Speed adds through param2 here but through param1 in move_speed, so one buff
			// can scale the two speeds differently.
			float atkSpeedBuf = atk_speed_.Get() * (GetBuffParam(BuffType.Buff_AtkSpeed, 1) + GetBuffParam(BuffType.Boss_Fury, 2) + GetBuffParam(BuffType.Buff_Speed, 2));
			float atkSpeedDebuf = atk_speed_.Get() * (GetBuffParam(BuffType.Debuff_AtkSpeed, 1) + GetBuffParam(BuffType.Debuff_Speed, 2));

			float bloodlust = 0.0f;
			if( IsBuffExist(BuffType.BloodLust))
			{
				bloodlust = atk_speed_.Get() * 0.5f;
			}
			
			// Attack speed has no lower clamp, unlike move_speed.
			return (atk_speed_.Get() + atkSpeedBuf - atkSpeedDebuf + bloodlust);
		}
		set {
			atk_speed_.Set(value);
		}
	}
	
	public float move_speed
	{
		get {
			float moveSpeedBuf = move_speed_.Get() * (GetBuffParam(BuffType.Buff_MoveSpeed, 1) + GetBuffParam(BuffType.Buff_Speed, 1));
			float moveSpeedDebuf = move_speed_.Get() * (GetBuffParam(BuffType.Debuff_MoveSpeed, 1) + GetBuffParam(BuffType.Debuff_Speed, 1));
			// Only the stored multiplier is scaled by base_move_speed; buff terms scale the stored
			// multiplier alone. Base 2, multiplier 1 and Buff_MoveSpeed 0.2 give 2 + 0.2 = 2.2.
			float moveSpeed = base_move_speed * move_speed_.Get() + moveSpeedBuf - moveSpeedDebuf;

			// Clamped at zero so heavy slows stop the character instead of giving the nav agent a
			// negative speed.
			if (moveSpeed < 0.0f) moveSpeed = 0.0f;
			return moveSpeed;
		}
		set {
			move_speed_.Set(value);
		}
	}

	public float base_move_speed
	{
		get { return base_move_speed_.Get(); }
		set { base_move_speed_.Set(value); }
	}

	public int maxhp
	{
		get{
			float multiplier = 1.0f;

			if (ai_.IsMob())
			{
				var rate = CharacterDataManager.GetBossRateData(ai_.data.bossType, SharedData.GetGameMode());
				// Max HP gets only the boss-type rate and no power-up, unlike atk and def.
				multiplier *= rate.hp;
			}

			return CommonUtil.RoundToInt(maxhp_.Get() * multiplier);
		}
		set{
			maxhp_.Set(value);
		}
	}

	public float critical
	{
		get{
			// BloodLust overrides the stored value with 100, presumably on a percentage scale.
			if (IsBuffExist(BuffType.BloodLust))
			{
				return 100.0f;
			}

			return critical_.Get();
		}
		set{
			critical_.Set(value);
		}
	}
	public float criticalDamage
	{
		get{ return criticalDamage_.Get(); }
		set{ criticalDamage_.Set(value); }
	}
	public float dodge
	{
		get{ return dodge_.Get(); }
		set{ dodge_.Set(value); }
	}
	public float tenacity
	{
		get{ return tenacity_.Get(); }
		set{ tenacity_.Set(value); }
	}
	public float penetration
	{
		get{ return penetration_.Get(); }
		set{ penetration_.Set(value); }
	}

	/// <summary>
	/// Returns 0 when there is no buff manager or the buff is absent, so missing buffs add nothing
	/// to the formulas. Any param other than 1 reads param2.
	/// </summary>
	private float GetBuffParam(BuffType buffType, int param = 1)
	{
		if (ai_._buffManager != null)
		{
			BuffData buffData = ai_._buffManager.GetBuffData(buffType);
			
			if (buffData == null)
				return 0;

			if (param == 1)
				return buffData.param1;
			else
				return buffData.param2;
		}
		return 0;
	}

	private bool IsBuffExist(BuffType buffType)
	{
		if (ai_._buffManager != null)
		{
			return ai_._buffManager.IsExist(buffType);
		}
		return false;
	}

}
