using System.Collections.Generic;

// A row of gamepad-selectable buttons (left and right move within it); updateGroup refits the row to what it stands for.
public class PanelButtonGroup
{
	public List<PanelButton> buttons = new List<PanelButton>();
	
	public virtual void updateGroup()
	{
	}
}
