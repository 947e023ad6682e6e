/// <summary>
/// The currency totals that GetUserDataResult writes into the saved user data.
/// </summary>
public class GetCurrencyResult
{
	public int		money;
	public int		star;
	public int		heart;
}
