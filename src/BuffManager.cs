/*
 * Tracks the timed status effects on one unit in a table keyed by type, so each type holds at most
 * one entry. AddBuff stores a clone of the incoming data and calls OnAddBuff, which sends effect
 * signals and starts coroutines for damage or healing over time. Update counts each entry's time
 * down every frame and, at zero, removes it and calls OnRemoveBuff to stop its signals. Several
 * types share one visual signal, so the start and stop checks look at the other types that use it.
 * Removals are gathered in removeList_ first and applied only after the enumeration ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Start creates bufTable_; until it has run, the query methods return null or false.
/// </summary>
public class BuffManager : MonoBehaviour
{
	private AI ai_;
	private NavMeshAgent navAgent_;//이동중인 유닛이 이동정지에 걸렸을경우 이동하지 않도록 하기 위해
	/// <summary>
	/// Keyed by type, so a second buff of the same type replaces the first instead of stacking. The
	/// values are clones owned by this component, and their time field is counted down in place.
	/// </summary>
	private Dictionary<BuffType, BuffData> bufTable_;
	
	/// <summary>
	/// Static, so every BuffManager shares one scratch list. Each method that fills it clears it
	/// again before returning.
	/// </summary>
	private static List<BuffType> removeList_ = new List<BuffType>();
	
	void Start () 
	{
		ai_ = GetComponent<AI>();
		// The agent is read from the parent object, so this component must sit on a child of the
		// moving unit.
		navAgent_ = transform.parent.gameObject.GetComponent<NavMeshAgent>();
		bufTable_ = new Dictionary<BuffType, BuffData>();
	}
	
	void OnDestroy()
	{
		// Because the list is static, this also empties it for every other instance.
		removeList_.Clear();
	}
	
	void Update ()
	{
		//timer제어
		var enumcht = bufTable_.GetEnumerator();
		while(enumcht.MoveNext())
		{
			// BuffData is a reference type, so this lowers the stored clone. Changing a value's
			// field leaves the dictionary's keys alone, so the enumerator stays valid. Example:
			// time 3 at 60 fps reaches zero after about 180 frames.
			enumcht.Current.Value.time -= Time.deltaTime;
			if(enumcht.Current.Value.time <= 0f)
			{
				removeList_.Add(enumcht.Current.Value.type);
			}
		}
		
		// Each entry leaves the table before its OnRemoveBuff runs, so the shared-signal checks
		// there see only the buffs that remain.
		for(int i=0; i<removeList_.Count; i++)
		{
			bufTable_.Remove(removeList_[i]);
			OnRemoveBuff(removeList_[i]);
		}
		
		removeList_.Clear();
	}
	
	/// <summary>
	/// Returns the stored objects whose maintainTag is set, not copies. It returns null before
	/// Start and an empty array when no entry qualifies.
	/// </summary>
	public BuffData[] GetMainTainBuff()
	{
		if (null == bufTable_)
		{
			return null;
		}
		
		List<BuffData> pList = new List<BuffData>();
		var enumcht = bufTable_.GetEnumerator();
		while(enumcht.MoveNext())
		{
			if (enumcht.Current.Value.maintainTag)
			{
				pList.Add(enumcht.Current.Value);
			}
		}
		
		return pList.ToArray();
	}

	//buff추가
	public void AddBuff(BuffData[] buffList, bool isTag=false)
	{
		// Applies each entry with no hit data, so no battle-log add record is written. DoubleScore
		// entries are skipped on this path.
		if(buffList == null) return;
		
		for(int i=0; i<buffList.Length; i++)
		{
			if(buffList[i].type != BuffType.DoubleScore)
			{
				AddBuff(buffList[i], null, isTag);
			}
		}
	}
	
	/// <summary>
	/// Steps run in this order: reject None, reject harmful types while Cleanse is active, log,
	/// halt movement, then insert or refresh the entry and call OnAddBuff. A repeated Heal whose
	/// tick equals its time is handled as an instant heal and returns early.
	/// </summary>
	public void AddBuff(BuffData buffData, HitData hitData, bool isTag=false)
	{
		if(buffData.type == BuffType.None) return;
		
		// IsSelf splits beneficial types from harmful ones. While Cleanse is in the table, any
		// type it reports false for is dropped before logging or any change to movement.
		if(IsExist(BuffType.Cleanse) && !IsSelf(buffData.type))	return;	//해주 버프가 다이면 debuff안들어감
		
		//BattleLog
		if(hitData != null)//passive skill일경우가 있음.
		{
			BattleLogManager.AddBuff(ai_.GetPVPPlayerIndex(), hitData.ai.GetPVPPlayerIndex(), hitData.skillIndex);																
		}

		// Every accepted buff stops the agent and clears its path, beneficial ones included. The
		// checks skip this when the root object is inactive or the agent is missing or disabled.
		if(ai_.GetRootGameObject().activeSelf && null != navAgent_ && navAgent_.enabled)
		{
			navAgent_.Stop();
			navAgent_.ResetPath();
		}

		bool bExtended = false;
		// An existing entry is replaced by a fresh clone, so its remaining time is reset to the
		// new value rather than added to.
		if(IsExist(buffData.type))
		{
			// heal은 확장되도 스킬 사라지기전에 지속해서 붙음.
			if(buffData.type == BuffType.Heal && buffData.tick == buffData.time)
			{
				//hp업데이트
				int nDamage = ai_.AddHP(buffData.param1);
				
				//tag HP도 증가시키기. 
				if (buffData.maintainTag && GameMode.PvP != SharedData.GetGameMode() && ai_.IsMyPlayer())
				{
					// Heals deck slots 0 and 1 by the same param1 and stores each new HP in
					// SharedData. It passes param1/100 to the tag HP bar; for example, param1 50
					// gives 0.5.
					for (int i=0; i<2; ++i)
					{
						AI partyAI = LevelManager.instance.GetDeckPlayerAI(i);
						if (null == partyAI)
						{
							continue;
						}
						
						nDamage = partyAI.AddHP(buffData.param1);
						SharedData.UpdatePartyHP(i, partyAI.status.hp);
						LevelUIManager.instance.AddTagHPbar(i,buffData.param1/100f);
					}
				}
				
				// Leaves the stored Heal entry untouched, so its remaining time and the running
				// Heal coroutine carry on unchanged.
				return;
			}
			
			// The old entry is removed first because Dictionary.Add throws on an existing key.
			bufTable_.Remove(buffData.type);
			bufTable_.Add(buffData.type, buffData.Clone() as BuffData);
			
			bExtended = true;
		}
		else
		{
			bufTable_.Add(buffData.type, buffData.Clone() as BuffData);
			bExtended = false;
		}
		
		//particle 재생.
		OnAddBuff(buffData.type, bExtended, isTag);
	}

	//모든 buff제거.
	public void ClearAllBuff()
	{
		if (null == bufTable_)
		{
			return;
		}
		
		var clone = bufTable_.GetEnumerator();
		while(clone.MoveNext())
		{
			// Stop signals go out after the table is emptied, so the shared-effect
			// checks in OnRemoveBuff see no other buff as present.
			removeList_.Add(clone.Current.Value.type);
		}
		bufTable_.Clear();
		for(int i=0; i<removeList_.Count; i++)
		{
			OnRemoveBuff(removeList_[i]);
		}
		removeList_.Clear();
	}
	
	public bool IsExist(BuffType type)
	{
		if (null == bufTable_)
		{
			return false;
		}
		return bufTable_.ContainsKey(type);
	}
	
	public BuffData GetBuffData(BuffType type)
	{
		if (null == bufTable_)
		{
			return null;
		}
		
		if(!IsExist(type))	return null;
		
		return bufTable_[type];
	}
	
	public List<BuffData> GetBuffList()
	{
		List<BuffData> listBuffData = new List<BuffData>();
		
		var clone = bufTable_.GetEnumerator();
		while(clone.MoveNext())
		{
			listBuffData.Add(clone.Current.Value);
		}
		
		return listBuffData;
	}
	
	
	/// <summary>
	/// Runs after the entry is already in the table. isTag suppresses the floating _txt indicator
	/// signals, and bExtended keeps a refresh from restarting the main effect or starting a second
	/// coroutine.
	/// </summary>
	private void OnAddBuff(BuffType type, bool bExtended, bool isTag=false)
	{
		switch(type)
		{
		case BuffType.Stun:						//기절
		{
			// This pattern holds for most cases: the indicator is sent on every add or refresh
			// unless isTag is set, and the main effect only on the first add.
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("stun_txt");//인디케이터
			if(!bExtended)	ai_._aniCtrl.SendEffectSignal("stun");
		}
		break;
		case BuffType.Bleed:						//출혈
		{
			// Bleed, Burn and Poison send no indicator; on the first add they start an HP-loss
			// coroutine named after the type.
			if(!bExtended)
			{
				ai_._aniCtrl.SendEffectSignal("bleed");
				StartCoroutine("Bleed");
			}
		}
		break;
		case BuffType.Heal:
		{
			//힐을 확장하지 않는다.
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("heal_txt");//인디케이터
			// For an existing Heal, AddBuff reaches this point only when tick differs from time,
			// and then only the indicator is sent.
			if(!bExtended)
			{
				ai_._aniCtrl.SendEffectSignal("heal");
				StartCoroutine("Heal");
			}
		}
		break;
		case BuffType.Buff_Atk:					//공격력 증가
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("buff_atk_txt");//인디케이터
			if(!bExtended)
			{
				// buff_atk is shared with BloodLust, so it is not sent again while BloodLust
				// already shows it. The move and attack speed cases below follow the same rule
				// with Buff_Speed, Debuff_Speed and BloodLust.
				if(!IsExist(BuffType.BloodLust))	ai_._aniCtrl.SendEffectSignal("buff_atk");
			}
		}
		break;
		case BuffType.Buff_Def:					//방어력 증가
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("buff_def_txt");//인디케이터
			if(!bExtended)	ai_._aniCtrl.SendEffectSignal("buff_def");
		}
		break;
		case BuffType.Buff_MoveSpeed:				//이동 속도 증가
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("buff_movespeed_txt");//인디케이터
			if(!bExtended)
			{
				if(!IsExist(BuffType.Buff_Speed))	ai_._aniCtrl.SendEffectSignal("buff_movespeed");
			}
		}
		break;

		case BuffType.Buff_AtkSpeed:				//공격 속도 증가
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("buff_atkspeed_txt");//인디케이터
			if(!bExtended)
			{
				if(!IsExist(BuffType.Buff_Speed) && !IsExist(BuffType.BloodLust)) ai_._aniCtrl.SendEffectSignal("buff_atkspeed");
			}
		}
		break;

		case BuffType.Debuff_Atk:					//공격력 감소
		{	
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("debuff_atk_txt");//인디케이터
			if(!bExtended)	ai_._aniCtrl.SendEffectSignal("debuff_atk");
		}
		break;

		case BuffType.Debuff_Def:					//방어력 감소
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("debuff_def_txt");//인디케이터
			if(!bExtended)	ai_._aniCtrl.SendEffectSignal("debuff_def");
		}
		break;

		case BuffType.Debuff_MoveSpeed:				//이동 속도 감소
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("debuff_movespeed_txt");//인디케이터
			if(!bExtended)
			{
				if(!IsExist(BuffType.Debuff_Speed))	ai_._aniCtrl.SendEffectSignal("debuff_movespeed");
			}
		}
		break;
			
		case BuffType.Debuff_AtkSpeed:				//공격 속도 감소
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("debuff_atkspeed_txt");//인디케이터
			if(!bExtended)
			{
				if(!IsExist(BuffType.Debuff_Speed)) ai_._aniCtrl.SendEffectSignal("debuff_atkspeed");
			}
		}
		break;

		case BuffType.Fright:						//공포
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("panic_txt");//인디케이터
			if(!bExtended)
			{
				ai_._aniCtrl.SendEffectSignal("panic");
				StartCoroutine("Fright");
			}
		}
		break;

		case BuffType.BloodLust:						//전투의 도취
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("bloodlust_txt");//인디케이터
			
			if(!bExtended)
			{
				// BloodLust drives three shared signals (attack, attack speed and critical). It
				// starts each one only when no other type already shows it, and OnRemoveBuff
				// mirrors these checks.
				if(!IsExist(BuffType.Buff_Atk))	ai_._aniCtrl.SendEffectSignal("buff_atk");
				if(!IsExist(BuffType.Buff_AtkSpeed) && !IsExist(BuffType.Buff_Speed))	ai_._aniCtrl.SendEffectSignal("buff_atkspeed");
				if(!IsExist(BuffType.Buff_Critical)) ai_._aniCtrl.SendEffectSignal("buff_cri");
			}
		}
		break;

		case BuffType.DoubleScore:					//점수 2배
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("doubleScore_txt");//인디케이터
			// The score-doubling flag in the battle log is set on every add, refreshes included.
			if(!bExtended)	ai_._aniCtrl.SendEffectSignal("doubleScore");
			
			//battleLog점수 2배 저장
			BattleLogManager.DoubleScore(true);
		}
		break;

		case BuffType.Invincible:					//무적
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("invincible_txt");//인디케이터
			if(!bExtended)	ai_._aniCtrl.SendEffectSignal("invincible");
		}
		break;

		case BuffType.Freeze:						//빙결
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("freeze_txt");//인디케이터
			if(!bExtended)
			{
				ai_._aniCtrl.SendEffectSignal("freeze");
				StartCoroutine("Freeze");
			}
		}
		break;

		case BuffType.Snare:						//속박
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("snare_txt");//인디케이터
			if(!bExtended)	ai_._aniCtrl.SendEffectSignal("snare");
		}
		break;

		case BuffType.Reflection:					//데미지 반사
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("reflection_txt");//인디케이터
			if(!bExtended)	ai_._aniCtrl.SendEffectSignal("reflection");
		}
		break;

		case BuffType.Web:							//거미줄
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("web_txt");//인디케이터
			if(!bExtended)	ai_._aniCtrl.SendEffectSignal("web");
		}
		break;

		case BuffType.Burn:							//화상
		{
			if(!bExtended)
			{
				ai_._aniCtrl.SendEffectSignal("burn");
				StartCoroutine("Burn");			
			}
		}
		break;

		case BuffType.Poison:						//독
		{
			if(!bExtended)
			{
				ai_._aniCtrl.SendEffectSignal("poison");
				StartCoroutine("Poison");			
			}
		}
		break;

		case BuffType.Holic:						//중독된 자
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("holic_txt");//인디케이터
			if(!bExtended)	ai_._aniCtrl.SendEffectSignal("holic");
		}
		break;

		case BuffType.Dodge:						//회피
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("dodge_txt");//인디케이터
			if(!bExtended)	ai_._aniCtrl.SendEffectSignal("dodge");
		}
		break;

		case BuffType.Blind:						//실명
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("blind_txt");//인디케이터
			if(!bExtended)	ai_._aniCtrl.SendEffectSignal("blind");
		}
		break;
		
		case BuffType.Cleanse:						//해주
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("cleanse_txt");//인디케이터
			if(!bExtended)	ai_._aniCtrl.SendEffectSignal("cleanse");
			
			// Cleanse is itself a beneficial type, so RemoveBuff(false) strips every harmful entry
			// and leaves Cleanse in place. AddBuff then keeps new harmful types out while it
			// lasts.
			RemoveBuff(false);
		}
		break;
		
		case BuffType.Cancel:						//폐주
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("cancel_txt");//인디케이터
			if(!bExtended)	ai_._aniCtrl.SendEffectSignal("cancel");
			
			// Cancel is not in IsSelf's list, so RemoveBuff(true) strips every beneficial entry
			// while Cancel itself stays.
			RemoveBuff(true);
		}
		break;
		// Vampire sends no signal on add or on remove.
		case BuffType.Vampire:						//흡혈
			break;
		
		case BuffType.SuperArmor:					//슈퍼 아머
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("superarmor_txt");//인디케이터
			if(!bExtended)	ai_._aniCtrl.SendEffectSignal("superarmor");
		}
		break;
		
		case BuffType.Boss_ProjReduceDamage:		//투사체 감뎀
		{
			// This type has no _txt indicator, so isTag has no effect here.
			if(!bExtended)	ai_._aniCtrl.SendEffectSignal("projReduce");//인디케이터			
		}
		break;
		
		case BuffType.Buff_Speed:					//속도 증가
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("buff_speed_txt");//인디케이터
			if(!bExtended)
			{
				// Buff_Speed covers both the move-speed and attack-speed signals, each skipped
				// when another type already shows it.
				if(!IsExist(BuffType.Buff_MoveSpeed))	ai_._aniCtrl.SendEffectSignal("buff_movespeed");
				if(!IsExist(BuffType.Buff_AtkSpeed) && !IsExist(BuffType.BloodLust)) ai_._aniCtrl.SendEffectSignal("buff_atkspeed");
			}
		}
		break;
		
		case BuffType.Debuff_Speed:					//감속
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("debuff_speed_txt");//인디케이터
			if(!bExtended)
			{
				if(!IsExist(BuffType.Debuff_MoveSpeed))	ai_._aniCtrl.SendEffectSignal("debuff_movespeed");
				if(!IsExist(BuffType.Debuff_AtkSpeed))	ai_._aniCtrl.SendEffectSignal("debuff_atkspeed");
			}
		}
		break;
		
		case BuffType.Silence:						//침묵
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("silence_txt");//인디케이터
			if(!bExtended)	ai_._aniCtrl.SendEffectSignal("silence");
		}
		break;
		
		case BuffType.Buff_Critical:				//크리티컬 강화
		{
			if(!isTag)	ai_._aniCtrl.SendEffectSignal("buff_cri_txt");//인디케이터
			if(!bExtended)
			{
				if(!IsExist(BuffType.BloodLust)) ai_._aniCtrl.SendEffectSignal("buff_cri");
			}
		}
		break;
		}
	}
	
	/// <summary>
	/// Called after the type has left the table. It logs the removal, then stops the type's signal,
	/// and a shared signal stops only when no remaining type uses it. Example: when Buff_Speed is
	/// removed while Buff_MoveSpeed remains, buff_movespeed keeps running, and buff_atkspeed stops
	/// unless Buff_AtkSpeed or BloodLust is present.
	/// </summary>
	private void OnRemoveBuff(BuffType type)
	{		
		BattleLogManager.RemoveBuff(ai_.GetPVPPlayerIndex(), (int)type);
		
		switch(type)
		{
		case BuffType.Stun:						//기절
		{
			ai_._aniCtrl.SendEffectStopSignal("stun");
		}
		break;
		
		case BuffType.Buff_Atk:					//공격력 증가
		{
			if(!IsExist(BuffType.BloodLust))	ai_._aniCtrl.SendEffectStopSignal("buff_atk");
		}
		break;

		case BuffType.Buff_Def:					//방어력 증가
		{
			ai_._aniCtrl.SendEffectStopSignal("buff_def");
		}
		break;

		case BuffType.Buff_MoveSpeed:				//이동 속도 증가
		{
			if(!IsExist(BuffType.Buff_Speed))	ai_._aniCtrl.SendEffectStopSignal("buff_movespeed");
		}
		break;

		case BuffType.Buff_AtkSpeed:				//공격 속도 증가
		{
			if(!IsExist(BuffType.Buff_Speed) && !IsExist(BuffType.BloodLust))	ai_._aniCtrl.SendEffectStopSignal("buff_atkspeed");
		}
		break;

		case BuffType.Debuff_AtkSpeed:				//공격 속도 감소
		{
			if(!IsExist(BuffType.Debuff_Speed)) ai_._aniCtrl.SendEffectStopSignal("debuff_atkspeed");
		}
		break;

		case BuffType.Debuff_Atk:					//공격력 감소
		{	
			ai_._aniCtrl.SendEffectStopSignal("debuff_atk");
		}
		break;

		case BuffType.Debuff_Def:					//방어력 감소
		{
			ai_._aniCtrl.SendEffectStopSignal("debuff_def");
		}
		break;

		case BuffType.Debuff_MoveSpeed:				//이동 속도 감소
		{
			if(!IsExist(BuffType.Debuff_Speed))	ai_._aniCtrl.SendEffectStopSignal("debuff_movespeed");
		}
		break;

		case BuffType.Fright:						//공포
		{
			ai_._aniCtrl.SendEffectStopSignal("panic");
		}
		break;

		case BuffType.BloodLust:						//전투의 도취
		{
			if(!IsExist(BuffType.Buff_Atk))	ai_._aniCtrl.SendEffectStopSignal("buff_atk");
			if(!IsExist(BuffType.Buff_AtkSpeed) && !IsExist(BuffType.Buff_Speed)) ai_._aniCtrl.SendEffectStopSignal("buff_atkspeed");
			if(!IsExist(BuffType.Buff_Critical)) ai_._aniCtrl.SendEffectStopSignal("buff_cri");
		}
		break;

		case BuffType.DoubleScore:					//점수 2배
		{
			ai_._aniCtrl.SendEffectStopSignal("doubleScore");			
			//battleLog점수 2배 저장
			BattleLogManager.DoubleScore(false);
		}
		break;

		case BuffType.Invincible:					//무적
		{
			ai_._aniCtrl.SendEffectStopSignal("invincible");
		}
		break;

		case BuffType.Freeze:						//빙결
		{
			ai_._aniCtrl.SendEffectStopSignal("freeze");
		}
		break;

		case BuffType.Snare:						//속박
		{
			ai_._aniCtrl.SendEffectStopSignal("snare");
		}
		break;

		case BuffType.Reflection:					//데미지 반사
		{
			ai_._aniCtrl.SendEffectStopSignal("reflection");
		}
		break;

		case BuffType.Web:							//거미줄
		{
			ai_._aniCtrl.SendEffectStopSignal("web");
		}
		break;

		case BuffType.Bleed:						//출혈
		{
			ai_._aniCtrl.SendEffectStopSignal("bleed");
		}
		break;

		case BuffType.Burn:							//화상
		{
			ai_._aniCtrl.SendEffectStopSignal("burn");
		}
		break;

		case BuffType.Poison:						//독
		{
			ai_._aniCtrl.SendEffectStopSignal("poison");
		}
		break;

		case BuffType.Holic:						//중독된 자
		{
			ai_._aniCtrl.SendEffectStopSignal("holic");
		}
		break;

		case BuffType.Dodge:						//회피
		{
			ai_._aniCtrl.SendEffectStopSignal("dodge");
		}
		break;

		case BuffType.Blind:						//실명
		{
			ai_._aniCtrl.SendEffectStopSignal("blind");
		}
		break;
		
		case BuffType.Cleanse:						//해주
		{
			ai_._aniCtrl.SendEffectStopSignal("cleanse");
		}
		break;
		
		case BuffType.Cancel:						//폐주
		{
			ai_._aniCtrl.SendEffectStopSignal("cancel");
		}
		break;
		
		case BuffType.Vampire:						//흡혈
			break;
		
		case BuffType.SuperArmor:					//슈퍼 아머
		{
			ai_._aniCtrl.SendEffectStopSignal("superarmor");
		}
		break;
		
		case BuffType.Boss_ProjReduceDamage:		//투사체 감뎀
		{
			ai_._aniCtrl.SendEffectStopSignal("projReduce");			
		}
		break;
		
		case BuffType.Buff_Speed:					//속도 증가
		{
			if(!IsExist(BuffType.Buff_MoveSpeed))	ai_._aniCtrl.SendEffectStopSignal("buff_movespeed");
			if(!IsExist(BuffType.Buff_AtkSpeed) && !IsExist(BuffType.BloodLust))	ai_._aniCtrl.SendEffectStopSignal("buff_atkspeed");
		}
		break;
		
		case BuffType.Debuff_Speed:					//감속
		{
			if(!IsExist(BuffType.Debuff_MoveSpeed))	ai_._aniCtrl.SendEffectStopSignal("debuff_movespeed");
			if(!IsExist(BuffType.Debuff_AtkSpeed))	ai_._aniCtrl.SendEffectStopSignal("debuff_atkspeed");
		}
		break;
		
		case BuffType.Silence:						//침묵
		{
			ai_._aniCtrl.SendEffectStopSignal("silence");
		}
		break;
		
		case BuffType.Buff_Critical:				//크리티컬 강화
		{
 			if(!IsExist(BuffType.BloodLust)) ai_._aniCtrl.SendEffectStopSignal("buff_cri");
		}
		break;
		}
		
		// These four stop signals go out on every removal, whatever the type.
		ai_._aniCtrl.SendEffectStopSignal("bigHeal_txt");
		ai_._aniCtrl.SendEffectStopSignal("bigHeal");
		
		ai_._aniCtrl.SendEffectStopSignal("humanBomb_txt");
		ai_._aniCtrl.SendEffectStopSignal("humanBomb");
	}
	
	/// <summary>
	/// Selects entries by comparing IsSelf with isSelfBuff: true strips beneficial entries and
	/// false strips harmful ones. Each is removed from the table before its OnRemoveBuff runs.
	/// </summary>
	private void RemoveBuff(bool isSelfBuff)
	{
		if (null == bufTable_)
		{
			return;
		}
		
		var clone = bufTable_.GetEnumerator();
		while(clone.MoveNext())
		{
			if(IsSelf(clone.Current.Value.type) == isSelfBuff)
			{	//함수 종료 시 버퍼수정됨. 맨 처음 호출구문에서 버퍼 수정에 의한 Exception방지.
				removeList_.Add(clone.Current.Value.type);
			}
		}
		
		for(int i=0; i<removeList_.Count; i++)
		{
			bufTable_.Remove(removeList_[i]);
			OnRemoveBuff(removeList_[i]);
		}
		
		removeList_.Clear();
	}
	
	/// <summary>
	/// Returns true at the first harmful entry, and false for an empty table or before Start.
	/// </summary>
	public bool HasDebuff()
	{
		if (null == bufTable_)
		{
			return false;
		}
		
		var clone = bufTable_.GetEnumerator();
		while(clone.MoveNext())
		{
			if(!IsSelf(clone.Current.Value.type))	return true;
		}

		return false;
	}
	
	/// <summary>
	/// Returns true at the first beneficial entry, and false for an empty table or before Start.
	/// </summary>
	public bool HasBuff()
	{
		if (null == bufTable_)
		{
			return false;
		}
		
		var clone = bufTable_.GetEnumerator();
		while(clone.MoveNext())
		{
			if(IsSelf(clone.Current.Value.type))	return true;
		}

		return false;
	}
	
	//회복
	IEnumerator Heal()
	{
		// Re-reads the entry on each pass, so a refreshed Heal's param1 and tick apply from the
		// next pass on. The first heal lands as soon as the coroutine starts, then one follows
		// every tick seconds until Heal leaves the table.
		BuffData buffData = GetBuffData(BuffType.Heal);
		while(null != buffData && IsExist(BuffType.Heal))
		{
			buffData = GetBuffData(BuffType.Heal);
			
			int hp = ai_.AddHP(buffData.param1);
			
			//tag HP도 증가시키기. 
			if (buffData.maintainTag && GameMode.PvP != SharedData.GetGameMode() && ai_.IsMyPlayer())
			{
				for (int i=0; i<2; ++i)
				{
					AI partyAI = LevelManager.instance.GetDeckPlayerAI(i);
					if (null == partyAI)
					{
						continue;
					}
					
					hp = partyAI.AddHP(buffData.param1);
					SharedData.UpdatePartyHP(i, partyAI.status.hp);
					LevelUIManager.instance.AddTagHPbar(i,buffData.param1/100f);
				}
			}
			yield return new WaitForSeconds(buffData.tick);
		}
	}
	
	//출혈
	IEnumerator Bleed()
	{			
		// Reads the entry once, so a refresh that replaces it does not change the param2 or tick
		// used here. Each pass takes param2 from HP through AddAbsoluteHp and sends the unit to
		// death at zero or below.
		BuffData buffData = GetBuffData(BuffType.Bleed);
		while(null != buffData && IsExist(BuffType.Bleed))
		{
			ai_.AddAbsoluteHp(Convert.ToInt32(-buffData.param2));
			if(ai_.status.hp <= 0) ai_.GotoDie();
			
			yield return new WaitForSeconds(buffData.tick);
		}
	}
	
	//독
	IEnumerator Poison()
	{			
		// Same loop as Bleed, driven by the Poison entry's param2 and tick.
		BuffData buffData = GetBuffData(BuffType.Poison);
		while(null != buffData && IsExist(BuffType.Poison))
		{
			ai_.AddAbsoluteHp(Convert.ToInt32(-buffData.param2));
			if(ai_.status.hp <= 0) ai_.GotoDie();
			
			yield return new WaitForSeconds(buffData.tick);
		}
	}
	
	//화상
	IEnumerator Burn()
	{			
		// Same loop as Bleed, driven by the Burn entry's param2 and tick.
		BuffData buffData = GetBuffData(BuffType.Burn);
		while(null != buffData && IsExist(BuffType.Burn))
		{
			ai_.AddAbsoluteHp(Convert.ToInt32(-buffData.param2));
			if(ai_.status.hp <= 0) ai_.GotoDie();
			
			yield return new WaitForSeconds(buffData.tick);
		}
	}
	
	//공포
	IEnumerator Fright()
	{
		// Puts the unit back into the fright state once per second while Fright remains; tick is
		// not used.
		BuffData buffData = GetBuffData(BuffType.Fright);
		while(null != buffData && IsExist(BuffType.Fright))
		{
			ai_.GotoFright();
			yield return new WaitForSeconds(1f);
		}
	}
	
	//빙결
	IEnumerator Freeze()
	{
		// Runs once: after 0.1 s it halts the animation if the unit is in a hit state at that
		// moment.
		yield return new WaitForSeconds(0.1f);
		if(ai_.IsHitState())
		{
			ai_._aniCtrl.Stop();
		}
	}
	
	/// <summary>
	/// Returns true for the listed beneficial types and false for every other type, None included.
	/// This decides what Cleanse blocks and what Cleanse and Cancel remove.
	/// </summary>
	public static bool IsSelf(BuffType type)
	{
		switch(type)
		{
		case BuffType.Buff_AtkSpeed:
		case BuffType.Buff_Atk:
		case BuffType.Buff_Def:
		case BuffType.Heal:
		case BuffType.Reflection:
		case BuffType.Invincible:
		case BuffType.DoubleScore:
		case BuffType.BloodLust:
		case BuffType.Buff_MoveSpeed:
		case BuffType.Dodge:
		case BuffType.Cleanse:
		case BuffType.SuperArmor:
		case BuffType.Vampire:
		case BuffType.Boss_ProjReduceDamage:
		case BuffType.Boss_Fury:
		case BuffType.Buff_Speed:
		case BuffType.Buff_Critical:
			return true;
		}
		
		return false;
	}
}
