using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The localized strings of one data file, read from text_lo/&lt;fileName&gt; (the loader looks in
/// the current language's folder too). Each line is "key = value", as in the localization files;
/// "\n" in a value becomes a line break. Get returns the key itself when the table does not hold
/// it, as Localization does.
/// </summary>
public class StringDictionary
{
	private Dictionary<string, string> table_ = new Dictionary<string, string>();

	public StringDictionary(string fileName)
	{
		TextAsset textAsset = AssetBundleLoader.Load("text_lo/" + fileName, typeof(TextAsset)) as TextAsset;
		if (null == textAsset)
		{
			return;
		}

		foreach (string line in textAsset.text.Split('\n'))
		{
			int pos = line.IndexOf('=');
			if (pos > 0)
			{
				table_[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim().Replace("\\n", "\n");
			}
		}
	}

	public string Get(string key)
	{
		string value;
		return table_.TryGetValue(key, out value) ? value : key;
	}
}
