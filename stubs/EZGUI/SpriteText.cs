// Stand-in for EZ GUI's SpriteText (AnBSoft plug-in): a text label; its width is measured as half its character size per character.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public string text = "";
	public float characterSize = 1f;
	public float maxWidth;

	TextAsset font;

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	// The widest line, no wider than maxWidth when that is set (the text wraps to it).
	public float TotalWidth
	{
		get
		{
			float w = GetWidth(text);
			return maxWidth > 0f && w > maxWidth ? maxWidth : w;
		}
	}

	public float GetWidth(string str)
	{
		int longest = 0;
		if (str != null)
			foreach (string line in str.Split('\n'))
				longest = Mathf.Max(longest, line.Length);
		return longest * 0.5f * characterSize;
	}

	public void SetCharacterSize(float size)
	{
		characterSize = size;
	}

	public void SetFont(TextAsset newFont, Material fontMat)
	{
		font = newFont;
		renderer.sharedMaterial = fontMat;
	}
}
