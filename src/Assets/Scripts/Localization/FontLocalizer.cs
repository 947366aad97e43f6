/*
 * Swaps this object's SpriteText font and material for the localized pair that ObjectLocalizer
 * maps to the renderer's current shared material, trying on enable and on each language change.
 */
using UnityEngine;

public class FontLocalizer : MonoBehaviour {

	public Material key;

	private SpriteText _spriteText;
	private bool _swapped;
	
	private void SwapFont() {
		if ( ! _spriteText ) {
			_spriteText = gameObject.GetComponent<SpriteText>();
		}
		
		// After one successful swap, later calls do nothing.
		if ( ! _swapped ) {
			if ( ObjectLocalizer.instance == null ) {
				return;
			}

			var mesh = gameObject.GetComponent<MeshRenderer>();
			var localizedFontPair = ObjectLocalizer.instance.GetFontPairForKey(mesh.sharedMaterial);
			if ( localizedFontPair != null ) {
				
				_spriteText.SetFont(localizedFontPair.fontValue, localizedFontPair.materialValue);
				_swapped = true;
			}			
		}
	}
	
	void OnEnable() {
		SwapFont();
		Localization.onLanguageChanged += SwapFont;
	}
	
	void OnDisable() {
		Localization.onLanguageChanged -= SwapFont;
	}
}
