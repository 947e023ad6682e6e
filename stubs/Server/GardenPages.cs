// Stand-in for the game server's garden pages: harvesting, watering and the sprinkler's rain, new
// pots, planting seeds (bought, drawn or from an event) and the ladybugs' gains.
using System;
using System.Collections.Generic;

namespace Servers
{
    public partial class Account
    {
        // Mandrakes harvested by rare * 1000 + id; rains owed for a first find or a mastery.
        public readonly Dictionary<int, int> harvested = new Dictionary<int, int>();
        public int rains;
    }

    public partial class GameSide
    {
        public static class GardenCode
        {
            public const int NotEnough = 204, NeedSyncFlowers = 512, NeedSyncInventory = 515, NeedSyncCurrency = 511, NeedSyncCoolTime = 537,
                NotExistCoolTime = 557, InvalidEventInfo = 558, EventSeedPrefix = 2000;
        }

        // HarvestResult_v2: the ripe flower of pod_id (harvest_id/harvest_rare as the server has it)
        // gives its coins and is counted; the next flower the client drew is planted, when it is a
        // mandrake of the pot's seed (a rare one once its parent is mastered) or a weed, growing
        // for a time within its bounds.
        Reply ajax_Harvest_v3(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            DateTime now = DateTime.Now;
            int pod = q.Int("pod_id", 0), id = q.Int("next_id", -1), rare = id == 0 ? 0 : q.Int("next_rare", 0), t = q.Int("next_endTime_scalar", -1);
            Account.Flower f;
            if (!a.flowers.TryGetValue(pod, out f) || f.end > now.AddSeconds(2) || f.mandrakeid != q.Int("harvest_id", -1) || f.rare != q.Int("harvest_rare", -1))
                return Result(GardenCode.NeedSyncFlowers);
            if (!NextFlowerFits(a, pod, id, rare, t)) return Result(InvalidInput);
            int coin = 0, count;
            if (f.mandrakeid > 0)
            {
                Dictionary<string, string> m = Row(f.rare == 1 ? "db_mand_list_rare" : "db_mand_list_normal", "id", f.mandrakeid.ToString());
                coin = int.Parse(m["coin"]);
                a.money += coin;
                a.harvested.TryGetValue(f.rare * 1000 + f.mandrakeid, out count);
                a.harvested[f.rare * 1000 + f.mandrakeid] = ++count;
                if (count == 1 || (f.rare == 0 && count == int.Parse(m["master_count"]))) a.rains++;
            }
            Account.Flower next = new Account.Flower { pod_key = nextKey++, podid = pod, mandrakeid = id, rare = rare, total = t, end = now.AddSeconds(t) };
            a.flowers[pod] = next;
            return Reply.Json(new { is_success = true, pod_key = next.pod_key, pod_id = pod, harvest_id = f.mandrakeid, harvest_rare = f.rare, inc_money = coin,
                next_id = id, next_rare = rare, next_seed_type = 0, next_endTime_scalar = t });
        }

        bool NextFlowerFits(Account a, int pod, int id, int rare, int t)
        {
            Account.CoolTime pot;
            if (!a.cooltimes.TryGetValue(4 + (pod + 3) / 4, out pot)) return false;
            if (id == 0) return t >= Setting("pot_jabcho_grow_time_min") && t <= Setting("pot_jabcho_grow_time_max");
            Dictionary<string, string> s = Row("db_seed_list", "item_id", (pot.item_id % 1000).ToString());
            Dictionary<string, string> m = Row(rare == 1 ? "db_mand_list_rare" : "db_mand_list_normal", "id", id.ToString());
            if (s == null || m == null || t < Setting("garden_flower_growtime_min") || t > int.Parse(m["time"]) * 60) return false;
            string parent = rare == 1 ? m["parent_id"] : m["id"];
            int done;
            a.harvested.TryGetValue(int.Parse(parent), out done);
            if (rare == 1 && done < int.Parse(Row("db_mand_list_normal", "id", parent)["master_count"])) return false;
            for (int j = 1; j <= 3; j++) if (s["mid_" + j] == parent && s["mid_prob_" + j] != "0") return true;
            return false;
        }

