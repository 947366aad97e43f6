/*
 * Each frame, after the normal updates, places the right mesh just past the left mesh's width plus
 * a gap, then shifts both meshes together so the pair's midpoint lands at centerPoint measured
 * from this object's local x. Both meshes are moved through their local positions, and a red gizmo
 * line marks centerPoint when the object is selected.
 */
using UnityEngine;

public class AlignAndPositionMeshes : MonoBehaviour {

	public GameObject leftMeshGameObject;
	public GameObject rightMeshGameObject;
	
	Mesh leftMesh;
	Mesh rightMesh;

	public float centerPoint;
	public float spaceBetweenMeshes;

	float widthOfCombinedMeshes;


	void OnEnable()
	{

	}

	void LateUpdate()
	{
		MeshFilter leftMeshFilter = leftMeshGameObject.GetComponent<MeshFilter>();
		MeshFilter rightMeshFilter = rightMeshGameObject.GetComponent<MeshFilter>();

		// If either object has no MeshFilter, nothing moves that frame.
		if( !leftMeshFilter || !rightMeshFilter )
		{
			return;
		}

		leftMesh = leftMeshFilter.sharedMesh;
		rightMesh = rightMeshFilter.sharedMesh;

		Vector3 leftMeshPosition = leftMeshGameObject.transform.localPosition;
		Vector3 rightMeshPosition = rightMeshGameObject.transform.localPosition;

		// Widths come from sharedMesh bounds, which are in mesh space, so transform scale is not
		// counted. Example: left at x=0 with width 2 and a gap of 0.5 puts the right mesh at 2.5.
		rightMeshPosition.x = leftMeshPosition.x + leftMesh.bounds.size.x + spaceBetweenMeshes;
		rightMeshGameObject.transform.localPosition = rightMeshPosition;


		widthOfCombinedMeshes = leftMesh.bounds.size.x + spaceBetweenMeshes + rightMesh.bounds.size.x;

		// This treats the left mesh's local x as the pair's left edge. Continuing the example, a
		// right width of 1 gives a total of 3.5 and a midpoint of 1.75.
		float combinedCenter = leftMeshGameObject.transform.localPosition.x + widthOfCombinedMeshes / 2f;

		// With this object at x=0 and centerPoint 0, the offset is -1.75, so left ends at -1.75
		// and right at 0.75.
		float offsetX = (base.gameObject.transform.localPosition.x + centerPoint) - combinedCenter;

		Vector3 leftMeshLocalPosition = leftMeshGameObject.transform.localPosition;
		Vector3 rightMeshLocalPosition = rightMeshGameObject.transform.localPosition;

		leftMeshLocalPosition.x += offsetX;
		rightMeshLocalPosition.x += offsetX;

		leftMeshGameObject.transform.localPosition = leftMeshLocalPosition;
		rightMeshGameObject.transform.localPosition = rightMeshLocalPosition;
	}


	void OnDrawGizmosSelected()
	{
		drawLineForValue( centerPoint, Color.red);
	}


	void drawLineForValue( float _value, Color _color )
	{
		float gizmoLineLength = 2.0f;

		Gizmos.color = _color;
		Vector3 topVec3 = new Vector3();
		topVec3.x = (base.gameObject.transform.position.x + _value);
		topVec3.y += base.gameObject.transform.position.y + gizmoLineLength/2;
		Vector3 bottomVec3 = topVec3;
		bottomVec3.y -= gizmoLineLength;
		
		Gizmos.DrawLine(topVec3, bottomVec3);
	}

}
