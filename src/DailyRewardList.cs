/*
 * Value type holding a versioned daily reward list, whose result is read against the Result codes.
 */
using System.Collections.Generic;

public struct	DailyRewardList{
		
	public enum Result {
		Success = 0,

		DAILYREWARD_SAME_VERSION = 531,
	}

	public int				result;
	public string			version;

	/// <summary>
	/// DailyReward is a class, so copying this struct shares the same entry objects.
	/// </summary>
	public List<DailyReward> rewardList;

	public class DailyReward {

		public short day;
		public int item_id;
		public short item_type;
		public int item_count;
	}
}
