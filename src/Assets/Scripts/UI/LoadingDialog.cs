/*
 * Loading dialog registered as Instance in Start; Show sets its text and moves it on screen, and
 * Hide moves it far off screen instead of deactivating it.
 */
using UnityEngine;

public class LoadingDialog : MonoBehaviour {
	
	private static LoadingDialog instance;
	public static LoadingDialog Instance { get { return instance; } }
	
	public SpriteText spriteText;
	
	// Use this for initialization
	void Start () {
		instance = this;
		this.Hide();
	}
	
	public void Show (string text) {
		gameObject.transform.position = new Vector3(0f, 0f, -75f);
		spriteText.Text = text;
	}
	
	public void Hide() {
		gameObject.transform.position = new Vector3(10000f, 10000f, 10000f);
	}
	
	void Update () {
		
	}
}
