// Stand-in for EZ GUI's EZTransition (AnBSoft plug-in): a control's state-change effect; with nothing animated it ends as it starts.
public class EZTransition
{
	public bool IsRunning()
	{
		return false;
	}

	public void StopSafe()
	{
	}
}
