/*
 * Moves this object's local x to the left or right edge of a SpriteText's rendered bounds, plus an
 * offset. This happens once after each enable and again after each localization change, since
 * translated text can change width.
 */
using UnityEngine;

public class AlignWithSpriteText : MonoBehaviour {

	public SpriteText spriteText;

	MeshRenderer _meshRenderer;

	public enum Alignment
	{
		LEFT,
		RIGHT
	}

	public Alignment alignment;
	public Vector2 offset;

	bool _renderUpdate;
	
	void OnEnable()
	{
		_renderUpdate = true;
	}

	void Update()
	{
		if( _renderUpdate )
		{
			if( !_meshRenderer )
			{
				_meshRenderer = spriteText.GetComponent<MeshRenderer>();
			}

			Vector3 updatedLocalPosition = base.gameObject.transform.localPosition;
			switch( alignment )
			{
				case Alignment.LEFT:
					// Extents are half the world-space bounds width. Text at x=0 with extents 1.5
					// and an offset of 0.2 puts LEFT at -1.3.
					updatedLocalPosition.x = spriteText.gameObject.transform.localPosition.x - _meshRenderer.bounds.extents.x + offset.x;
					break;
				case Alignment.RIGHT:
					updatedLocalPosition.x = spriteText.gameObject.transform.localPosition.x + _meshRenderer.bounds.extents.x + offset.x;
					break;
			}
			base.gameObject.transform.localPosition = updatedLocalPosition;
			_renderUpdate = false;
		}
	}

	void OnLocalize(Localization loc)
	{
		// Update the position, we'll have a different size text potentially
		_renderUpdate = true;
	}
}
