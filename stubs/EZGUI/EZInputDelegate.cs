// Stand-in for EZ GUI's EZInputDelegate (AnBSoft plug-in): a control's input handler.
public delegate void EZInputDelegate(ref POINTER_INFO ptr);
