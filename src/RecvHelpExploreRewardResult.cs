/// <summary>
/// Plain reply data: a result code, the money rewarded and the count of rewards received.
/// </summary>
public class RecvHelpExploreRewardResult
{
	public int		result;
	public int		reward_money;
	public int		recv_reward_count;
}
