/// <summary>
/// The result field holds a Result code as an int.
/// </summary>
public class CoolTimeChangeForPotResult
{
	public enum Result
	{
		SUCCESS = 0,
		UnkownFailed = 2,

		NotExistAccountFromUUID = 502,
		NEED_SYNC_CURRENCY = 511,
		NEED_SYNC_COOLTIME = 537,
		NOT_EXIST_COOLTIME = 557,
	}

	public int		result;

	public int		cooltime_id;
	public int		cooltime_item_id;
	public int		cooltime_interval;

	public int		use_money;
	public int		use_star;
}
