using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on a character's model: its skills (index 0 is the basic attack, and skills whose aniName
/// contains "skill" are the active skills), its passive skills, their cool times and the skill
/// being cast. A cast plays the skill's clip, puts its self buffs on and sends maxHitCount hits at
/// the target, the first at once and the next hitInterval apart (sped up by attack speed). It lasts
/// until the hits are sent and the clip has ended; a clip stopped early by a hit reaction, a stun
/// or death drops the hits still to come. A boss's hits come from its BossAttackManager, on its
/// clips' events, so none are sent from here for a character that has one.
/// </summary>
public class SkillManager : MonoBehaviour
{
	/// <summary>
	/// Passive skills that equipment grants, indexed by the equipment's value; loaded once in game,
	/// like EffectController's common effects.
	/// </summary>
	public static CommonPassive commonPassive_;

	public SkillData[] skillList = new SkillData[0];
	public PassiveSkillData[] passiveSkillList = new PassiveSkillData[0];

	private AI ai_;
	private Animation animation_;
	private ProjectileManager projectile_;
	private BossAttackManager bossAttack_;
	// Player characters keep their cool times in CooltimeManager under their csn, so the times run
	// on while a character is tagged out; other characters count their own lists down.
	private List<SkillTimeData> coolTimes_;
	private List<SkillTimeData> passiveCoolTimes_;
	private bool ownCoolTimes_;
	private int usingIndex_ = -1;
	private float usingTime_;
	private int hitCount_;

	void Awake()
	{
		animation_ = GetComponentInChildren<Animation>();
		if (null == commonPassive_ && CommonUtil.IsInGame())
		{
			var t = Resources.Load("ai/common_passive", typeof(GameObject)) as GameObject;
			commonPassive_ = t.GetComponent<CommonPassive>();
		}
	}

	/// <summary>
	/// The AI prefab is put under the character after the model, so the AI and the cool time lists
	/// are looked up on first use.
	/// </summary>
	private AI Owner
	{
		get
		{
			if (null == ai_)
			{
				ai_ = transform.parent.gameObject.GetComponentInChildren<AI>();
				projectile_ = transform.parent.gameObject.GetComponentInChildren<ProjectileManager>();
				bossAttack_ = transform.parent.gameObject.GetComponentInChildren<BossAttackManager>();
			}
			return ai_;
		}
	}

	private List<SkillTimeData> CoolTimes(bool passive)
	{
		if (null == coolTimes_)
		{
			ownCoolTimes_ = !Owner.IsPlayer() || null == CooltimeManager.instance;
			coolTimes_ = ownCoolTimes_ ? new List<SkillTimeData>() : CooltimeManager.instance.GetMySkillCooltime(Owner.csn);
			passiveCoolTimes_ = ownCoolTimes_ ? new List<SkillTimeData>() : CooltimeManager.instance.GetMyPassiveSkillCooltime(Owner.csn);
		}
		return passive ? passiveCoolTimes_ : coolTimes_;
	}

	/// <summary>
	/// A model with no AI (as in the lobby's character view) has nothing to count or cast.
	/// </summary>
	void Update()
	{
		if (null == Owner)
		{
			return;
		}

		if (ownCoolTimes_)
		{
			CountDown(coolTimes_);
			CountDown(passiveCoolTimes_);
		}
		ShowCoolTimes();

		if (usingIndex_ < 0)
		{
			return;
		}

		if (Owner.IsDead())
		{
			usingIndex_ = -1;
			return;
		}

		SkillData skill = skillList[usingIndex_];
		int hitCount = Mathf.Max(1, skill.maxHitCount);
		usingTime_ += Time.deltaTime * Owner.status.atk_speed;
		while (hitCount_ < hitCount && usingTime_ >= hitCount_ * skill.hitInterval / 1000f)
		{
			if (null == bossAttack_)
			{
				SendHit(usingIndex_, skill);
			}
			hitCount_++;
		}

		if (!Owner._aniCtrl.IsPlaying(skill.aniName) && (hitCount_ == hitCount || Owner._aniCtrl.IsExist(skill.aniName)))
		{
			usingIndex_ = -1;
		}
	}

