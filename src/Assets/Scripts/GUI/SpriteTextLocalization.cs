/*
 * Keeps a SpriteText's text in step with the current language. Start does the first pass, and
 * OnEnable repeats it only once Start has run. While the object is enabled, the onLanguageChanged
 * subscription handles later language switches. Each pass sends OnLocalized to the object, so
 * sibling scripts such as ShrinkToFitSpriteText can react.
 */
using UnityEngine;

/// <summary>
/// Localize all text this script is attached to. Localization may be done based on a key,
/// or based on the name of the text game object if no key is specified.
/// </summary>
[RequireComponent(typeof(SpriteText))]
public class SpriteTextLocalization : MonoBehaviour
{
	public enum CapStyles { Default, PascalCase, Uppercase, Lowercase }
			
	public string key;
	public SpriteTextLocalization.CapStyles capStyle;
	
	public string prependString = string.Empty;
	public string appendString = string.Empty;
	
	string mLanguage;
	bool mStarted = false;
	
	void OnLocalize (Localization loc)
	{
		if ( mLanguage != loc.currentLanguage )
        {
			Localize();
        }
	}
	
	void OnEnable ()
	{
		// On first activation OnEnable runs before Start, so mStarted stops the text being
		// localized twice.
		if ( mStarted && Localization.instance != null )
        {
			Localize();
        }
		Localization.onLanguageChanged += Localize;
	}
	
	void OnDisable ()
	{
		Localization.onLanguageChanged -= Localize;
	}
	
	void Start ()
	{
		mStarted = true;
		if ( Localization.instance != null )
        {
			Localize();
        }
	}
	
	public void Localize ()
	{
		Localization loc = Localization.instance;
		SpriteText spriteText = GetComponent<SpriteText>();

        // An empty key falls back to the object's name as the key. The prefix and suffix are added
        // before casing, so they are cased too.
        var text = string.IsNullOrEmpty(key) ? loc.Get(spriteText.name) : loc.Get(key);
		text = prependString+text+appendString;


		if ( spriteText != null )
		{
			switch ( capStyle )
			{
			case CapStyles.Uppercase:
				text = text.ToUpperInvariant();
				break;
			case CapStyles.Lowercase:
				text = text.ToLowerInvariant();
				break;
			case CapStyles.PascalCase:

                var characters = text.ToCharArray();
                text = string.Empty;
				for (int i = 0; i < characters.Length; ++i)
				{
                    // Capitalizes the first character and any character after a space and
                    // lowercases the rest, so 'hELLO wORLD' becomes 'Hello World'.
                    if (i == 0 || (i > 0 && characters[i - 1] == ' '))
                    {
						text += characters[i].ToString().ToUpperInvariant();
                    }
                    else
                    {
						text += characters[i].ToString().ToLowerInvariant();
                    }
				}
				break;
			}
			spriteText.Text = text;
		}
		mLanguage = loc.currentLanguage;
		gameObject.SendMessage("OnLocalized", SendMessageOptions.DontRequireReceiver);
	}
}
