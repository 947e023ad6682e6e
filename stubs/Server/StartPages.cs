// Stand-in for the game server's pages that the start calls before the garden shows.
using System;
using System.Collections.Generic;
using System.Net;
using System.Xml.Linq;

namespace Servers
{
    public partial class GameSide
    {
        // A new player's account: its uuid and user key, starting currencies and cool times (XML).
        Reply ajax_NewAccount(Form q)
        {
            Account a = NewAccount();
            if (!string.IsNullOrEmpty(q["nick"])) a.nick = q["nick"];
            XElement x = new XElement("account",
                new XElement("uuid", a.uuid), new XElement("user_key", a.user_key), new XElement("svkey", a.user_key),
                new XElement("nickname", a.nick), new XElement("money", a.money), new XElement("star", a.star), new XElement("heart", a.heart));
            foreach (KeyValuePair<int, Account.CoolTime> c in a.cooltimes)
                x.Add(new XElement("row", new XAttribute("id", c.Key), new XAttribute("endtime_scalar_origin", c.Value.interval),
                    new XAttribute("resttime_scalar", c.Value.RestSeconds(DateTime.Now)), new XAttribute("item_id", c.Value.item_id)));
            return Reply.Xml(x);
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
            return Reply.Json(new { result = 0, server_datetime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") });
        }

        // The profile (XML). Counts, comment, avatar and avatar illust given are stored first; a first
        // call of the day counts the consecutive play days.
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
                a.consecutive_play_day = a.last_play_day == now.Date.AddDays(-1) ? a.consecutive_play_day + 1 : 1;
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
    }
}
