using UnityEngine;
using System.Collections.Generic;

// The base of the panels' gamepad controllers: groups of buttons in a column (up and down move between groups), buttons
// in a row within a group (left and right). The Moga's stick or D-pad (arrow keys) and the iCade's stick move the
// selection; the Moga's or iCade's A confirms it, and Action does what the selected button stands for.
public class PanelGamepadController : MonoBehaviour
{
	protected List<PanelButtonGroup> buttonGroups = new List<PanelButtonGroup>();
	protected PanelButton _selectedButton;
	
	private int groupIndex;
	private int buttonIndex;
	private int moveX;
	private int moveY;
	private bool confirm;
	private bool stickHeld;
	private Vector3 highlightScale;
	private Moga_ControllerManager mogaManager;
	
	protected void Awake()
	{
		GameObject manager = GameObject.Find("MogaControllerManager");
		if(manager != null)
		{
			mogaManager = manager.GetComponent<Moga_ControllerManager>();
		}
	}
	
	protected virtual void OnEnable()
	{
		F84iCadeManager.buttonDown += OnControllerButtonDown;
	}
	
	protected virtual void OnDisable()
	{
		F84iCadeManager.buttonDown -= OnControllerButtonDown;
		Highlight(false);
		_selectedButton = null;
	}
	
	private void OnControllerButtonDown(F84iCadeManager.iCadeState button)
	{
		switch(button)
		{
		case F84iCadeManager.iCadeState.Up:
			moveY = -1;
			break;
		case F84iCadeManager.iCadeState.Down:
			moveY = 1;
			break;
		case F84iCadeManager.iCadeState.Left:
			moveX = -1;
			break;
		case F84iCadeManager.iCadeState.Right:
			moveX = 1;
			break;
		case F84iCadeManager.iCadeState.A:
		case F84iCadeManager.iCadeState.B1:
			confirm = true;
			break;
		}
	}
	
	void Update()
	{
		int x = moveX;
		int y = moveY;
		bool act = confirm;
		moveX = moveY = 0;
		confirm = false;
		
		if(Moga_Input.GetKeyDown(KeyCode.UpArrow)) y = -1;
		if(Moga_Input.GetKeyDown(KeyCode.DownArrow)) y = 1;
		if(Moga_Input.GetKeyDown(KeyCode.LeftArrow)) x = -1;
		if(Moga_Input.GetKeyDown(KeyCode.RightArrow)) x = 1;
		if(mogaManager != null && InputManager.isMogaControllerConnected && Moga_Input.GetKeyDown(mogaManager.p1ButtonA))
		{
			act = true;
		}
		
		// The Moga's stick moves once each time it is pushed out of the middle
		float stickX = InputManager.MogaLeftNubAxisX;
		float stickY = InputManager.MogaLeftNubAxisY;
		if(Mathf.Abs(stickX) < 0.5f && Mathf.Abs(stickY) < 0.5f)
		{
			stickHeld = false;
		}
		else if(!stickHeld)
		{
			stickHeld = true;
			if(Mathf.Abs(stickX) > Mathf.Abs(stickY))
			{
				x = stickX > 0f ? 1 : -1;
			}
			else
			{
				y = stickY > 0f ? -1 : 1;
			}
		}
		
		if(x != 0 || y != 0)
		{
			Move(x, y);
		}
		else if(act && _selectedButton != null)
		{
			Action();
			if(_selectedButton != null && gameObject.activeInHierarchy)
			{
				foreach(PanelButtonGroup group in buttonGroups)
				{
					group.updateGroup();
				}
				if(!buttonGroups[groupIndex].buttons.Contains(_selectedButton))
				{
					Select(groupIndex, buttonIndex, 1);
				}
			}
		}
	}
	
	// The first move selects the first button; then up and down go to the next group that has buttons, keeping the column
	private void Move(int x, int y)
	{
		if(_selectedButton == null || groupIndex >= buttonGroups.Count)
		{
			Select(0, 0, 1);
			return;
		}
		if(y == 0)
		{
			Select(groupIndex, buttonIndex + x, 0);
			return;
		}
		for(int g = groupIndex + y; g >= 0 && g < buttonGroups.Count; g += y)
		{
			buttonGroups[g].updateGroup();
			if(buttonGroups[g].buttons.Count > 0)
			{
				Select(g, buttonIndex, 0);
				return;
			}
		}
	}
	
	// Selects a button of the group (clamped), else of the next group in the direction step that has buttons
	private void Select(int group, int button, int step)
	{
		PanelButton previous = _selectedButton;
		Highlight(false);
		_selectedButton = null;
		for(int g = group; g >= 0 && g < buttonGroups.Count; g += step)
		{
			List<PanelButton> buttons = buttonGroups[g].buttons;
			if(buttons.Count > 0)
			{
				groupIndex = g;
				buttonIndex = Mathf.Clamp(button, 0, buttons.Count - 1);
				_selectedButton = buttons[buttonIndex];
				break;
			}
			if(step == 0)
			{
				break;
			}
		}
		if(_selectedButton == null)
		{
			return;
		}
		Highlight(true);
		ScrollPanelButton scrollButton = _selectedButton as ScrollPanelButton;
		string name = _selectedButton.button != null ? _selectedButton.button.name : "";
		if(scrollButton != null && scrollButton.listItemContainer != null)
		{
			name = scrollButton.listItemContainer.name + (scrollButton.highlightObject != null && scrollButton.highlightObject != scrollButton.listItemContainer.gameObject ? " (" + scrollButton.highlightObject.name + ")" : "");
			if(scrollButton.scrollList != null)
			{
				scrollButton.scrollList.ScrollToItem(scrollButton.listItemContainer, 0.25f);
			}
		}
		if(_selectedButton != previous)
		{
			Debug.Log("Gamepad: " + name);
		}
	}
	
	// The selected button's highlight (its highlight object, else the button) is drawn a tenth larger
	private void Highlight(bool on)
	{
		ScrollPanelButton scrollButton = _selectedButton as ScrollPanelButton;
		GameObject highlight = scrollButton != null && scrollButton.highlightObject != null ? scrollButton.highlightObject : _selectedButton != null && _selectedButton.button != null ? _selectedButton.button.gameObject : null;
		if(highlight == null)
		{
			return;
		}
		if(on)
		{
			highlightScale = highlight.transform.localScale;
		}
		highlight.transform.localScale = on ? highlightScale * 1.1f : highlightScale;
	}
	
	// A plain button does what a tap on it does; the controllers' own buttons act in their Action, then call this (their
	// act may have taken the panel away, and the selection with it)
	protected virtual void Action()
	{
		if(_selectedButton == null)
		{
			return;
		}
		System.Type type = _selectedButton.GetType();
		UIActionBtn button = _selectedButton.button;
		if((type == typeof(PanelButton) || type == typeof(ScrollPanelButton)) && button != null && button.controlIsEnabled && button.scriptWithMethodToInvoke != null && button.methodToInvoke != "")
		{
			button.scriptWithMethodToInvoke.Invoke(button.methodToInvoke, button.delay);
		}
	}
	
	protected void removeButtonGroup(PanelButtonGroup group)
	{
		int index = buttonGroups.IndexOf(group);
		if(index < 0)
		{
			return;
		}
		bool wasSelected = _selectedButton != null && index == groupIndex;
		buttonGroups.RemoveAt(index);
		if(wasSelected)
		{
			Highlight(false);
			Select(Mathf.Min(index, buttonGroups.Count - 1), buttonIndex, -1);
		}
		else if(index < groupIndex)
		{
			groupIndex--;
		}
	}
}
