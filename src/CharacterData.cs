/// <summary>
/// Holds one character's state: identity, experience, enchant values and the four equipment slots.
/// Each of these is kept in an NMSGSV.CSecureVar and reached through a property that reads with Get
/// and writes with Set. Grade, level, name, attack type and price are not stored; each read asks
/// CharacterDataManager using the current character or exp. An equipment item id that is stored as
/// zero is looked up instead from FriendManager's inventory, keyed by the slot's isn.
/// </summary>
public class CharacterData : object
{
	/// <summary>
	/// strategyType, randomSeed and isNew are plain public fields, read and written directly rather
	/// than through the Get/Set wrappers the other values use.
	/// </summary>
	public StrategyType strategyType;
	public int randomSeed;
	public bool isNew;
	/// <summary>
	/// The constructor creates every wrapper with zero, so a new instance reads 0 for each id, exp,
	/// enchant value and isn, and no property meets a null wrapper.
	/// </summary>
	private NMSGSV.CSecureVar<int> csn_;
	private NMSGSV.CSecureVar<int> character_;
	private NMSGSV.CSecureVar<int> exp_;
	private NMSGSV.CSecureVar<int> enchant_lv_;
	private NMSGSV.CSecureVar<int> enchant_pnt_;
	private NMSGSV.CSecureVar<int> weapon_item_id_;
	private NMSGSV.CSecureVar<int> armor_item_id_;
	private NMSGSV.CSecureVar<int> necklace_item_id_;
	private NMSGSV.CSecureVar<int> ring_item_id_;
	private NMSGSV.CSecureVar<long> weapon_isn_;
	private NMSGSV.CSecureVar<long> armor_isn_;
	private NMSGSV.CSecureVar<long> necklace_isn_;
	private NMSGSV.CSecureVar<long> ring_isn_;
	public CharacterData()
	{
		this.csn_ = new NMSGSV.CSecureVar<int>(0);
		this.character_ = new NMSGSV.CSecureVar<int>(0);
		this.exp_ = new NMSGSV.CSecureVar<int>(0);
		this.enchant_lv_ = new NMSGSV.CSecureVar<int>(0);
		this.enchant_pnt_ = new NMSGSV.CSecureVar<int>(0);
		this.weapon_item_id_ = new NMSGSV.CSecureVar<int>(0);
		this.armor_item_id_ = new NMSGSV.CSecureVar<int>(0);
		this.necklace_item_id_ = new NMSGSV.CSecureVar<int>(0);
		this.ring_item_id_ = new NMSGSV.CSecureVar<int>(0);
		this.weapon_isn_ = new NMSGSV.CSecureVar<long>(0L);
		this.armor_isn_ = new NMSGSV.CSecureVar<long>(0L);
		this.necklace_isn_ = new NMSGSV.CSecureVar<long>(0L);
		this.ring_isn_ = new NMSGSV.CSecureVar<long>(0L);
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
	public int character
	{
		get
		{
			return this.character_.Get();
		}
		set
		{
			this.character_.Set(value);
		}
	}
	public int exp
	{
		get
		{
			return this.exp_.Get();
		}
		set
		{
			this.exp_.Set(value);
		}
	}
	public int enchant_lv
	{
		get
		{
			return this.enchant_lv_.Get();
		}
		set
		{
			this.enchant_lv_.Set(value);
		}
	}
	public int enchant_pnt
	{
		get
		{
			return this.enchant_pnt_.Get();
		}
		set
		{
			this.enchant_pnt_.Set(value);
		}
	}
	public int weapon_item_id
	{
		get
		{
			// A stored id of 0 counts as unset, and the id then comes from
			// FriendManager.instance.FindInventoryItemId(weapon_isn), so an equipped weapon can be
			// known by its serial alone. Setting 0 turns the lookup back on.
			if (this.weapon_item_id_.Get() != 0)
			{
				return this.weapon_item_id_.Get();
			}
			return FriendManager.instance.FindInventoryItemId(this.weapon_isn);
		}
		set
		{
			this.weapon_item_id_.Set(value);
		}
	}
	public int armor_item_id
	{
		get
		{
			// This uses the same zero-means-unset fallback as weapon_item_id, keyed by armor_isn.
			if (this.armor_item_id_.Get() != 0)
			{
				return this.armor_item_id_.Get();
			}
			return FriendManager.instance.FindInventoryItemId(this.armor_isn);
		}
		set
		{
			this.armor_item_id_.Set(value);
		}
	}
	public int necklace_item_id
	{
		get
		{
			// This uses the same fallback, keyed by necklace_isn.
			if (this.necklace_item_id_.Get() != 0)
			{
				return this.necklace_item_id_.Get();
			}
			return FriendManager.instance.FindInventoryItemId(this.necklace_isn);
		}
		set
		{
			this.necklace_item_id_.Set(value);
		}
	}
	public int ring_item_id
	{
		get
		{
			// This uses the same fallback, keyed by ring_isn.
			if (this.ring_item_id_.Get() != 0)
			{
				return this.ring_item_id_.Get();
			}
			return FriendManager.instance.FindInventoryItemId(this.ring_isn);
		}
		set
		{
			this.ring_item_id_.Set(value);
		}
	}
	public long weapon_isn
	{
		get
		{
			return this.weapon_isn_.Get();
		}
		set
		{
			this.weapon_isn_.Set(value);
		}
	}
	public long armor_isn
	{
		get
		{
			return this.armor_isn_.Get();
		}
		set
		{
			this.armor_isn_.Set(value);
		}
	}
	public long necklace_isn
	{
		get
		{
			return this.necklace_isn_.Get();
		}
		set
		{
			this.necklace_isn_.Set(value);
		}
	}
	public long ring_isn
	{
		get
		{
			return this.ring_isn_.Get();
		}
		set
		{
			this.ring_isn_.Set(value);
		}
	}
	public int grade
	{
		get
		{
			// grade, maxGrade and evolveID are computed on every read from the character id and
			// never cached, so assigning character changes them at once.
			return CharacterDataManager.GetCharacterGrade(this.character);
		}
	}
	public int maxGrade
	{
		get
		{
			return CharacterDataManager.GetCharacterMaxGrade(this.character);
		}
	}
	public int evolveID
	{
		get
		{
			return CharacterDataManager.GetCharacterEvolveID(this.character);
		}
	}
	public int level
	{
		get
		{
			// The level depends on both exp and character, so the same exp can give different
			// levels for different characters.
			return CharacterDataManager.GetLevel(this.exp, this.character);
		}
		set
		{
			// Setting a level rewrites exp and ignores character: level 5 stores
			// GetMaxExpByLevel(4). Reading level back then goes through GetLevel with the current
			// character.
			this.exp = CharacterDataManager.GetMaxExpByLevel(value - 1);
		}
	}
	public string name
	{
		get
		{
			// name, attackType and price are also looked up from the character id on every read.
			return CharacterDataManager.GetCharacterName(this.character);
		}
	}
	public AttackType attackType
	{
		get
		{
			return CharacterDataManager.GetAttackType(this.character);
		}
	}
	public int price
	{
		get
		{
			return CharacterDataManager.GetCharacterPrice(this.character);
		}
	}
}
