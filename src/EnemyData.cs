/*
 * Describes an opponent: profile strings, a list of characters and two party buffs. The csn and
 * the two slot csn values are kept in NMSGSV.CSecureVar wrappers. character finds the lead
 * character's id by matching csn against the list.
 */
using System.Collections.Generic;

public class EnemyData : object
{
	private NMSGSV.CSecureVar<int> csn_;
	public string openid;
	public string name;
	public string profile_image_url;
	public string nick;
	private NMSGSV.CSecureVar<int> slot2csn_;
	private NMSGSV.CSecureVar<int> slot3csn_;
	public List<CharacterData> character_list;
	public PARTY_BUFF partyBuff1;
	public PARTY_BUFF partyBuff2;
	public EnemyData()
	{
		this.csn_ = new NMSGSV.CSecureVar<int>();
		this.slot2csn_ = new NMSGSV.CSecureVar<int>();
		this.slot3csn_ = new NMSGSV.CSecureVar<int>();
		this.character_list = new List<CharacterData>();
	}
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
	public int character
	{
		get
		{
			// This is a linear search where the first entry whose csn equals this csn wins. It
			// returns 0 when the list is empty or nothing matches.
			for (int i = 0; i < this.character_list.Count; i++)
			{
				if (this.character_list[i].csn == this.csn)
				{
					return this.character_list[i].character;
				}
			}
			return 0;
		}
	}
}
