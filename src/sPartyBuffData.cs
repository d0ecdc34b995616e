using UnityEngine;

/// <summary>
/// One row of partyBuffList.txt. Grade and attack-type buffs have their PARTY_BUFF value as id;
/// character buffs list the characters that must all be in the party.
/// </summary>
public class sPartyBuffData
{
	public int id;
	public string name;
	public int char1;
	public int char2;
	public int char3;
	public int type1;
	public int type2;
	public int type3;
	public int type4;
	public int value1;
	public int value2;
	public int value3;
	public int value4;

	/// <summary>
	/// PARTY_BUFF pairs run _2 then _3, so odd ids need two matching characters and even ids three.
	/// </summary>
	public int count { get { return 3 - id % 2; } }

	public int grade { get { return IsGradeType() ? (id + 1) / 2 : 0; } }

	public AttackType atkType
	{
		get { return IsAttackType() ? (AttackType)((id - (int)PARTY_BUFF.ATK_2) / 2 + 1) : AttackType.None; }
	}

	public bool IsGradeType()
	{
		return id >= (int)PARTY_BUFF.GRADE1_2 && id <= (int)PARTY_BUFF.GRADE6_3;
	}

	public bool IsAttackType()
	{
		return id >= (int)PARTY_BUFF.ATK_2 && id <= (int)PARTY_BUFF.SUPPORT_3;
	}

	public bool IsCharacterType()
	{
		return char1 > 0;
	}

	public bool IsApplied()
	{
		MyData myData = FriendManager.instance.myData;
		if (IsGradeType())
			return id == (int)myData.partyBuff1;
		if (IsAttackType())
			return id == (int)myData.partyBuff2;

		return IsCharacterType() && InParty(char1) && InParty(char2) && InParty(char3);
	}

	private static bool InParty(int character)
	{
		if (character <= 0)
			return true;

		for (int slot = 1; slot <= 3; ++slot)
		{
			CharacterData data = FriendManager.instance.GetMyCharacterDataBySlotIndex(slot);
			if (data != null && data.character == character)
				return true;
		}
		return false;
	}
}
