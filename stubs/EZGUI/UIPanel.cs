// Stand-in for EZ GUI's UIPanel (AnBSoft plug-in): a menu panel; Type is the game's own enum of panel indices.
public class UIPanel : UIPanelBase
{
	public enum Type
	{
		Game = 1,
		Pause = 7
	}
}
