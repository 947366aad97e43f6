// Stand-in for EZ GUI's IEZDragDrop (AnBSoft plug-in): an object that carries a piece of data (a control's `data`).
public interface IEZDragDrop
{
	object Data { get; set; }
}
