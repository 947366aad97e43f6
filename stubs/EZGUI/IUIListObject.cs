// Stand-in for EZ GUI's IUIListObject (AnBSoft plug-in): an item of a UIScrollList, with its place in the list.
public interface IUIListObject : IUIObject
{
	int Index { get; set; }
}
