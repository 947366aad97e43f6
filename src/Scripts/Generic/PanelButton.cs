using UnityEngine;

// A button a panel's gamepad controller can select; confirming a plain one acts as a tap on it does.
[System.Serializable]
public class PanelButton
{
	public UIActionBtn button;
}
