// Stand-in for EZ GUI's SpriteRoot (AnBSoft plug-in): a sprite's size, pixel area, material, texture and camera, kept as values (nothing is drawn).
using UnityEngine;

public abstract class SpriteRoot : MonoBehaviour
{
	public float width;
	public float height;
	public bool pixelPerfect;

	protected bool m_hidden;
	Vector2 lowerLeftPixel;
	Vector2 pixelDimensions;
	Material material;
	Texture2D texture;
	Camera renderCamera;

	// The UI camera is taken to show 0.01 world units per screen pixel.
	public float worldUnitsPerScreenPixel
	{
		get { return 0.01f; }
	}

	public Vector2 PixelSize
	{
		get { return new Vector2(width / worldUnitsPerScreenPixel, height / worldUnitsPerScreenPixel); }
		set { SetSize(value.x * worldUnitsPerScreenPixel, value.y * worldUnitsPerScreenPixel); }
	}

	public virtual void Start()
	{
	}

	public void SetSize(float w, float h)
	{
		width = w;
		height = h;
	}

	public void SetCamera(Camera c)
	{
		renderCamera = c;
	}

	public void SetMaterial(Material m)
	{
		material = m;
	}

	public void SetTexture(Texture2D t)
	{
		texture = t;
	}

	public void SetLowerLeftPixel(Vector2 lowerLeft)
	{
		lowerLeftPixel = lowerLeft;
	}

	public void SetPixelDimensions(Vector2 size)
	{
		pixelDimensions = size;
	}

	// A pixel-perfect sprite takes its size from its pixel area.
	public void UpdateUVs()
	{
		if (pixelPerfect)
			PixelSize = pixelDimensions;
	}

	public void Hide(bool tf)
	{
		m_hidden = tf;
	}

	public bool IsHidden()
	{
		return m_hidden;
	}
}
