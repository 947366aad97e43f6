/*
 * Message dialog with heading and text, registered as Instance in Start and shown or hidden by
 * moving it on or off screen; the okay button hides it.
 */
using UnityEngine;

public class OkayButtonDialog : MonoBehaviour {
	
	public SpriteText heading;
	public SpriteText description;
	
	private static OkayButtonDialog instance;
	public static OkayButtonDialog Instance { get { return instance; } }
	
	private MonoBehaviour onOkayClickedScript;
	private string onOkayClickedMethod;
	
	// Use this for initialization
	void Start () {
		instance = this;
		this.Hide();
	}
	
	public void Show (string heading, string text, MonoBehaviour onOkayClickedScript = null, string onOkayClickedMethod = null ) {
		gameObject.transform.position = new Vector3(0f, 0f, -75f);
		this.heading.Text = heading;
		this.description.Text = text;
		this.onOkayClickedScript = onOkayClickedScript;
		this.onOkayClickedMethod = onOkayClickedMethod;
	}
	
	public void Hide() {
		gameObject.transform.position = new Vector3(10000f, 10000f, 10000f);
		
		// Any script and method stored by the last Show are invoked by name on each Hide; they are
		// not cleared afterward.
		if ( onOkayClickedScript )
			onOkayClickedScript.Invoke(onOkayClickedMethod, 0f);
	}
	
	public void OnOkayButtonClicked() {
		Hide();
	}
	
	void Update () {
		
	}
}