	private static void CountDown(List<SkillTimeData> list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			SkillTimeData data = list[i];
			data.remainTime -= Time.deltaTime;
			list[i] = data;
		}
	}

	/// <summary>
	/// Shows the share of cool time left on the skill buttons (1 and up, as AI.ChangeSkillIcon
	/// adds them) of the character the level holds as its player, or on the PvP portraits.
	/// </summary>
	private void ShowCoolTimes()
	{
		for (int i = 1; null != GetSkillIcon(i); i++)
		{
			float delta = (skillList[i].coolTime > 0f) ? Mathf.Max(0f, RemainTime(false, i)) / skillList[i].coolTime : 0f;
			if (SharedData.GetGameMode() == GameMode.PvP)
			{
				if (Owner.IsEnemy())
				{
					HUDManager.instance.UpdateEnemyCooltime(Owner.partyIndex, i, delta);
				}
				else
				{
					HUDManager.instance.UpdatePvPCooltime(Owner.partyIndex, i, delta);
				}
			}
			else if (Owner == LevelManager.instance.GetMyPlayerAI())
			{
				LevelUIManager.instance.UpdateSkillCooltime(i, delta);
			}
		}
	}

	private float RemainTime(bool passive, int index)
	{
		List<SkillTimeData> list = CoolTimes(passive);
		return (index < list.Count) ? list[index].remainTime : 0f;
	}

	private void StartCoolTime(bool passive, int index, float time)
	{
		List<SkillTimeData> list = CoolTimes(passive);
		while (list.Count <= index)
		{
			list.Add(new SkillTimeData());
		}
		SkillTimeData data = list[index];
		data.remainTime = time;
		list[index] = data;
	}

	public SkillData GetSkillData(string aniName)
	{
		foreach (SkillData skill in skillList)
		{
			if (skill.aniName == aniName)
			{
				return skill;
			}
		}
		return null;
	}

	public Texture GetSkillIcon(int index)
	{
		return (index < skillList.Length) ? skillList[index].skillIcon : null;
	}

	public float GetSkillRange(int index)
	{
		return skillList[index].range;
	}

	public bool IsActiveSkill(int index)
	{
		return index < skillList.Length && skillList[index].aniName.Contains("skill");
	}

	public bool isSkillHasBuff(int index, BuffType type)
	{
		return null != GetBuffData(index, type);
	}

	public BuffData2 GetBuffData(int index, BuffType type)
	{
		SkillData skill = skillList[index];
		if (skill.buffData.type == type)
		{
			return skill.buffData;
		}
		return (skill.buffData2.type == type) ? skill.buffData2 : null;
	}

	/// <summary>
	/// A skill with a buff kept over tags; in PvP such a buff goes on the whole team.
	/// </summary>
	public bool isSkillHasMaintainBuff(int index)
	{
		return skillList[index].buffData.maintainTag || skillList[index].buffData2.maintainTag;
	}

	/// <summary>
	/// The basic attack waits out the attack delay; active skills wait out their cool time and
	/// cannot be used under Silence.
	/// </summary>
	public bool IsUseable(int index)
	{
		return index < skillList.Length && RemainTime(false, index) <= 0f
			&& !(IsActiveSkill(index) && Owner._buffManager.IsExist(BuffType.Silence));
	}

	public int GetUsingSkillIndex()
	{
		return usingIndex_;
	}

	public bool IsUsingSkill()
	{
		return usingIndex_ >= 0;
	}

	public bool IsUsingActiveSkill()
	{
		return IsUsingSkill() && IsActiveSkill(usingIndex_);
	}

	/// <summary>
	/// An active skill is not broken off by hit reactions.
	/// </summary>
	public bool IsHitIgnore()
	{
		return IsUsingActiveSkill();
	}

	public bool IsMovable()
	{
		return !IsUsingSkill();
	}

	/// <summary>
	/// Starts the skill, replacing the one being cast. ignoreCoolTime leaves the cool time as it is.
	/// </summary>
	public void UseSkill(int index, bool ignoreCoolTime)
	{
		SkillData skill = skillList[index];
		if (!ignoreCoolTime)
		{
			StartCoolTime(false, index, (0 == index) ? Owner.status.atk_delay : skill.coolTime);
		}

		usingIndex_ = index;
		usingTime_ = 0f;
		hitCount_ = 0;
		Owner.GotoSkillUsableState();

		Owner._aniCtrl.Stop();
		Owner._aniCtrl.Play(skill.aniName, false);
		if (Owner._aniCtrl.IsExist(skill.aniName))
		{
			animation_[skill.aniName].speed = Owner.status.atk_speed;
		}

		AddSelfBuff(skill.buffData, index);
		AddSelfBuff(skill.buffData2, index);
	}

	/// <summary>
	/// Self buffs go on the caster, and in PvP a buff kept over tags goes on every living teammate.
	/// Other buffs travel with the hits.
	/// </summary>
	private void AddSelfBuff(BuffData2 buff, int index)
	{
		if (!BuffManager.IsSelf(buff.type))
		{
			return;
		}

		HitData hitData = new HitData();
		hitData.ai = Owner;
		hitData.skillIndex = index;
		AI[] team = buff.maintainTag ? Owner.GetPvPTeamAIList() : null;
		foreach (AI ai in (null != team) ? team : new AI[] { Owner })
		{
			if (!ai.IsDead())
			{
				ai._buffManager.AddBuff(new BuffData(buff), hitData, false);
			}
		}
	}

	/// <summary>
	/// Builds the hit from the skill as BossAttackManager does, with a critical roll on the caster's
	/// critical rate (0.05 is 5%). Projectile hits fly first; without a target they are not shot.
	/// </summary>
	private void SendHit(int index, SkillData skill)
	{
		HitData hitData = new HitData();
		hitData.hitType = skill.normalHit.hitType;
		hitData.force = skill.normalHit.force;
		hitData.projData = skill.normalHit.projData;
		hitData.ai = Owner;
		hitData.skillIndex = index;
		hitData.isCritical = Random.value < Owner.status.critical;
		hitData.damageMul = skill.damageMul;
		hitData.multiTargetType = skill.multiTargetType;
		hitData.multiTargetRange = skill.multiTargetRange;
		hitData.projectile = skill.projectile;
		hitData.hitInterval = skill.hitInterval;
		hitData.buffData = new BuffData(skill.buffData);
		hitData.buffData2 = new BuffData(skill.buffData2);
		if (!string.IsNullOrEmpty(skill.hitSoundName))
		{
			hitData.hitSound = AudioClipCache.GetAudioClip(skill.hitSoundName);
		}

		if (!hitData.projectile)
		{
			Owner.SendHitMessage(hitData, Owner._targetObject);
		}
		else if (null != Owner._targetObject)
		{
			projectile_.Shoot(hitData, Owner._targetObject);
		}
	}

	/// <summary>
	/// Casts the character's first skill that carries a Heal buff, as AI.UseSkill would; false when
	/// it has none or the cast is refused.
	/// </summary>
	public bool UseHeal()
	{
		for (int i = 0; i < skillList.Length; i++)
		{
			if (isSkillHasBuff(i, BuffType.Heal))
			{
				return Owner.UseSkill(i);
			}
		}
		return false;
	}

	public bool IsPassiveUseable(int index)
	{
		return RemainTime(true, index) <= 0f && Random.Range(0, 100) < passiveSkillList[index].rate;
	}

	/// <summary>
	/// target is the other side of the hit (the hitter or the one struck), null when there is none.
	/// </summary>
	public void UsePassiveSkill(int index, AI target)
	{
		PassiveSkillData passive = passiveSkillList[index];
		StartCoolTime(true, index, passive.coolTime);

		AI receiver = BuffManager.IsSelf(passive.buffData.type) ? Owner : target;
		if (null != receiver)
		{
			receiver._buffManager.AddBuff(new BuffData(passive.buffData), null, false);
		}
	}

	/// <summary>
	/// Drops the skill being cast, as when the character is tagged out; cool times run on.
	/// </summary>
	public void ResetSkill()
	{
		usingIndex_ = -1;
	}
}
