// Stand-in for EZ GUI's UIActionBtn (AnBSoft plug-in): a UIButton used for actions; it adds nothing to UIButton.
public class UIActionBtn : UIButton
{
}
