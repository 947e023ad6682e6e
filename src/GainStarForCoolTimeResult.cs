/// <summary>
/// id, item_id and endtime are the restarted cool time.
/// </summary>
public class GainStarForCoolTimeResult
{
	public int		result;
	public int		id;
	public int		item_id;
	public int		endtime;
	public int		gain_money;
	public int		gain_star;
}
