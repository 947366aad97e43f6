/*
 * Lowers the attached SpriteText's character size in 0.01 steps until its text fits MaxWidth. The
 * check runs on enable and again after localization.
 */
using UnityEngine;

public class ShrinkToFitSpriteText : MonoBehaviour 
{
	SpriteText _spriteText;
	public float MaxWidth = 2f;
	float _decrementer = 0.01f;
	
	void OnEnable()
	{
		ShrinkToFit();
	}
	
	void OnLocalize(Localization loc)
	{
	}
	
	void OnLocalized()
	{
		ShrinkToFit();
	}
	
	void ShrinkToFit()
	{
		if(_spriteText == null)
		{
			_spriteText = this.gameObject.GetComponent<SpriteText>();	
		}
		while(_spriteText.GetWidth(_spriteText.text) > MaxWidth)
		{
			float size = _spriteText.characterSize - _decrementer;
			// Stops before the size would reach zero, so very long text can still exceed MaxWidth.
			if(size <= 0)
				return;
			_spriteText.SetCharacterSize(size);
		}
	}
}
