/*
 * Shifts this object's local position by moveBy once at Start, when the running platform or the
 * NOOK flag matches one of the enabled platform toggles.
 */
using UnityEngine;

public class MoveIf : MonoBehaviour {
	public bool iOS;
	public bool Android;
	public bool Nook;
	public Vector3 moveBy = new Vector3(0, 0, 0);
	private bool debugiOS;
	private bool debugAndroid;
	private bool debugNook;

    void Start() {
        this.ApplyModifications();
    }	

    public void ApplyModifications() {
        if((Application.platform == RuntimePlatform.Android && Android) || (Android && debugAndroid)||
			(Application.platform == RuntimePlatform.IPhonePlayer && iOS) || (iOS && debugiOS)||
			(GameState.NOOK && Nook) || (Nook && debugNook)) {
            transform.localPosition += moveBy;
        }
    }
}
