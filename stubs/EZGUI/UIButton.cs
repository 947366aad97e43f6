// Stand-in for EZ GUI's UIButton (AnBSoft plug-in): a button with four states and sprite layers; a press goes to its input delegates, then Invoke(methodToInvoke, delay) on scriptWithMethodToInvoke.
using UnityEngine;

public class UIButton : AutoSpriteBase, IUIObject
{
	public enum CONTROL_STATE
	{
		NORMAL,
		OVER,
		ACTIVE,
		DISABLED
	}

	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public float delay;
	public object data;
	public AutoSpriteBase[] layers = new AutoSpriteBase[0];
	public bool alwaysFinishActiveTransition;
	public EZTransitionList[] transitions = { new EZTransitionList(3), new EZTransitionList(3), new EZTransitionList(3), new EZTransitionList(3) };

	protected CONTROL_STATE m_ctrlState;
	protected bool m_controlIsEnabled = true;
	protected EZTransition prevTransition;
	EZInputDelegate inputDelegate;
	int[,] m_stateIndices;

	public UIButton()
	{
		animations = new UVAnimation[] { new UVAnimation(), new UVAnimation(), new UVAnimation(), new UVAnimation() };
	}

	public object Data
	{
		get { return data; }
		set { data = value; }
	}

	public bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { SetControlState(value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED, false); }
	}

	// For each layer, its state shown in each control state (-1: hidden); every layer has the four control states.
	protected int[,] stateIndices
	{
		get
		{
			if (m_stateIndices == null || m_stateIndices.GetLength(0) != layers.Length)
			{
				m_stateIndices = new int[layers.Length, 4];
				for (int i = 0; i < layers.Length; i++)
					for (int s = 0; s < 4; s++)
						m_stateIndices[i, s] = s;
			}
			return m_stateIndices;
		}
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegate += del;
	}

	public void RemoveInputDelegate(EZInputDelegate del)
	{
		inputDelegate -= del;
	}

	public virtual void SetControlState(CONTROL_STATE s, bool suppressTransitions)
	{
		if (m_ctrlState == s)
			return;
		int prev = (int)m_ctrlState;
		m_ctrlState = s;
		if (animations[(int)s].GetFrameCount() > 0)
			SetState((int)s);
		UseStateLabel((int)s);
		m_controlIsEnabled = s != CONTROL_STATE.DISABLED;
		UpdateCollider();
		for (int i = 0; i < layers.Length; i++)
		{
			if (stateIndices[i, (int)s] != -1)
			{
				layers[i].Hide(IsHidden());
				layers[i].SetState(stateIndices[i, (int)s]);
			}
			else
				layers[i].Hide(true);
		}
		StartTransition((int)s, prev, suppressTransitions);
	}

	// The button has no state labels: its text does not change with its state.
	protected void UseStateLabel(int index)
	{
	}

	// There is no collider to fit to the button's size.
	protected void UpdateCollider()
	{
	}

	// The transition into newState from prevState starts (and, with nothing animated, is over at once).
	protected void StartTransition(int newState, int prevState, bool suppressTransition)
	{
		prevTransition = transitions[newState].list[prevState < newState ? prevState : prevState - 1];
	}

	// Waits for the running transition to end, which it already has, then goes to newState.
	protected void QueueTransition(int newState, int prevState, bool suppressTransition)
	{
		prevTransition = null;
		SetControlState((CONTROL_STATE)newState, suppressTransition);
	}

	// The stand-in's control surface (the console's `tap`): a press and release on the button, as EZ GUI reports
	// a tap. Returns false, doing nothing, when the button is disabled or inactive or UI input is locked.
	public bool Tap()
	{
		if (!m_controlIsEnabled || !gameObject.activeInHierarchy || UIManager.IsInputLocked)
			return false;
		SendInput(POINTER_INFO.INPUT_EVENT.PRESS);
		SendInput(POINTER_INFO.INPUT_EVENT.TAP);
		return true;
	}

	void SendInput(POINTER_INFO.INPUT_EVENT evt)
	{
		SetControlState(evt == POINTER_INFO.INPUT_EVENT.PRESS ? CONTROL_STATE.ACTIVE : CONTROL_STATE.NORMAL, false);
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		ptr.targetObj = this;
		ptr.activeTime = Time.realtimeSinceStartup;
		if (inputDelegate != null)
			inputDelegate(ref ptr);
		if (evt == POINTER_INFO.INPUT_EVENT.TAP && scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
			scriptWithMethodToInvoke.Invoke(methodToInvoke, delay);
	}
}
