/// <summary>
/// Represents one owned item. Its serial and item id sit in NMSGSV.CSecureVar wrappers, and its
/// equip and set data are fetched from EquipDataManager on first read, then cached.
/// </summary>
public class InventoryData : object
{
	public bool equipped;
	private NMSGSV.CSecureVar<long> isn_;
	private NMSGSV.CSecureVar<int> item_id_;
	private EquipData data_;
	private SetAbilData setData_;
	private int setId_;
	public InventoryData()
	{
		this.isn_ = new NMSGSV.CSecureVar<long>();
		this.item_id_ = new NMSGSV.CSecureVar<int>();
		// -1 marks the set lookup as not yet done, keeping it apart from 0, which the getter
		// treats as no set.
		this.setId_ = -1;
	}
	public long isn
	{
		get
		{
			return this.isn_.Get();
		}
		set
		{
			this.isn_.Set(value);
		}
	}
	public int item_id
	{
		get
		{
			return this.item_id_.Get();
		}
		set
		{
			this.item_id_.Set(value);
		}
	}
	public EquipData data
	{
		get
		{
			// Neither cache is ever reset, so item_id must be set before data or setData is first
			// read. A null from GetEquipData is fetched again on the next read.
			if (this.data_ == null)
			{
				this.data_ = EquipDataManager.GetEquipData(this.item_id);
			}
			return this.data_;
		}
	}
	public SetAbilData setData
	{
		get
		{
			if (this.setId_ == -1)
			{
				this.setId_ = EquipDataManager.GetSetId(this.item_id);
				// With set id 0, setData_ stays null and later reads return null without asking
				// again.
				if (this.setId_ != 0)
				{
					this.setData_ = EquipDataManager.GetSetData(this.setId_);
				}
			}
			return this.setData_;
		}
	}
}
