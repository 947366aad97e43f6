// Stand-in for F84iCadeManager (studio iCade arcade-controller plug-in): no iCade until the console connects one; its button presses go to buttonDown / buttonUp.
using System;
using UnityEngine;

public static class F84iCadeManager
{
	// Every name the game's files use; they follow three naming schemes.
	public enum iCadeState
	{
		Up, Down, Left, Right, UpLeft, UpRight, DownLeft, DownRight,
		A, B, C, D, E, F, G, H, X, Y, L1, L2, R1, R2, W, WX, WY, DX, DY, OK, Start, MENU_BUTTON,
		B1, B2, B3, B4, B5, B6, B7, B8,
		ButtonA, ButtonB, ButtonC, ButtonD, ButtonE, ButtonF, ButtonG, ButtonH,
		BUTTON_A, BUTTON_B, BUTTON_C, BUTTON_D, BUTTON_E, BUTTON_F, BUTTON_SELECT, BUTTON_START,
		iCadeAState, iCadeTeamLogoState, iCadeUpdown, iCadeDownDown, iCadeLeftDown, iCadeRightDown, iCadeSelectState, iCadeStartState
	}

	static bool connected;
	static bool active = true;

	public static event Action<iCadeState> buttonDown;
	public static event Action<iCadeState> buttonUp;

	static F84iCadeManager()
	{
		Engine.OnReset += () =>
		{
			connected = false;
			active = true;
		};
	}

	public static void InitializeICade()
	{
	}

	// Input is ignored while inactive (e.g. during a video ad).
	public static void SetIsActive(bool isActive)
	{
		active = isActive;
	}

	// The stand-in's control surface (console `connect icade` / `disconnect icade`, tests).
	public static void Connect(bool isConnected)
	{
		connected = isConnected;
		Debug.Log("[iCade] " + (connected ? "connected" : "disconnected"));
	}

	// The stand-in's control surface (console `button NAME`, tests): a press and release of the named
	// button; false when no iCade is connected and active or no button has that name.
	public static bool Press(string buttonName)
	{
		string name = Array.Find(Enum.GetNames(typeof(iCadeState)), n => string.Equals(n, buttonName, StringComparison.OrdinalIgnoreCase));
		if (!connected || !active || name == null)
			return false;
		iCadeState button = (iCadeState)Enum.Parse(typeof(iCadeState), name);
		buttonDown?.Invoke(button);
		buttonUp?.Invoke(button);
		return true;
	}
}
