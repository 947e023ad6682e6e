/// <summary>
/// Plain field container for the outcome of changing a cooldown tied to an event, with an int
/// result and the enum Result naming the known codes; result is an int rather than Result, so
/// compare it by casting, for example (Result)result == Result.Success when result is 0.
/// </summary>
public class ChangeCoolTimeForEventResult
{
	public enum Result
	{
		Success = 0,
		UnkownFailed = 2,

		NotExistAccountFromUUID = 502,
		NEED_SYNC_CURRENCY = 511,
		
		INVALID_EVENT_INFO = 558,
		NEED_SYNC_EVENT = 559,
		
		NOT_EXIST_COOLTIME = 557,
	}

	public int				result;
	
	public int				cooltime_id;

	public int				cooltime_item_id;
	public int				cooltime_interval;

	public int				event_key;

	public int				event_left_enable_start_time;
	public int				event_left_enable_end_time;
	
	public int				use_money;
	public int				use_star;

    public int              current_money;
	public int              current_star;
}
