// Stand-in for EZ GUI's IUIObject (AnBSoft plug-in): a control, reached through its GameObject.
using UnityEngine;

public interface IUIObject : IEZDragDrop
{
	GameObject gameObject { get; }
}
