using UnityEngine;

/// <summary>
/// Used to scale an object if the current aspect ratio falls within a certain range.
/// </summary>
public class AspectRatioScaler : MonoBehaviour {
	
	// If true, will not apply modifications on Start, and instead will wait until the 
	// appropriate method is called.
	public bool dontApplyOnStart;
	
	// The aspect ratio range needed for modifications to be applied.
	public Vector2 forRatioBetween;
	
	// What to scale the object by.
	public Vector3 scaleBy = new Vector3(0.9f, 0.9f, 0.9f);
	
	// How to move it, after scaling it.
	public Vector3 moveBy = new Vector3(0.0f, 0.0f, 0.0f);

	// Use this for initialization
	void Start () {
		if (!dontApplyOnStart)
		{
			ApplyModifications();
		}
	}
	
	public void ApplyModifications()
	{
		float currentAspectRatio = (float)Screen.width / (float)Screen.height;
		if (currentAspectRatio > forRatioBetween.x &&
		    currentAspectRatio < forRatioBetween.y)
		{
			gameObject.transform.localScale = scaleBy;
			gameObject.transform.localPosition += moveBy;
		}
	}
}
