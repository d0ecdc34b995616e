// Stand-in for NGUI 2: Localization, with the project's static texts, Init, ChangeText, ChangeStaticText and Reload.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization mInst;

	static public Localization instance
	{
		get
		{
			if (mInst == null)
			{
				mInst = Object.FindObjectOfType(typeof(Localization)) as Localization;
				if (mInst == null)
				{
					GameObject go = new GameObject("_Localization");
					DontDestroyOnLoad(go);
					mInst = go.AddComponent<Localization>();
				}
			}
			return mInst;
		}
	}

	// Texts handed over by ChangeText/ChangeStaticText, by language; they win over Resources/<language>(Static).txt.
	Dictionary<string, string> mTexts = new Dictionary<string, string>();
	Dictionary<string, string> mStaticTexts = new Dictionary<string, string>();
	Dictionary<string, string> mDict = new Dictionary<string, string>();
	Dictionary<string, string> mStaticDict = new Dictionary<string, string>();
	string mLanguage;
	string mLoaded;

	// The chosen language is kept in PlayerPrefs under "Language", as NGUI keeps it.
	public string currentLanguage
	{
		get
		{
			if (string.IsNullOrEmpty(mLanguage)) mLanguage = PlayerPrefs.GetString("Language", "");
			return mLanguage;
		}
		set
		{
			mLanguage = value;
			PlayerPrefs.SetString("Language", value);
			mLoaded = null;
		}
	}

	// Loads the current language's texts unless they are loaded already.
	public void Init()
	{
		string lang = currentLanguage;
		if (mLoaded == lang) return;
		mLoaded = lang;
		Parse(Load(mTexts, lang, lang), mDict);
		Parse(Load(mStaticTexts, lang, lang + "Static"), mStaticDict);
	}

	public void ChangeText(string language, string content)
	{
		mTexts[language] = content;
	}

	public void ChangeStaticText(string language, string content)
	{
		mStaticTexts[language] = content;
	}

	static public void Reload()
	{
		instance.mLoaded = null;
		instance.Init();
	}

	public string Get(string key)
	{
		Init();
		string val;
		return (key != null && mDict.TryGetValue(key, out val)) ? val : key;
	}

	static public string Localize(string key)
	{
		return instance.Get(key);
	}

	static public string LocalizeStatic(string key)
	{
		Localization loc = instance;
		loc.Init();
		string val;
		return (key != null && loc.mStaticDict.TryGetValue(key, out val)) ? val : key;
	}

	static string Load(Dictionary<string, string> changed, string lang, string resource)
	{
		string content;
		if (changed.TryGetValue(lang, out content)) return content;
		TextAsset asset = string.IsNullOrEmpty(lang) ? null : Resources.Load(resource, typeof(TextAsset)) as TextAsset;
		return (asset != null) ? asset.text : null;
	}

	// NGUI's "key = value" lines; "//" starts a comment line and "\n" in a value is a line break.
	static void Parse(string content, Dictionary<string, string> dict)
	{
		dict.Clear();
		if (content == null) return;
		foreach (string raw in content.Split('\n'))
		{
			string line = raw.Trim();
			int eq = line.IndexOf('=');
			if (line.StartsWith("//") || eq <= 0) continue;
			dict[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}
}
