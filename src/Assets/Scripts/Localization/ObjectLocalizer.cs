using System;
using UnityEngine;

/// <summary>
/// Per-language stand-ins for art: the font (EZ GUI font definition and its material) that replaces
/// a text's font material (FontLocalizer), and the material a MaterialLocalizer key shows.
/// </summary>
public class ObjectLocalizer : MonoBehaviour
{
	[Serializable]
	public class FontPair
	{
		public string language;
		public Material key;
		public TextAsset fontValue;
		public Material materialValue;
	}

	[Serializable]
	public class MaterialPair
	{
		public string language;
		public string key;
		public Material value;
	}

	public static ObjectLocalizer instance;

	public FontPair[] fontPairs = new FontPair[0];
	public MaterialPair[] materialPairs = new MaterialPair[0];

	void Awake()
	{
		instance = this;
	}

	public FontPair GetFontPairForKey(Material key)
	{
		foreach ( FontPair pair in fontPairs )
		{
			if ( pair.key == key && pair.language == Localization.instance.currentLanguage )
			{
				return pair;
			}
		}
		return null;
	}

	public Material GetMaterialForKey(string key)
	{
		foreach ( MaterialPair pair in materialPairs )
		{
			if ( pair.key == key && pair.language == Localization.instance.currentLanguage )
			{
				return pair.value;
			}
		}
		return null;
	}
}
