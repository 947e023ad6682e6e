// Stand-in for the game server's pages that the start calls before the garden shows: the device's
// account, the server time, and the player's data that title_gamestart copies.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Servers
{
    public partial class GameSide
    {
        public const int FirstSeed = 1, RandomSeedPrefix = 1000, WaterItem = 140;

        // A new player's account (XML): its uuid, user key and public serial.
        Reply ajax_CreateNewUser(Form q)
        {
            Account a = NewAccount();
            StartGarden(a, DateTime.Now);
            return AccountXml(a, 0);
        }

        static Reply AccountXml(Account a, int code)
        {
            XElement x = new XElement("account", new XElement("error", new XAttribute("code", code)));
            if (a != null) x.Add(new XElement("uuid", a.uuid), new XElement("user_key", a.user_key), new XElement("svkey", a.svkey));
            return Reply.Xml(x);
        }

        // What a new account holds: the sprinkler (item 1) and the ladybugs ready, pot 1 planted with
        // the first seed for the seed cool time as a bought pot is, and a few watering cans.
        void StartGarden(Account a, DateTime now)
        {
            SetCoolTime(a, 1, 1, int.Parse(Row("db_garden_items", "id", "1")["regen_time"]) * 60, now);
            SetCoolTime(a, 10, 1, 30, now);
            SetCoolTime(a, 11, 1, 300, now);
            SetCoolTime(a, 5, RandomSeedPrefix + FirstSeed, Setting("shop_seed_cooltime") * 60, now.AddMinutes(Setting("shop_seed_cooltime")));
            PlantPot(a, 1, FirstSeed, now);
            a.items[WaterItem] = Account.StartWater;
        }

        static void SetCoolTime(Account a, int id, int item_id, int interval, DateTime end)
        {
            a.cooltimes[id] = new Account.CoolTime { item_id = item_id, interval = interval, end = end };
        }

        // Fills the pot's four pods with the seed's normal mandrakes, drawn by mid_prob, each growing
        // between garden_flower_growtime_min seconds and its time in minutes, as Garden_Harvest draws.
        void PlantPot(Account a, int pot, int seed, DateTime now)
        {
            Dictionary<string, string> s = Row("db_seed_list", "item_id", seed.ToString());
            for (int j = 1; j <= 4; j++)
            {
                string id = Draw(new string[] { s["mid_1"], s["mid_2"], s["mid_3"] }, new int[] { int.Parse(s["mid_prob_1"]), int.Parse(s["mid_prob_2"]), int.Parse(s["mid_prob_3"]) });
                int total = random.Next(Setting("garden_flower_growtime_min"), int.Parse(Row("db_mand_list_normal", "id", id)["time"]) * 60 + 1);
                Account.Flower f = new Account.Flower { pod_key = nextKey++, podid = (pot - 1) * 4 + j, mandrakeid = int.Parse(id), total = total, end = now.AddSeconds(total) };
                a.flowers[f.podid] = f;
            }
        }

        // AccountInfo_v2; 502 when the device is not known.
        Reply ajax_GetAccountInfo_v2(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            return Reply.Json(new { result = 0, accountType = a.account_type, accountID = a.account_id });
        }

        // GetServerTimeResult: the server's local time.
        Reply ajax_GetServerTime(Form q)
        {
            return Reply.Json(new { result = 0, server_datetime = Time(DateTime.Now) });
        }

        // GetCurrencyResult.
        Reply ajax_GetCurrency(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            return Reply.Json(new { result = 0, money = a.money, star = a.star, heart = a.heart });
        }

        // The cool times (XML rows): seconds left, the whole interval, the item.
        Reply ajax_GetCooltimeData_v2(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return NoXml(NotExistAccountFromUUID);
            DateTime now = DateTime.Now;
            XElement x = new XElement("cooltimes");
            foreach (KeyValuePair<int, Account.CoolTime> c in a.cooltimes)
                x.Add(new XElement("row", new XAttribute("id", c.Key), new XAttribute("endtime_scalar_origin", c.Value.interval),
                    new XAttribute("resttime_scalar", c.Value.RestSeconds(now)), new XAttribute("item_id", c.Value.item_id)));
            return Reply.Xml(x);
        }

        // FlowerDataList2: the flowers by pod id.
        Reply ajax_GetFlowerList(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            List<object> rows = new List<object>();
            foreach (Account.Flower f in a.flowers.Values) rows.Add(FlowerJson(f, DateTime.Now));
            return Reply.Json(new { result = 0, flowerDatas = rows });
        }

        // A FlowerDataList2.FlowerData: resttime is the seconds since the end, negative while growing.
        static object FlowerJson(Account.Flower f, DateTime now)
        {
            return new { pod_key = f.pod_key, podid = f.podid, mandrakeid = f.mandrakeid, starttime_vector = Time(f.end.AddSeconds(-f.total)),
                endtime_scalar = f.total, endtime_scalar_origin = f.total, rare = f.rare, seedtype = f.seedtype, resttime = (int)Math.Floor((now - f.end).TotalSeconds) };
        }

        // GetIllustResult: "1" for each seed item id bought, "0" for the others.
        Reply ajax_GetIllust(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            int length = 100;
            foreach (int id in a.illusts) length = Math.Max(length, id + 1);
            string[] illust = new string[length];
            for (int i = 0; i < length; i++) illust[i] = a.illusts.Contains(i) ? "1" : "0";
            return Reply.Json(new { result = 0, illust = illust });
        }

        // GetInventoryResult: the count held of item_id.
        Reply ajax_GetInventoryValue(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            int id = q.Int("item_id", 0), count;
            a.items.TryGetValue(id, out count);
            return Reply.Json(new { result = 0, item_id = id, item_count = count });
        }
    }
}
