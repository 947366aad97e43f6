using UnityEngine;

public class SpinningLoadingIcon : MonoBehaviour {
	
	public float RotationSpeed = 360f;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		this.gameObject.transform.Rotate(0f, 0f, -RotationSpeed * Time.fixedDeltaTime);
	}
}
