using UnityEngine;

public class AlignObject : MonoBehaviour {

	public float leftValue;
	public float rightValue;
	public float currentCenter;		// This is the current x location
	private float alignedCenter;

	public float gizmoLineLength = 3.0f;

	// Use this for initialization
	void Start () 
	{
		alignedCenter = ( leftValue + rightValue ) / 2f;
		Vector3 localPos = base.transform.localPosition;
		localPos.x = alignedCenter;
		
		// update our local position with the alignedCenter X value and do nothing else.
		base.transform.localPosition = localPos;

	}

	void OnDrawGizmosSelected()
	{
		drawLineForValue( leftValue, Color.red );
		drawLineForValue( rightValue, Color.red);
		drawLineForValue( currentCenter, Color.blue);

		alignedCenter = ( leftValue + rightValue ) / 2f;

		drawLineForValue( alignedCenter, Color.green);
	}
	
	void drawLineForValue( float _value, Color _color )
	{
		Gizmos.color = _color;
		Vector3 topVec3 = new Vector3();
		topVec3.x = (base.gameObject.transform.position.x + _value);
		topVec3.y += base.gameObject.transform.position.y + gizmoLineLength/2;
		Vector3 bottomVec3 = topVec3;
		bottomVec3.y -= gizmoLineLength;
		
		Gizmos.DrawLine(topVec3, bottomVec3);
	}
}
