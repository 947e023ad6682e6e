// Stand-in for the game server's crafting pages: material draws (free by cool time 4, paid, by
// ticket), fusing and selling materials, and crafting mix mandrakes from recipes.
using System;
using System.Collections.Generic;

namespace Servers
{
    public partial class Account
    {
        // Material counts by material id.
        public readonly Dictionary<int, int> materials = new Dictionary<int, int>();
    }

    public partial class GameSide
    {
        public const int CraftCoolTime = 4, NeedSyncMaterial = 535, MaterialTicket = 141, PremiumTicket = 142;

        static int Held(Dictionary<int, int> counts, int id)
        {
            int n;
            counts.TryGetValue(id, out n);
            return n;
        }

        static void Add(Dictionary<int, int> counts, int id, int n) { if (n != 0) counts[id] = Held(counts, id) + n; }

        // The illusts shown whose trip the player has made, as msystem.GetIllustHaveCount counts.
        int IllustsUnlocked(Account a)
        {
            int n = 0;
            foreach (Dictionary<string, string> r in Table("db_illust_list_v2"))
                if (r["show"] == "1" && a.explored.ContainsKey(int.Parse(r["check_tamhurm"]))) n++;
            return n;
        }

        // Opening crafting (ajax_AddNewCoolTime id 4) costs the open price of the settings; false while
        // too few illusts are held or the price sent is another.
        bool CraftOpens(Account a, int money, int star)
        {
            return IllustsUnlocked(a) >= Setting("combine_open_illust") && PriceIs(money, star, Setting("combine_open_price_type"), Setting("combine_open_price_value"));
        }

        // 502 for an unknown device, 557 while crafting is not open, else 0.
        static int CraftRefusal(Account a)
        {
            return a == null ? NotExistAccountFromUUID : a.cooltimes.ContainsKey(CraftCoolTime) ? 0 : GardenCode.NotExistCoolTime;
        }

        // The roll the client made is a row of the table with this column value, the material and
        // count sent, and a chance.
        bool Rolled(string table, string column, string value, string count, string prob, Form q)
        {
            foreach (Dictionary<string, string> r in Table(table))
                if (r[column] == value && r["mate_id"] == q["material_id"] && r[count] == q["material_count"] && int.Parse(r[prob]) > 0) return true;
            return false;
        }

        bool Drawable(string type, Form q) { return type != null && Rolled("db_combine_mate_ppopki", "type", type, "mate_cnt", "mate_prob", q); }

        // The drawn material added; the answer of the three draw pages.
        static Reply Drawn(Account a, Form q, int end, int money, int star, int item, int used)
        {
            int id = q.Int("material_id", 0), count = q.Int("material_count", 0);
            Add(a.materials, id, count);
            return Reply.Json(new { result = 0, material_id = id, material_count = count, endtime = end, money, star, item_id = item, item_count = used });
        }

        // GainMaterialForCoolTimeResult: the free draw (type 1) once cool time 4 is over, which then
        // starts again for combine_gacha_cooltime minutes.
        Reply ajax_GainMaterialForCooltime(Form q)
        {
            Account a = AccountOf(q);
            int refused = CraftRefusal(a);
            if (refused != 0) return Result(refused);
            if (a.cooltimes[CraftCoolTime].RestSeconds(DateTime.Now) > 0) return Result(GardenCode.NeedSyncCoolTime);
            if (!Drawable("1", q)) return Result(InvalidInput);
            int end = Setting("combine_gacha_cooltime") * 60;
            SetCoolTime(a, CraftCoolTime, 0, end, DateTime.Now.AddSeconds(end));
            return Drawn(a, q, end, 0, 0, 0, 0);
        }

        // AcquireMaterialForCurrencyResult: a paid draw, its type by the price paid (the first or the
        // second draw of the settings); money and star are what was taken.
        Reply ajax_AcquireMaterialForCurrency(Form q)
        {
            Account a = AccountOf(q);
            int refused = CraftRefusal(a), money = q.Int("money", -1), star = q.Int("star", -1);
            if (refused != 0) return Result(refused);
            string type = PriceIs(money, star, Setting("combine_gacha1_type"), Setting("combine_gacha1_price")) ? "1"
                : PriceIs(money, star, Setting("combine_gacha2_type"), Setting("combine_gacha2_price")) ? "2" : null;
            if (!Drawable(type, q)) return Result(InvalidInput);
            if (!Pay(a, money, star)) return Result(GardenCode.NotEnough);
            return Drawn(a, q, 0, money, star, 0, 0);
        }

