/// <summary>
/// accountType: 0 no account, 1 Facebook account, 2 e-mail account; accountID is that account's id.
/// </summary>
public class AccountInfo_v2
{
	public int		result;
	public int		accountType;
	public string	accountID;
}
