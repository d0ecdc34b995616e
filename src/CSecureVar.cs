using System;

namespace NMSGSV
{
	/// <summary>
	/// Security wrapper for a value (int, long, float or bool) that cheat tools should not find in
	/// memory: the bits are kept XOR-masked with a key drawn anew on every Set, and only Get gives
	/// the plain value back.
	/// </summary>
	public class CSecureVar<T>
	{
		private long key_;
		private long value_;

		public CSecureVar() : this(default(T))
		{
		}

		public CSecureVar(T value)
		{
			Set(value);
		}

		public T Get()
		{
			long bits = value_ ^ key_;
			object value;
			if (typeof(T) == typeof(float))
				value = BitConverter.Int32BitsToSingle((int)bits);
			else if (typeof(T) == typeof(bool))
				value = (bits != 0);
			else if (typeof(T) == typeof(int))
				value = (int)bits;
			else
				value = bits;
			return (T)value;
		}

		public void Set(T value)
		{
			object boxed = value;
			long bits;
			if (boxed is float)
				bits = BitConverter.SingleToInt32Bits((float)boxed);
			else if (boxed is bool)
				bits = (bool)boxed ? 1 : 0;
			else
				bits = Convert.ToInt64(boxed);
			key_ = Random.Shared.NextInt64();
			value_ = bits ^ key_;
		}
	}
}
