// A friend shown in an invite or send-gifts pane: Facebook id, first name and picture URL
public class InvitePanelInfo
{
	public string id = string.Empty;
	public string name = string.Empty;
	public string picUrl = string.Empty;
}