        // ReduceTimeResult: type 1 the sprinkler, once its cool time is over, rains on every flower
        // and starts again; type 2 pours item_count watering cans on pod_id, WateringTime minutes
        // each; type 4 the rain of a first find or a mastery. Gives the flowers changed.
        Reply ajax_ReduceTime_v2(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            DateTime now = DateTime.Now;
            int type = q.Int("type", 0), reduce, have, count = q.Int("item_count", 0);
            List<Account.Flower> flowers = new List<Account.Flower>(a.flowers.Values);
            Account.CoolTime c;
            Account.Flower f;
            if (type == 1)
            {
                if (!a.cooltimes.TryGetValue(1, out c) || c.RestSeconds(now) > 0) return Result(GardenCode.NeedSyncCoolTime);
                reduce = Setting("garden_item_sprinkler_reduce");
                c.end = now.AddSeconds(c.interval);
            }
            else if (type == 2)
            {
                a.items.TryGetValue(WaterItem, out have);
                if (q.Int("item_id", 0) != WaterItem || count <= 0 || count > have) return Result(GardenCode.NeedSyncInventory);
                if (!a.flowers.TryGetValue(q.Int("pod_id", 0), out f)) return Result(GardenCode.NeedSyncFlowers);
                a.items[WaterItem] = have - count;
                reduce = count * Setting("WateringTime") * 60;
                flowers = new List<Account.Flower> { f };
            }
            else if (type == 4 && a.rains > 0)
            {
                a.rains--;
                reduce = Setting("new_mandrake_rain_time");
            }
            else return Result(InvalidInput);
            List<object> rows = new List<object>();
            foreach (Account.Flower g in flowers)
            {
                g.end = g.end.AddSeconds(-reduce);
                rows.Add(FlowerJson(g, now));
            }
            return Reply.Json(new { is_success = true, flowerDatas = rows });
        }

        // AddNewCoolTimeResult: a cool time bought, the price (money or star) taken. A pot (5..8)
        // costs its open price once enough illusts are held, else its buy price; it holds the seed
        // for shop_seed_cooltime and its four pods start with grown weeds.
        Reply ajax_AddNewCoolTime(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            DateTime now = DateTime.Now;
            int id = q.Int("id", 0), item = q.Int("item_id", 0), money = q.Int("money", -1), star = q.Int("star", -1), end = q.Int("endtime", 0);
            if (a.cooltimes.ContainsKey(id) || money < 0 || star < 0) return Result(InvalidInput);
            if (id == CraftCoolTime && !CraftOpens(a, money, star)) return Result(InvalidInput);
            if (id >= 5 && id <= 8)
            {
                string p = "pot" + (id - 4);
                bool open = IllustsUnlocked(a) >= Setting(p + "_unlock_condition_1") && PriceIs(money, star, Setting(p + "_open_price_type"), Setting(p + "_open_price_value"));
                if (Row("db_seed_list", "item_id", (item % 1000).ToString()) == null || !(open || PriceIs(money, star, Setting(p + "_buy_price_type"), Setting(p + "_buy_price_value"))))
                    return Result(InvalidInput);
                end = Setting("shop_seed_cooltime") * 60;
            }
            if (!Pay(a, money, star)) return Result(GardenCode.NotEnough);
            SetCoolTime(a, id, item, end, now.AddSeconds(end));
            if (id >= 5 && id <= 8)
                for (int pod = (id - 5) * 4 + 1; pod <= (id - 4) * 4; pod++) a.flowers[pod] = new Account.Flower { pod_key = nextKey++, podid = pod, end = now };
            return Reply.Json(new { is_success = true, id = id, item_id = item, endtime = end, money = money, star = star });
        }

        static bool PriceIs(int money, int star, int type, int value)
        {
            return type == 1 ? money == value && star == 0 : star == value && money == 0;
        }

        static bool Pay(Account a, int money, int star)
        {
            if (money > a.money || star > a.star) return false;
            a.money -= money;
            a.star -= star;
            return true;
        }

        // The checks of planting in pot cooltime_id: the pot's cool time exists (557), is the one the
        // client has and is over (537), and the client's currency is the server's (511).
        int PlantRefused(Account a, Form q, string current_item)
        {
            Account.CoolTime c;
            if (!a.cooltimes.TryGetValue(q.Int("cooltime_id", q.Int("id", 0)), out c)) return GardenCode.NotExistCoolTime;
            if ((current_item != null && c.item_id != q.Int(current_item, -1)) || c.RestSeconds(DateTime.Now) > 0) return GardenCode.NeedSyncCoolTime;
            if (q["current_money"] != null && (q.Int("current_money", -1) != a.money || q.Int("current_star", -1) != a.star)) return GardenCode.NeedSyncCurrency;
            return 0;
        }

        bool SeedPriceIs(Form q, Dictionary<string, string> s)
        {
            return PriceIs(q.Int("use_money", -1), q.Int("use_star", -1), int.Parse(s["buy_type"]), int.Parse(s["buy_price"]));
        }

        // CoolTimeChangeForPotResult: a seed bought for the pot at its price, for its seed_cooltime;
        // use_money and use_star give the totals left.
        Reply ajax_ChangeCoolTimeForPot(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            int id = q.Int("cooltime_id", 0), item = q.Int("next_cooltime_item_id", 0), refused = PlantRefused(a, q, "current_cooltime_item_id");
            Dictionary<string, string> s = Row("db_seed_list", "item_id", (item - RandomSeedPrefix).ToString());
            if (refused != 0) return Result(refused);
            if (s == null || s["random_set"] == "-" || !SeedPriceIs(q, s)) return Result(InvalidInput);
            if (!Pay(a, q.Int("use_money", 0), q.Int("use_star", 0))) return Result(GardenCode.NotEnough);
            int interval = int.Parse(s["seed_cooltime"]) * 60;
            SetCoolTime(a, id, item, interval, DateTime.Now.AddSeconds(interval));
            return Reply.Json(new { result = 0, cooltime_id = id, cooltime_item_id = item, cooltime_interval = interval, use_money = a.money, use_star = a.star });
        }

