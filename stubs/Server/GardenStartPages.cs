// Stand-in for the game server's pages that the main game scene calls as it starts: the profile
// with the daily reward state, the daily reward list, the events, the mail count, the running trip.
using System;
using System.Collections.Generic;
using System.Net;
using System.Xml.Linq;

namespace Servers
{
    public partial class GameSide
    {
        public const int DailyRewardSameVersion = 531, NotExistRunningExplore = 548;
        public const string DailyRewardVersion = "1";
        // The daily rewards of days 1..7: item_type (1 a currency: item_id 1 coins, 2 stars, 8
        // hearts; 2 an item), item_id, item_count.
        static readonly int[,] DailyRewards = { { 1, 1, 100 }, { 2, WaterItem, 1 }, { 1, 1, 200 }, { 1, 2, 1 }, { 2, WaterItem, 2 }, { 1, 1, 300 }, { 1, 2, 3 } };

        // The profile (XML). Counts, comment, avatar and avatar illust given are stored first; a first
        // call of the day counts the consecutive play days, 1..7 and then 1 again.
        Reply ajax_GetUserProperties_v2(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return NoXml(NotExistAccountFromUUID);
            a.cnt_mandrake = q.Int("cnt_Mandrake", a.cnt_mandrake);
            a.cnt_illust = q.Int("cnt_Illust", a.cnt_illust);
            if (q["Comment"] != null) a.comment = WebUtility.UrlDecode(q["Comment"]);
            a.avata = q.Int("Avata", a.avata);
            a.avata_illust = q.Int("AvataIllust", a.avata_illust);

            DateTime now = DateTime.Now;
            if (a.last_play_day != now.Date)
            {
                a.consecutive_play_day = a.last_play_day == now.Date.AddDays(-1) && a.consecutive_play_day < 7 ? a.consecutive_play_day + 1 : 1;
                a.last_play_day = now.Date;
            }
            return Reply.Xml(new XElement("user",
                new XElement("nickname", a.nick), new XElement("comment", a.comment), new XElement("avata", a.avata),
                new XElement("avataillust", a.avata_illust), new XElement("badge_id", a.badge_id),
                new XElement("cntmandrake", a.cnt_mandrake), new XElement("cntillust", a.cnt_illust),
                new XElement("consecutive_play_day", a.consecutive_play_day),
                new XElement("daily_reward_recv_today", a.daily_reward_day == now.Date ? 1 : 0),
                new XElement("left_next_day_per_second", (int)(now.Date.AddDays(1) - now).TotalSeconds)));
        }

        // DailyRewardList: the list, or 531 with the version when the client has this version.
        Reply ajax_GetDailyRewardList(Form q)
        {
            if (q["version"] == DailyRewardVersion) return Reply.Json(new { result = DailyRewardSameVersion, version = DailyRewardVersion });
            List<object> list = new List<object>();
            for (int i = 0; i < DailyRewards.GetLength(0); i++)
                list.Add(new { day = i + 1, item_type = DailyRewards[i, 0], item_id = DailyRewards[i, 1], item_count = DailyRewards[i, 2] });
            return Reply.Json(new { result = 0, version = DailyRewardVersion, rewardList = list });
        }

        // EventEnableListResult: the events running now that the player has not used up.
        Reply ajax_GetEventEnableList(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            DateTime now = DateTime.Now;
            List<object> list = new List<object>();
            foreach (GameEvent e in Events)
                if (e.start <= now && now < e.end && (e.is_repeat || !a.used_events.Contains(e.event_key)))
                    list.Add(new { event_key = e.event_key, event_type = e.event_type, excute_id = e.excute_id, is_repeat = e.is_repeat, name = e.name,
                        left_enable_start_time = (int)(e.start - now).TotalSeconds, left_enable_end_time = (int)(e.end - now).TotalSeconds });
            return Reply.Json(new { result = 0, event_state_list = list });
        }

        // MailInfo: the mails not received yet.
        Reply ajax_GetMailCount_v2(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            return Reply.Json(new { result = 0, item_not_recv_count = a.mails.Count });
        }

        // GetRunningExploreResult of the trip running, with its helpers; 548 when none runs.
        Reply ajax_GetRunningExploreState(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            Account.Explore e = a.explore;
            if (e == null) return Result(NotExistRunningExplore);
            List<object> helpers = new List<object>();
            foreach (long key in e.helpers)
            {
                Account h = AccountOfKey(key);
                if (h != null) helpers.Add(new { user_key = h.user_key, nick = h.nick, avata = h.avata, cnt_mandrake = h.cnt_mandrake, cnt_illust = h.cnt_illust, comment = h.comment, is_my_friend = a.friends.Contains(key) });
            }
            int done;
            a.explored.TryGetValue(e.explore_id, out done);
            return Reply.Json(new { result = 0, explore_id = e.explore_id, left_complete_in_second = Math.Max(0, (int)Math.Ceiling((e.end - DateTime.Now).TotalSeconds)),
                reward_item_type = e.reward_item_type, reward_item_id = e.reward_item_id, reward_item_count = e.reward_item_count,
                explred_count = done, is_unlimited_type = e.is_unlimited, helper_friend_list = helpers });
        }
    }
}
