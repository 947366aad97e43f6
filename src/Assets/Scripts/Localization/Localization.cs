using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's string table (Data/Localization.txt: a header line "Key", then one column per language,
/// then one line a key, tab-separated) and the language its texts are shown in (the device's, when the table has it).
/// A text left empty for a language falls back to English; a missing key reads back as the key itself.
/// </summary>
public class Localization : MonoBehaviour
{
	public static event Action onLanguageChanged;

	static Localization mInstance;
	static string[] mLanguages;
	static Dictionary<string, string[]> mTable;

	string mLanguage = "English";

	public static Localization instance
	{
		get
		{
			if ( mInstance == null )
			{
				mInstance = new GameObject("Localization").AddComponent<Localization>();
			}
			return mInstance;
		}
	}

	public string currentLanguage
	{
		get
		{
			return mLanguage;
		}
		set
		{
			Load();
			if ( mLanguage == value || Array.IndexOf(mLanguages, value) < 1 )
			{
				return;
			}
			mLanguage = value;
			foreach ( GameObject go in FindObjectsOfType(typeof(GameObject)) )
			{
				go.SendMessage("OnLocalize", this, SendMessageOptions.DontRequireReceiver);
			}
			if ( onLanguageChanged != null )
			{
				onLanguageChanged();
			}
		}
	}

	void Awake()
	{
		if ( mInstance == null )
		{
			mInstance = this;
			currentLanguage = Application.systemLanguage.ToString();
		}
	}

	public string Get(string key)
	{
		Load();
		string[] texts;
		if ( key == null || !mTable.TryGetValue(key, out texts) )
		{
			return key;
		}
		int column = Array.IndexOf(mLanguages, mLanguage);
		if ( column < texts.Length && texts[column] != string.Empty )
		{
			return texts[column];
		}
		return texts.Length > 1 && texts[1] != string.Empty ? texts[1] : key;
	}

	static void Load()
	{
		if ( mTable != null )
		{
			return;
		}
		string[] lines = TextAsset.FromFile("Data/Localization.txt").text.Replace("\r", string.Empty).Split('\n');
		mLanguages = lines[0].Split('\t');
		mTable = new Dictionary<string, string[]>();
		for ( int i = 1; i < lines.Length; ++i )
		{
			string[] texts = lines[i].Split('\t');
			if ( texts[0] != string.Empty )
			{
				mTable[texts[0]] = texts;
			}
		}
	}
}
