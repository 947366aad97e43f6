/*
 * Spins the object about one local axis at Speed degrees per second: Start turns the chosen axis
 * into a unit vector, and Update scales it by the time elapsed since the last frame.
 */
using UnityEngine;

public class RotateTransform : MonoBehaviour
{
	public bool useRealTime = false;
	private float currentTime = 0;
	private float _deltaTime = 0;
	public enum RotationAxis
	{
		X,
		Y,
		Z
	}
	
	public enum RotationDirection
	{
		Left,
		Right
	}
	
	public float Speed = 50f;
	
	public RotationAxis axis;
	private Vector3 rotationVector;
	
	public RotationDirection direction;
	
	private void Start()
	{
		currentTime = Time.realtimeSinceStartup;
		if(axis==RotationAxis.X)
		{
			rotationVector =  new Vector3(1,0,0);
		}
		else if(axis==RotationAxis.Y)
		{
			rotationVector =  new Vector3(0,1,0);;
		}
		else if(axis==RotationAxis.Z)
		{
			rotationVector = new Vector3(0,0,1);
		}
	}
	
	private void Update()
	{
		if(useRealTime)
		{
			// Real-time delta ignores Time.timeScale, so the spinning continues even while the
			// game is paused.
			_deltaTime = Time.realtimeSinceStartup - currentTime;
			currentTime = Time.realtimeSinceStartup;
		}
		else
		{
			_deltaTime = Time.deltaTime;
		}
		
		// Left rotates by a positive angle and Right by a negative one; Speed 50 over 0.02 s turns
		// 1 degree.
		gameObject.transform.Rotate( rotationVector  * _deltaTime * Speed * (direction == RotationDirection.Left?1:-1));
	}
}
