/*
 * Resizes the attached Sprite at start so it spans the full screen width.
 */
using UnityEngine;

[RequireComponent(typeof(Sprite))]
public class ClampSpriteHorizontal : MonoBehaviour
{
	
	void Start()
	{
		Sprite sprite = GetComponent<Sprite>();
		sprite.Start();
		
		// Height is divided by world units per pixel to express it in screen pixels.
		Vector2 newSpriteSize = new Vector2(Screen.width, sprite.height / sprite.worldUnitsPerScreenPixel);
		sprite.PixelSize = newSpriteSize;
	}
}
