using System.Collections.Generic;

/// <summary>
/// Dictionary holding a list of values per key. Reading a key that was never added gives an empty
/// list, so callers can loop over it without checking.
/// </summary>
public class MultiMap<K, V>
{
	private Dictionary<K, List<V>> table_ = new Dictionary<K, List<V>>();

	public void Add(K key, V value)
	{
		List<V> list;
		if (!table_.TryGetValue(key, out list))
		{
			list = new List<V>();
			table_.Add(key, list);
		}
		list.Add(value);
	}

	public void Clear()
	{
		table_.Clear();
	}

	public bool ContainsKey(K key)
	{
		return table_.ContainsKey(key);
	}

	public List<V> this[K key]
	{
		get
		{
			List<V> list;
			return table_.TryGetValue(key, out list) ? list : new List<V>();
		}
	}

	public Dictionary<K, List<V>>.ValueCollection Values
	{
		get { return table_.Values; }
	}
}
