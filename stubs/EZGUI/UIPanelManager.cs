// Stand-in for EZ GUI's UIPanelManager (AnBSoft plug-in): shows one of its child panels at a time. BringIn dismisses
// the current panel (deactivated when it asks to be, so its scripts get OnDisable) and activates the named one (OnEnable)
// and prints "Panel: NAME".
using System.Collections;
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
	public enum MENU_DIRECTION
	{
		Auto
	}

	public static UIPanelManager instance;

	UIPanelBase curPanel;

	public UIPanelBase CurrentPanel
	{
		get { return curPanel; }
	}

	// The first of its panels that is active at the start is the current one.
	void Awake()
	{
		if (instance == null)
			instance = this;
		for (int i = 0; i < transform.childCount && curPanel == null; i++)
			if (transform.GetChild(i).gameObject.activeSelf)
				curPanel = transform.GetChild(i).GetComponent<UIPanelBase>();
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// The direction is ignored here; EZ GUI's UIPanelManager uses it to choose the forward or
	/// backward transition.
	/// </summary>
	public void BringIn(string panelName, MENU_DIRECTION dir)
	{
		BringIn(panelName);
	}

	public void BringIn(string panelName)
	{
		UIPanelBase panel = null;
		for (int i = 0; i < transform.childCount && panel == null; i++)
			if (transform.GetChild(i).name == panelName)
				panel = transform.GetChild(i).GetComponent<UIPanelBase>();
		if (panel == null)
		{
			Debug.Log("UIPanelManager " + name + " has no panel " + panelName);
			return;
		}
		if (panel == curPanel && panel.gameObject.activeSelf)
			return;
		DismissImmediate();
		curPanel = panel;
		Debug.Log("Panel: " + panelName);
		panel.gameObject.SetActive(true);
	}

	// The panel's transition out ends with the next frame: until then its objects stay active even if it asks to be
	// deactivated (the code that follows a Dismiss still finds them).
	public void Dismiss()
	{
		UIPanelBase panel = curPanel;
		curPanel = null;
		if (panel != null)
			StartCoroutine(EndTransition(panel));
	}

	IEnumerator EndTransition(UIPanelBase panel)
	{
		yield return null;
		if (panel != curPanel && panel.deactivateAllOnDismiss)
			panel.gameObject.SetActive(false);
	}

	public void DismissImmediate()
	{
		if (curPanel != null && curPanel.deactivateAllOnDismiss)
			curPanel.gameObject.SetActive(false);
		curPanel = null;
	}
}
