/*
 * Publishes the last started popup through Instance and sends a cancel press to its own object as
 * requestStop.
 */
using UnityEngine;

public class SupplyDropPopup : MonoBehaviour {
	private static SupplyDropPopup instance;
	public static SupplyDropPopup Instance {
		get {
			return instance;
		}
	}
	void Start () {
		instance = this;
	}
	public void OnCancelSupplyDropPopupPressed() {
		this.gameObject.SendMessage("requestStop");
	}
	void Update () {
	}
}
