/*
 * Plain data for a running trip: the result code, trip id, seconds left, reward type, id and
 * count, the count and whether the trip is unlimited. It also holds a list of helper friends, each
 * with profile fields and whether that friend is the player's friend.
 */
using System.Collections.Generic;

/// <summary>
/// result 548 (NotExistRunningExpore) when no trip is running.
/// </summary>
public class GetRunningExploreResult
{
	public int		result;
	public int		explore_id;
	public int		left_complete_in_second;

	public int		reward_item_type;
	public int		reward_item_id;
	public int		reward_item_count;

	public int		explred_count;
	public bool		is_unlimited_type;

	public List<HelperFriend>	helper_friend_list;

	public class HelperFriend
	{
		public long		user_key;
		public string	nick;
		public int		avata;
		public int		cnt_mandrake;
		public int		cnt_illust;
		public string	comment;
		public bool		is_my_friend;
	}
}
