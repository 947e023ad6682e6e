// Stand-in for the game server's record of one player, kept in memory by GameSide.
using System;
using System.Collections.Generic;

namespace Servers
{
    public class Account
    {
        public const int StartMoney = 1000, StartStar = 10;

        public string uuid;
        public long user_key;
        // 0 none, 1 nickname account, 2 Facebook account (AccountInfo_v2.accountType), and its id.
        public int account_type;
        public string account_id;

        public string nick = "";
        public string comment = "";
        public int avata = 1, avata_illust, badge_id;
        public int cnt_mandrake, cnt_illust;

        public int money = StartMoney, star = StartStar, heart;

        public DateTime last_play_day;
        public int consecutive_play_day;
        public DateTime daily_reward_day;

        // By cool time id: the pots (5..8), the sprinkler (1), the draw (4), the ladybugs (10+).
        public readonly Dictionary<int, CoolTime> cooltimes = new Dictionary<int, CoolTime>();

        public class CoolTime
        {
            public int item_id;
            public int interval;
            public DateTime end;

            public int RestSeconds(DateTime now) { return Math.Max(0, (int)Math.Ceiling((end - now).TotalSeconds)); }
        }
    }
}
