// Stand-in for EZ GUI's UIManager (AnBSoft plug-in): the UI input hub; while input is locked, control taps are ignored.
using UnityEngine;

public class UIManager : MonoBehaviour
{
	static UIManager s_instance;

	int inputLockCount;

	public Camera rayCamera { get; set; }

	// The scene's UIManager, made when the scene has none.
	public static UIManager instance
	{
		get
		{
			if (s_instance == null)
			{
				Object[] found = FindObjectsOfType(typeof(UIManager));
				s_instance = found.Length > 0 ? (UIManager)found[0] : new GameObject("UIManager").AddComponent<UIManager>();
			}
			return s_instance;
		}
	}

	internal static bool IsInputLocked
	{
		get { return s_instance != null && s_instance.inputLockCount > 0; }
	}

	// Rays are not cast here, so the camera is not kept.
	public void AddCamera(Camera cam, LayerMask mask, float depth, int index)
	{
	}

	public void LockInput()
	{
		inputLockCount++;
	}

	public void UnlockInput()
	{
		if (inputLockCount > 0)
			inputLockCount--;
	}
}