        // AcquireMaterialForItemResult: a draw for one ticket, 141 of type 1 or 142 of type 2.
        Reply ajax_AcquireMaterialForItem(Form q)
        {
            Account a = AccountOf(q);
            int refused = CraftRefusal(a), item = q.Int("item_id", 0);
            if (refused != 0) return Result(refused);
            if (q.Int("item_count", 0) != 1 || !Drawable(item == MaterialTicket ? "1" : item == PremiumTicket ? "2" : null, q)) return Result(InvalidInput);
            if (Held(a.items, item) < 1) return Result(GardenCode.NeedSyncInventory);
            a.items[item]--;
            return Drawn(a, q, 0, 0, 0, item, 1);
        }

        // AcquireMaterialForMaterialResult: combine_cnt of a material fused at its price into a
        // result of its result_random_key in db_combine_mate_result.
        Reply ajax_AcquireMaterialForMaterial(Form q)
        {
            Account a = AccountOf(q);
            int refused = CraftRefusal(a), use = q.Int("use_material_id", 0), count = q.Int("use_material_count", 0), money = q.Int("money", -1), star = q.Int("star", -1);
            if (refused != 0) return Result(refused);
            Dictionary<string, string> m = Row("db_combine_mate_list", "id", use.ToString());
            if (m == null || count != int.Parse(m["combine_cnt"]) || !PriceIs(money, star, int.Parse(m["price_type"]), int.Parse(m["price_value"]))
                || !Rolled("db_combine_mate_result", "key", m["result_random_key"], "mate_count", "prob", q)) return Result(InvalidInput);
            if (Held(a.materials, use) < count) return Result(NeedSyncMaterial);
            if (!Pay(a, money, star)) return Result(GardenCode.NotEnough);
            Add(a.materials, use, -count);
            int id = q.Int("material_id", 0), got = q.Int("material_count", 0);
            Add(a.materials, id, got);
            return Reply.Json(new { result = 0, use_material_id = use, use_material_count = count, material_id = id, material_count = got, money, star });
        }

        // SellMaterialResult: materials sold for their sell_price each; money is what was added.
        Reply ajax_SellMaterial(Form q)
        {
            Account a = AccountOf(q);
            int refused = CraftRefusal(a), use = q.Int("use_material_id", 0), count = q.Int("use_material_count", 0), money = q.Int("money", -1);
            if (refused != 0) return Result(refused);
            Dictionary<string, string> m = Row("db_combine_mate_list", "id", use.ToString());
            if (m == null || count < 1 || money != count * int.Parse(m["sell_price"])) return Result(InvalidInput);
            if (Held(a.materials, use) < count) return Result(NeedSyncMaterial);
            Add(a.materials, use, -count);
            a.money += money;
            return Reply.Json(new { result = 0, material_id = use, material_count = count, money });
        }

        // CompositeMandrakeResult: the recipe of db_combine_mand_list for the mix mandrake, its
        // mandrake held (counted by type * 1000 + id as harvests are), its materials and price taken;
        // the mix mandrake is counted at 2000 + id.
        Reply ajax_CompositeMandrake(Form q)
        {
            Account a = AccountOf(q);
            int refused = CraftRefusal(a), id = q.Int("mandrake_composite_id", 0), money = q.Int("money", -1), star = q.Int("star", -1);
            if (refused != 0) return Result(refused);
            Dictionary<string, string> r = Row("db_combine_mand_list", "result_id", id.ToString());
            if (r == null || !PriceIs(money, star, int.Parse(r["price_type"]), int.Parse(r["price_value"]))
                || Held(a.harvested, int.Parse(r["mand_type"]) * 1000 + int.Parse(r["mand_id"])) < 1) return Result(InvalidInput);
            Dictionary<string, object> answer = new Dictionary<string, object>();
            for (int i = 1; i <= 3; i++)
            {
                string use = "use" + i + "_material_", mate = r["mate" + i + "_id"] == "-" ? "0" : r["mate" + i + "_id"];
                int count = mate == "0" ? 0 : int.Parse(r["mate" + i + "_cnt"]);
                if (q[use + "id"] != mate || q.Int(use + "count", -1) != count) return Result(InvalidInput);
                if (Held(a.materials, int.Parse(mate)) < count) return Result(NeedSyncMaterial);
                answer[use + "id"] = int.Parse(mate);
                answer[use + "count"] = count;
            }
            if (!Pay(a, money, star)) return Result(GardenCode.NotEnough);
            for (int i = 1; i <= 3; i++) Add(a.materials, (int)answer["use" + i + "_material_id"], -(int)answer["use" + i + "_material_count"]);
            Add(a.harvested, 2000 + id, 1);
            answer["result"] = 0;
            answer["mandrake_composite_id"] = id;
            answer["money"] = money;
            answer["star"] = star;
            return Reply.Json(answer);
        }
    }
}
