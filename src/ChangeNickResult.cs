/// <summary>
/// Holds a nickname change answer: result code, the new nick and the stars used.
/// </summary>
public class ChangeNickResult
{
	public int		result;
	public string	nick;
	public int		use_star;
}
