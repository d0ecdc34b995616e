/*
 * Holds a character's final combat stats, each kept in a CSecureVar and read or written through a
 * property calling Get or Set. The defaults are 0, except atk_speed and base_move_speed, which
 * start at 1. Clone copies the stats as values into a new object.
 */
using UnityEngine;
using NMSGSV;

public class sStatusData : System.ICloneable {
	/* 최종 스테이터스 */
	private CSecureVar<int> atk_ = new CSecureVar<int>(0);
	private CSecureVar<int> def_ = new CSecureVar<int>(0);
	private CSecureVar<int> hp_ = new CSecureVar<int>(0);
	private CSecureVar<float> cri_ = new CSecureVar<float>(0f);
	private CSecureVar<float> atk_speed_ = new CSecureVar<float>(1f);

	private CSecureVar<float> criDamage_ = new CSecureVar<float>(0f);
	private CSecureVar<float> dodge_ = new CSecureVar<float>(0f);
	private CSecureVar<float> tenacity_ = new CSecureVar<float>(0f);
	private CSecureVar<float> penetration_ = new CSecureVar<float>(0f);

	private CSecureVar<float> base_move_speed_ = new CSecureVar<float>(1f);	// 기본 움직임 속도

	public int atk {
		get {return atk_.Get ();}
		set {atk_.Set (value);}
	}

	public int def {
		get {return def_.Get ();}
		set {def_.Set (value);}
	}
	
	public int hp {
		get {return hp_.Get();}
		set {hp_.Set(value);}
	}
	
	public float cri {
		get {return cri_.Get ();}
		set {cri_.Set (value);}
	}
	
	public float atk_speed {
		get {return atk_speed_.Get ();}
		set {atk_speed_.Set (value);}
	}

	public float criDamage {
		get {return criDamage_.Get();}
		set {criDamage_.Set(value);}
	}
	
	public float dodge {
		get {return dodge_.Get ();}
		set {dodge_.Set (value);}
	}

	public float tenacity {
		get {return tenacity_.Get ();}
		set {tenacity_.Set (value);}
	}

	public float penetration {
		get {return penetration_.Get ();}
		set {penetration_.Set (value);}
	}

	public float base_move_speed {
		get {return base_move_speed_.Get ();}
		set {base_move_speed_.Set (value);}
	}

	public object Clone() {
		// Copies the values through the setters, so the clone holds its own CSecureVar instances
		// and a change to one object does not affect the other.
		return new sStatusData() {
			atk = atk,
			def = def,
			hp = hp,
			cri = cri,
			atk_speed = atk_speed,
			criDamage = criDamage,
			dodge = dodge,
			tenacity = tenacity,
			penetration = penetration,
			base_move_speed = base_move_speed
		};
	}
}
