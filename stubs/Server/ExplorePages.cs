// Stand-in for the game server's trip pages: a trip started with its price, helpers and end time,
// cancelled, or completed when its time is over or for the instant price in stars.
using System;
using System.Collections.Generic;

namespace Servers
{
    public partial class GameSide
    {
        public const int InvalidExplore = 546, RunningExplore = 547, ExploreNotOver = 550, ExploreDone = 551, InvalidEvent = 558,
            ExploreArea = 4, HelpExploreReward = 50;

        // RequestStartExploreResult: the trip's price from the table taken, its helpers (uuids of
        // user_key_friend_1..4, friends, and user_key_none_friend) kept, its time less the avatars'
        // reduce_time; 547 while a trip runs, 551 a one-time trip done, 558 an event trip without its event.
        Reply ajax_StartExplore(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            Dictionary<string, string> t = Row("db_tamhum_list", "id", q["explore_id"] ?? "");
            if (t == null) return Result(InvalidExplore);
            if (a.explore != null) return Result(RunningExplore);
            int id = int.Parse(t["id"]), done, key = q.Int("event_key", 0);
            if (t["limit"] == "0" && a.explored.TryGetValue(id, out done) && done > 0) return Result(ExploreDone);
            GameEvent ev = Events.Find(e => e.event_key == key && e.event_type == 2 && e.excute_id == id && e.start <= DateTime.Now && DateTime.Now < e.end && (e.is_repeat || !a.used_events.Contains(key)));
            if ((key != 0 || t["area_id"] == ExploreArea.ToString()) && ev == null) return Result(InvalidEvent);
            Account.Explore x = new Account.Explore { explore_id = id, is_unlimited = t["limit"] == "1" };
            int minutes = int.Parse(t["time"]) - ReduceTime(a.avata);
            for (int i = 1; i <= 5; i++)
            {
                Account h = Player(q[i < 5 ? "user_key_friend_" + i : "user_key_none_friend"]);
                if (h == null || h == a) continue;
                if (i < 5 && !a.friends.Contains(h.user_key)) return Result(InvalidInput);
                x.helpers.Add(h.user_key);
                minutes -= ReduceTime(h.avata);
            }
            int price = int.Parse(t["start_price"]);
            bool money = t["start_price_type"] == "1";
            if ((money ? a.money : a.star) < price) return Result(NeedSyncCurrency);
            if (money) a.money -= price; else a.star -= price;
            if (t["reward_type"] != "-")
            {
                x.reward_item_type = int.Parse(t["reward_type"]);
                x.reward_item_id = int.Parse(t["reward_id"]);
                x.reward_item_count = int.Parse(t["reward_count"]);
            }
            x.end = DateTime.Now.AddMinutes(Math.Max(0, minutes));
            a.explore = x;
            if (ev != null) a.used_events.Add(key);
            return Reply.Json(new { result = 0, event_key = key, use_money = money ? price : 0, use_star = money ? 0 : price });
        }

        int ReduceTime(int avata) { return int.Parse(Row("db_avata_icon_list", "id", Math.Max(1, avata).ToString())["reduce_time"]); }

        // The running trip of the request's explore_id, or the error code in code.
        Account.Explore Running(Account a, Form q, out int code)
        {
            code = a == null ? NotExistAccountFromUUID : a.explore == null ? NotExistRunningExplore : a.explore.explore_id != q.Int("explore_id", 0) ? InvalidExplore : 0;
            return code == 0 ? a.explore : null;
        }

        // RequestCancelExploreResult: the trip ends without its reward; its price is not given back.
        Reply ajax_CancelExplore(Form q)
        {
            Account a = AccountOf(q);
            int code;
            if (Running(a, q, out code) != null) a.explore = null;
            return Result(code);
        }

        // RequestCompleteExploreResult: the trip's reward granted and the trip counted. Before its end
        // the stars sent (use_star) must cover tamhum_complete_price for each started 30 minutes left,
        // which is taken: 550 otherwise. The helpers are owed HelpExploreReward coins each.
        Reply ajax_CompleteExplore(Form q)
        {
            Account a = AccountOf(q);
            int code;
            Account.Explore x = Running(a, q, out code);
            if (x == null) return Result(code);
            double left = (x.end - DateTime.Now).TotalMinutes;
            int price = left > 0 ? (int)Math.Ceiling(left / 30) * Setting("tamhum_complete_price") : 0;
            if (q.Int("use_star", 0) < price) return Result(ExploreNotOver);
            if (a.star < price) return Result(NeedSyncCurrency);
            a.star -= price;
            int have;
            if (x.reward_item_type == 1 && x.reward_item_id == 1) a.money += x.reward_item_count;
            else if (x.reward_item_type == 1 && x.reward_item_id == 2) a.star += x.reward_item_count;
            else if (x.reward_item_type == 1 && x.reward_item_id == 8) a.heart += x.reward_item_count;
            else if (x.reward_item_type == 2) a.items[x.reward_item_id] = (a.items.TryGetValue(x.reward_item_id, out have) ? have : 0) + x.reward_item_count;
            a.explored.TryGetValue(x.explore_id, out have);
            a.explored[x.explore_id] = have + 1;
            foreach (long key in x.helpers)
            {
                Account h = AccountOfKey(key);
                if (h != null) h.help_rewards.Add(new KeyValuePair<long, int>(a.user_key, HelpExploreReward));
            }
            a.explore = null;
            return Reply.Json(new { result = 0, explore_id = x.explore_id, reward_item_type = x.reward_item_type, reward_item_id = x.reward_item_id,
                reward_item_count = x.reward_item_count, use_star = price });
        }
    }
}
