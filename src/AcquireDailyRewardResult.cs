/// <summary>
/// Holds a daily reward answer: a result code, the day, and the item's type, id and count.
/// </summary>
public class AcquireDailyRewardResult
{
	public int		result;
	public int		reward_day;
	public int		item_type;
	public int		item_id;
	public int		item_count;
}
