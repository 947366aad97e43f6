// Stand-in for Moga_Input and Moga_ControllerManager (PowerA Moga controller SDK): input read from the engine's Input; a Moga Pro (or Pocket) connects when the console says so, its buttons pressed as their KeyCodes.
using System;
using System.Reflection;
using UnityEngine;

public static class Moga_Input
{
	public static void RegisterMogaController()
	{
	}

	public static bool GetKey(KeyCode key)
	{
		return Input.GetKey(key);
	}

	public static bool GetKeyDown(KeyCode key)
	{
		return Input.GetKeyDown(key);
	}

	public static bool GetKeyUp(KeyCode key)
	{
		return Input.GetKeyUp(key);
	}

	public static bool GetMouseButton(int button)
	{
		return Input.GetMouseButton(button);
	}

	public static bool GetMouseButtonDown(int button)
	{
		return Input.GetMouseButtonDown(button);
	}

	public static bool GetMouseButtonUp(int button)
	{
		return Input.GetMouseButtonUp(button);
	}

	public static Vector3 mousePosition
	{
		get { return Input.mousePosition; }
	}

	// The stick's x and y are the console's tilt (the game reads the stick in place of the accelerometer while a Moga is connected).
	public static float GetAxis(string axisName)
	{
		return axisName == "Horizontal" ? Input.acceleration.x : axisName == "Vertical" ? Input.acceleration.y : 0f;
	}
}

// The component the game finds on the object named "MogaControllerManager".
public class Moga_ControllerManager : MonoBehaviour
{
	public static event Action onMogaControllerConnected;
	public static event Action onMogaControllerDisconnected;

	static bool connected;
	static bool pro;

	public KeyCode p1ButtonA = KeyCode.JoystickButton0;
	public KeyCode p1ButtonB = KeyCode.JoystickButton1;
	public KeyCode p1ButtonX = KeyCode.JoystickButton2;
	public KeyCode p1ButtonY = KeyCode.JoystickButton3;
	public KeyCode p1ButtonL1 = KeyCode.JoystickButton4;
	public KeyCode p1ButtonR1 = KeyCode.JoystickButton5;
	public KeyCode p1ButtonStart = KeyCode.JoystickButton7;
	public KeyCode p1ButtonL2 = KeyCode.JoystickButton8;
	public KeyCode p1ButtonR2 = KeyCode.JoystickButton9;

	static Moga_ControllerManager()
	{
		Engine.OnReset += () => connected = false;
	}

	public bool isControllerMogaPro()
	{
		return pro;
	}

	static Moga_ControllerManager Find()
	{
		GameObject manager = GameObject.Find("MogaControllerManager");
		return manager ? manager.GetComponent<Moga_ControllerManager>() : null;
	}

	// The stand-in's control surface (console `connect moga [pocket]` / `disconnect moga`, tests): a Pro or a Pocket; false
	// when the scene has no MogaControllerManager.
	public static bool Connect(bool isConnected, bool isPro)
	{
		if (!Find())
			return false;
		pro = isPro;
		if (connected != isConnected)
		{
			connected = isConnected;
			Debug.Log("[Moga] " + (connected ? "connected" : "disconnected"));
			if (connected)
				onMogaControllerConnected?.Invoke();
			else
				onMogaControllerDisconnected?.Invoke();
		}
		return true;
	}

	// The stand-in's control surface (console `button NAME`, tests): presses the KeyCode held in the
	// manager's p1ButtonNAME field (A, B, X, Y, L1, L2, R1, R2, Start); false when no Moga is connected
	// or no button has that name.
	public static bool Press(string buttonName)
	{
		Moga_ControllerManager manager = Find();
		FieldInfo field = typeof(Moga_ControllerManager).GetField("p1Button" + buttonName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
		if (!connected || !manager || field == null)
			return false;
		Input.PressKey((KeyCode)field.GetValue(manager));
		return true;
	}
}