        // A seed drawn from the random seed of random_set "-" bought (item_id its row's, price its
        // price): a row of its get_min..get_max grades.
        bool DrawnFrom(Dictionary<string, string> random, Dictionary<string, string> drawn)
        {
            if (drawn == null || drawn["random_set"] == "-") return false;
            int grade = int.Parse(drawn["random_set"]);
            return int.Parse(random["get_min"]) <= grade && grade <= int.Parse(random["get_max"]);
        }

        // ChangeCoolTimeInfoResult: the random seed bought (money or star its price), the seed drawn
        // planted for shop_seed_cooltime; money and star give the price.
        Reply ajax_ChangeCoolTimeInfo_v2(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            int id = q.Int("id", 0), item = q.Int("item_id", 0), money = q.Int("money", -1), star = q.Int("star", -1), refused = PlantRefused(a, q, null);
            if (refused != 0) return Result(refused);
            Dictionary<string, string> drawn = Row("db_seed_list", "item_id", (item - RandomSeedPrefix).ToString()), random = null;
            foreach (Dictionary<string, string> s in Table("db_seed_list"))
                if (s["random_set"] == "-" && PriceIs(money, star, int.Parse(s["buy_type"]), int.Parse(s["buy_price"])) && DrawnFrom(s, drawn)) random = s;
            if (random == null) return Result(InvalidInput);
            if (!Pay(a, money, star)) return Result(GardenCode.NotEnough);
            int end = Setting("shop_seed_cooltime") * 60;
            SetCoolTime(a, id, item, end, DateTime.Now.AddSeconds(end));
            return Reply.Json(new { is_success = true, id = id, item_id = item, endtime = end, money = money, star = star });
        }

        // ChangeCoolTimeForEventResult: the seed of a running seed event not used yet (or one drawn
        // from it when it is a random seed) planted for event_cooltime seconds for free; the event is
        // used up. use_money and use_star give the totals, unchanged.
        Reply ajax_ChangeCoolTimeForEvent(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            DateTime now = DateTime.Now;
            GameEvent e = Events.Find(x => x.event_key == q.Int("event_key", 0));
            int id = q.Int("cooltime_id", 0), item = q.Int("cooltime_item_id", 0), refused = PlantRefused(a, q, null);
            if (e == null || e.event_type != 1 || now < e.start || now >= e.end || (!e.is_repeat && a.used_events.Contains(e.event_key))) return Result(GardenCode.InvalidEventInfo);
            Dictionary<string, string> s = Row("db_seed_list", "item_id", e.excute_id.ToString()), planted = Row("db_seed_list", "item_id", (item - GardenCode.EventSeedPrefix).ToString());
            if (s["random_set"] == "-" ? !DrawnFrom(s, planted) : item - GardenCode.EventSeedPrefix != e.excute_id) return Result(GardenCode.InvalidEventInfo);
            if (refused != 0) return Result(refused);
            int interval = Setting("event_cooltime");
            SetCoolTime(a, id, item, interval, now.AddSeconds(interval));
            a.used_events.Add(e.event_key);
            return Reply.Json(new { result = 0, cooltime_id = id, cooltime_item_id = item, cooltime_interval = interval, event_key = e.event_key,
                event_left_enable_start_time = (int)(e.start - now).TotalSeconds, event_left_enable_end_time = (int)(e.end - now).TotalSeconds,
                use_money = a.money, use_star = a.star, current_money = a.money, current_star = a.star });
        }

        // GainMoneyForCoolTimeResult: the small ladybug (cool time 10) gives ladybug_small_get_coin.
        Reply ajax_GainMoneyForCoolTime(Form q)
        {
            return Ladybug(q, 10, Setting("ladybug_small_get_coin"), 0);
        }

        // GainStarForCoolTimeResult: the big ladybug (cool time 11) gives ladybug_big_get_star stars
        // or, as the client drew, ladybug_big_get_coin coins.
        Reply ajax_GainStarForCoolTime(Form q)
        {
            bool star = q.Int("gain_star", 0) > 0;
            return Ladybug(q, 11, star ? 0 : Setting("ladybug_big_get_coin"), star ? Setting("ladybug_big_get_star") : 0);
        }

        // The gain once the ladybug's cool time is over, which then starts again.
        Reply Ladybug(Form q, int id, int money, int star)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            DateTime now = DateTime.Now;
            Account.CoolTime c;
            if (q.Int("id", 0) != id || !a.cooltimes.TryGetValue(id, out c) || c.RestSeconds(now) > 0) return Result(GardenCode.NeedSyncCoolTime);
            if (q.Int("gain_money", 0) != money || q.Int("gain_star", 0) != star) return Result(InvalidInput);
            a.money += money;
            a.star += star;
            c.end = now.AddSeconds(c.interval);
            return Reply.Json(new { result = 0, id = id, item_id = c.item_id, endtime = c.interval, gain_money = money, gain_star = star });
        }
    }
}
