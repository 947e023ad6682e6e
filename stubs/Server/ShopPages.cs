// Stand-in for the game server's shop pages: the shop list of a market, purchases with the game's
// currencies or with a store's receipt, and the player's validity check after a purchase.
using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public partial class GameSide
    {
        public const int InvalidShopItem = 1, InvalidUUID = 201, InsufficientAmountOfPayment = 204;
        public const string ShopVersion = "1";
        // id = row + 1: icon, description, get_type, get_value, price_type (0 a store's payment in won,
        // else an index of the currencies), price_value, dc, show_new, iap_id.
        static readonly string[] ShopItems = {
            "shop_star_01|10 Stars|2|10|0|1100|0|0|star1", "shop_star_02|33 Stars|2|33|0|3300|0|1|star2",
            "shop_star_03|60 Stars|2|60|0|5500|10|2|star3", "shop_star_04|125 Stars|2|125|0|11000|15|3|star4",
            "shop_coin_01|500 Coins|1|500|2|5|0|0|coin1", "shop_coin_02|1,200 Coins|1|1200|2|10|20|1|coin2",
            "shop_coin_03|3,000 Coins|1|3000|2|20|50|2|coin3",
            "shop_water_01|3 Watering cans|140|3|1|300|0|0|water1", "shop_water_02|10 Watering cans/nfor the busy gardener|140|10|2|5|10|3|water2" };
        // The store's product of an iap_id by market type (GlobalConsts.MarketType: Apple, Google, T, Naver).
        static readonly string[] ProductPrefix = { "ios.mandrakeboy.", "net.syrezo.mandrakeboy.", "tstore.mandrakeboy.", "nstore.mandrakeboy." };
        // The store orders credited, so that one receipt pays once.
        readonly HashSet<string> creditedOrders = new HashSet<string>();
        // The store's own check of a receipt is not here: it passes only when a test's own call sets
        // this, as with Billing.Paid; else a store item is refused.
        public bool StoreReceiptsValid;

        static string Product(int market, string[] item)
        {
            return item[4] != "0" ? "" : ProductPrefix[market >= 0 && market < ProductPrefix.Length ? market : 1] + item[8];
        }

        // ShopList_v2 for market_type; a store price is shown in won, a currency price as it is.
        Reply ajax_GetShopInfo_v2(Form q)
        {
            int market = q.Int("market_type", 0);
            List<object> list = new List<object>();
            for (int i = 0; i < ShopItems.Length; i++)
            {
                string[] s = ShopItems[i].Split('|');
                int price = int.Parse(s[5]);
                list.Add(new { id = i + 1, icon = s[0], description = s[1], get_type = int.Parse(s[2]), get_value = int.Parse(s[3]), price_type = int.Parse(s[4]),
                    price_value = price, iap_id = s[8], product_id = Product(market, s), dc = int.Parse(s[6]), show_new = int.Parse(s[7]), price_ios = price, price_android = price, show = 1 });
            }
            return Reply.Json(new { result = 0, m_Version = ShopVersion, market_type = market, shopInfos = list });
        }

        // The account's balance of a price or get type: 1 money, 2 stars, 8 hearts, else an item's count.
        static int Balance(Account a, int type)
        {
            int count;
            if (type == 1) return a.money;
            if (type == 2) return a.star;
            if (type == 8) return a.heart;
            a.items.TryGetValue(type, out count);
            return count;
        }

        static void Credit(Account a, int type, int amount)
        {
            if (type == 1) a.money += amount;
            else if (type == 2) a.star += amount;
            else if (type == 8) a.heart += amount;
            else a.items[type] = Balance(a, type) + amount;
        }

        // PurchaseInfo for the item IAPID of the shop version listed. A store item is credited, while
        // the store's check passes, for a receipt that records its product paid under the OrderId
        // sent, once per order (else 1); a currency item is paid from the server's balance
        // (m_Result 204 when it is short).
        Reply ajax_Purchase_v2(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            int market = q.Int("MarketType", 0);
            string[] item = Array.Find(Array.ConvertAll(ShopItems, s => s.Split('|')), s => s[8] == q["IAPID"]);
            if (item == null || q["ShopVersion"] != ShopVersion) return Result(InvalidShopItem);
            int price_type = int.Parse(item[4]), price = int.Parse(item[5]), get_type = int.Parse(item[2]), get = int.Parse(item[3]);
            if (price_type == 0)
            {
                JObject receipt = null;
                try { receipt = JObject.Parse(WebUtility.UrlDecode(q["ReceiptToken"] ?? "")); } catch (Exception) { }
                string order = q["OrderId"];
                if (!StoreReceiptsValid || receipt == null || (string)receipt["orderId"] != order || (string)receipt["productId"] != Product(market, item)
                    || (int?)receipt["purchaseState"] != 0 || !creditedOrders.Add(order)) return Result(InvalidShopItem);
                price = 0;
            }
            else if (Balance(a, price_type) < price) return Reply.Json(new { result = 0, m_Result = InsufficientAmountOfPayment });
            else Credit(a, price_type, -price);
            Credit(a, get_type, get);
            return Reply.Json(new { result = 0, m_Result = 0, m_str_Product_ID = Product(market, item), m_PaymentType = price_type, m_PaymentAmount = price,
                m_MerchandiseType = get_type, m_MerchandiseAmount = get });
        }

        // 201 when the device's account is not known (the client starts over), else 0.
        Reply ajax_CheckValidate(Form q)
        {
            return Result(AccountOf(q) == null ? InvalidUUID : 0);
        }
    }
}
