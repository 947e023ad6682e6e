/// <summary>
/// illust is the player's illust table in the form Memory.LoadIllustData keeps it.
/// </summary>
public class GetIllustResult
{
	public string[]		illust;
}
