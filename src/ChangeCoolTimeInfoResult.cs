/// <summary>
/// A success flag with no numeric result code; money and star are the amounts spent.
/// </summary>
public class ChangeCoolTimeInfoResult
{
	public bool		is_success;
	public int		id;
	public int		item_id;
	public int		endtime;
	public int		money;
	public int		star;
}
