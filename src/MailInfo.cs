/// <summary>
/// Holds one count of mail items not yet received. It is a separate type from
/// Garden_Select_Pot.MailInfo.
/// </summary>
public class MailInfo
{
	public int		item_not_recv_count;
}
