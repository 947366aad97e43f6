// Stand-in for EZ GUI's ItemSnappedDelegate (AnBSoft plug-in): told which item a UIScrollList has snapped to.
public delegate void ItemSnappedDelegate(IUIListObject item);
