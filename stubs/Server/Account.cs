// Stand-in for the game server's record of one player, kept in memory by GameSide.
using System;
using System.Collections.Generic;

namespace Servers
{
    public partial class Account
    {
        public const int StartMoney = 1000, StartStar = 10, StartWater = 3;

        public string uuid;
        public long user_key;
        // The player's public serial (svkey): the invite code and the key shown to support.
        public string svkey;
        // 0 none, 1 Facebook account, 2 e-mail account, and its id; for an e-mail account the
        // password, question and answer as the client sends them (hashed, the question escaped).
        public int account_type;
        public string account_id;
        public string password, question, answer;

        public string nick = "";
        public string comment = "";
        public int avata = 1, avata_illust, badge_id;
        public int cnt_mandrake, cnt_illust;

        public int money = StartMoney, star = StartStar, heart;

        public DateTime last_play_day;
        public int consecutive_play_day;
        public DateTime daily_reward_day;

        // By cool time id: the pots (5..8), the sprinkler (1), the draw (4), the ladybugs (10, 11).
        public readonly Dictionary<int, CoolTime> cooltimes = new Dictionary<int, CoolTime>();
        // By pod id: pot p holds pods (p-1)*4+1 .. (p-1)*4+4.
        public readonly SortedDictionary<int, Flower> flowers = new SortedDictionary<int, Flower>();
        // Item counts by item id (140 the watering can); the seed item ids bought (the illust table).
        public readonly Dictionary<int, int> items = new Dictionary<int, int>();
        public readonly HashSet<int> illusts = new HashSet<int>();
        public readonly List<Mail> mails = new List<Mail>();
        public readonly List<long> friends = new List<long>();
        // Event keys used up; trips done by id; the trip running, or null.
        public readonly HashSet<int> used_events = new HashSet<int>();
        public readonly Dictionary<int, int> explored = new Dictionary<int, int>();
        public Explore explore;

        public class CoolTime
        {
            public int item_id;
            public int interval;
            public DateTime end;

            public int RestSeconds(DateTime now) { return Math.Max(0, (int)Math.Ceiling((end - now).TotalSeconds)); }
        }

        // A flower of seed type seedtype growing mandrake mandrakeid (0 a weed) of table rare
        // (0 normal, 1 rare) for total seconds up to end.
        public class Flower
        {
            public long pod_key;
            public int podid, mandrakeid, rare, seedtype, total;
            public DateTime end;
        }

        public class Mail
        {
            public long key;
            public string text;
            public int item_type, item_id, item_count;
        }

        public class Explore
        {
            public int explore_id, reward_item_type, reward_item_id, reward_item_count;
            public bool is_unlimited;
            public DateTime end;
            public readonly List<long> helpers = new List<long>();
        }
    }
}
