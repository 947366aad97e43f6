// Stand-in for EZ GUI's UIPanelBase (AnBSoft plug-in): a panel (a child of a UIPanelManager, found by its object's name), with its index;
// a dismissed panel's objects stay active unless it asks to be deactivated.
using UnityEngine;

public abstract class UIPanelBase : MonoBehaviour
{
	public int index;
	public bool deactivateAllOnDismiss;
}
