/// <summary>
/// Plain reply data holding only a result code.
/// </summary>
public class RequestCancelExploreResult
{
	public int		result;
}
