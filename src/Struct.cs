/*
 * Holds buff values in two forms: BuffData2 with plain serialized fields, and BuffData, which
 * hides each field with a property stored in a CSecureVar. Because the hiding uses new, the member
 * that is read depends on the reference's static type. Through a BuffData2 reference the plain
 * fields are seen, and in a BuffData those fields keep their defaults. The copy constructor and
 * Clone go through BuffData properties so that the stored values carry over.
 */
using NMSGSV;
using System;

[System.Serializable]
public class BuffData2 : ICloneable
{
	public BuffType type = BuffType.None;	// 타입
	public float time = 0f;				// 유지 시간
	public float tick = 0f;				// 발동 시간
	public float param1 = 0f;
	public float param2 = 0f;
	public bool maintainTag = false;

    //ICloneable 상속 객체
    public virtual object Clone()
    {
        BuffData2 c = new BuffData2();
        c.type = type;						// 타입
        c.time = time;						// 유지 시간
        c.tick = tick;						// 발동 시간
        c.param1 = param1;
        c.param2 = param2;
        c.maintainTag = maintainTag;
        return c;
    }
}


/// <summary>
/// 보안 객체임!!
/// </summary>
public class BuffData : BuffData2
{
	CSecureVar<int> type_ = new CSecureVar<int>((int)BuffType.None);
	CSecureVar<float> time_ = new CSecureVar<float>(0f);				// 유지 시간
	CSecureVar<float> tick_ = new CSecureVar<float>(0f);				// 발동 시간
	CSecureVar<float> param1_ = new CSecureVar<float>(0f);
	CSecureVar<float> param2_ = new CSecureVar<float>(0f);
	CSecureVar<bool> maintainTag_ = new CSecureVar<bool>(false);

	public BuffData() {}
	/// <summary>
	/// Copies from the source; when the source is a BuffData, its protected values are read.
	/// </summary>
	public BuffData( BuffData2 buffdata )
	{
		// The cast is needed because reading through the BuffData2 parameter would bind to the
		// plain fields; a null argument throws on buffdata.type.
		BuffData src = buffdata as BuffData;
		type = src != null ? src.type : buffdata.type;
		time = src != null ? src.time : buffdata.time;
		tick = src != null ? src.tick : buffdata.tick;
		param1 = src != null ? src.param1 : buffdata.param1;
		param2 = src != null ? src.param2 : buffdata.param2;
		maintainTag = src != null ? src.maintainTag : buffdata.maintainTag;
	}

	public new BuffType type
	{
		get { return (BuffType)type_.Get(); }
		set { type_.Set((int)value); }
	}

	public new float time
	{
		get { return time_.Get(); }
		set { time_.Set(value); }
	}

	public new float tick
	{
		get { return tick_.Get(); }
		set { tick_.Set(value); }
	}
	public new float param1
	{
		get { return param1_.Get(); }
		set { param1_.Set(value); }
	}
	public new float param2
	{
		get { return param2_.Get(); }
		set { param2_.Set(value); }
	}
	public new bool maintainTag
	{
		get { return maintainTag_.Get(); }
		set { maintainTag_.Set(value); }
	}

    public override object Clone()
    {
        // Returns a BuffData, so a clone taken through a BuffData2 reference still holds the
        // stored values.
        BuffData c = new BuffData();
        c.type = type;						// 타입
        c.time = time;						// 유지 시간
        c.tick = tick;						// 발동 시간
        c.param1 = param1;
        c.param2 = param2;
        c.maintainTag = maintainTag;
        return c;
    }
}
