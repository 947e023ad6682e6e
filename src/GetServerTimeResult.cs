/// <summary>
/// Holds a single server date and time value; it has no logic of its own.
/// </summary>
public class GetServerTimeResult
{
	public System.DateTime	server_datetime;
}
