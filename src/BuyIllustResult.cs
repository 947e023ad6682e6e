/// <summary>
/// Holds an illustration purchase answer: result code, illustration id, money and stars.
/// </summary>
public class BuyIllustResult
{
	public int		result;
	public int		illust_id;
	public int		money;
	public int		star;
}
