// Stand-in for EZ GUI's POINTER_INFO (AnBSoft plug-in): what a control's input delegates get for a pointer event.
public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		PRESS,
		TAP,
		DRAG
	}

	public INPUT_EVENT evt;
	public IUIObject targetObj;
	public float activeTime;
}
