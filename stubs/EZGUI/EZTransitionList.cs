// Stand-in for EZ GUI's EZTransitionList (AnBSoft plug-in): the transitions into one control state, one from each other state.
public class EZTransitionList
{
	public EZTransition[] list;

	public EZTransitionList(int count)
	{
		list = new EZTransition[count];
		for (int i = 0; i < count; i++)
			list[i] = new EZTransition();
	}
}
