// Stand-in for the game server's pages of the menus: the mailbox and receiving a mail (a seed into a
// pot), the daily reward, the security question; the events and welcome mails its settings name.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Servers
{
    public partial class GameSide
    {
        public const int NeedSyncMail = 513, NeedSyncDailyReward = 521, InvalidRewardItem = 553, NotExistCoolTime = 557;

        // What a new player finds in the mailbox (item_type, item_id, item_count, text).
        public readonly List<Account.Mail> WelcomeMails = new List<Account.Mail>();

        // The settings "events" (running events "key,type,excute_id,days,name") and "welcome_mail"
        // ("item_type,item_id,item_count,text"), each joined by ";".
        public void Configure(Dictionary<string, string> cfg)
        {
            string spec;
            if (cfg.TryGetValue("events", out spec))
                foreach (string e in spec.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] f = e.Split(new char[] { ',' }, 5);
                    Events.Add(new GameEvent { event_key = int.Parse(f[0]), event_type = short.Parse(f[1]), excute_id = int.Parse(f[2]), name = f[4],
                        start = DateTime.Now.Date, end = DateTime.Now.Date.AddDays(int.Parse(f[3])) });
                }
            if (cfg.TryGetValue("welcome_mail", out spec))
                foreach (string m in spec.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] f = m.Split(new char[] { ',' }, 4);
                    WelcomeMails.Add(new Account.Mail { item_type = int.Parse(f[0]), item_id = int.Parse(f[1]), item_count = int.Parse(f[2]), text = f[3] });
                }
        }

        void SendWelcomeMails(Account a)
        {
            foreach (Account.Mail m in WelcomeMails)
                a.mails.Add(new Account.Mail { key = nextKey++, item_type = m.item_type, item_id = m.item_id, item_count = m.item_count, text = m.text });
        }

        // The mails (XML): key, the text escaped, what it holds.
        Reply ajax_GetMailList_v2(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return NoXml(NotExistAccountFromUUID);
            XElement x = new XElement("mails");
            foreach (Account.Mail m in a.mails)
                x.Add(new XElement("mail", new XAttribute("key", m.key), new XAttribute("text", Uri.EscapeDataString(m.text)),
                    new XAttribute("item_type", m.item_type), new XAttribute("item_id", m.item_id), new XAttribute("item_count", m.item_count)));
            return Reply.Xml(x);
        }

        // Receives a mail (XML error code): what it holds is added to the account; a seed (9) is
        // planted in the pot of cooltime_id, which must be owned, for the seed's time from the table,
        // and the pot's cool time comes back.
        Reply ajax_RecvMail_v2(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return NoXml(NotExistAccountFromUUID);
            Account.Mail m = a.mails.Find(x => x.key.ToString() == q["mail_key"]);
            XElement answer = new XElement("mail");
            int code = 0;
            if (m == null) code = NeedSyncMail;
            else if (m.item_type == 9)
            {
                int pot = q.Int("cooltime_id", 0);
                if (pot < 5 || pot > 8 || !a.cooltimes.ContainsKey(pot)) code = NotExistCoolTime;
                else
                {
                    int interval = int.Parse(Row("db_seed_list", "item_id", m.item_id.ToString())["seed_cooltime"]) * 60;
                    SetCoolTime(a, pot, m.item_id, interval, DateTime.Now.AddSeconds(interval));
                    answer.Add(new XElement("cooltime", new XAttribute("id", pot), new XAttribute("interval", interval), new XAttribute("item_id", m.item_id)));
                }
            }
            else TakeInto(a, m.item_type, m.item_id, m.item_count);
            if (code == 0) a.mails.Remove(m);
            answer.AddFirst(new XElement("error", new XAttribute("code", code)));
            return Reply.Xml(answer);
        }

        // Type 1 a currency (id 1 coins, 2 stars, 8 hearts), 2 an item, 3 to 5 a normal, rare or mix
        // mandrake (counted as harvests are), 6 a material.
        static void TakeInto(Account a, int type, int id, int count)
        {
            if (type == 1 && id == 1) a.money += count;
            else if (type == 1 && id == 2) a.star += count;
            else if (type == 1 && id == 8) a.heart += count;
            else if (type == 2) Add(a.items, id, count);
            else if (type >= 3 && type <= 5) Add(a.harvested, (type - 3) * 1000 + id, count);
            else if (type == 6) Add(a.materials, id, count);
        }

        // AcquireDailyRewardResult: once a day, the reward of the server's count of play days; a claim
        // of another day or item is refused (553), a second claim today too (521).
        Reply ajax_AcquireDailyReward(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            if (a.daily_reward_day == DateTime.Now.Date) return Result(NeedSyncDailyReward);
            int day = a.consecutive_play_day;
            if (day < 1 || day > DailyRewards.GetLength(0) || q.Int("reward_day", 0) != day || q.Int("item_type", 0) != DailyRewards[day - 1, 0]
                || q.Int("item_id", 0) != DailyRewards[day - 1, 1] || q.Int("item_count", 0) != DailyRewards[day - 1, 2]) return Result(InvalidRewardItem);
            int type = DailyRewards[day - 1, 0], id = DailyRewards[day - 1, 1], count = DailyRewards[day - 1, 2];
            TakeInto(a, type, id, count);
            a.daily_reward_day = DateTime.Now.Date;
            return Reply.Json(new { result = 0, reward_day = day, item_type = type, item_id = id, item_count = count });
        }

        // The security question of an e-mail account (XML, as the client sent it, escaped); none when
        // the id has no such account.
        Reply ajax_GetQuestion(Form q)
        {
            Account a = AccountOfId(q.Int("type", 0), q["id"] ?? "");
            XElement x = new XElement("account", new XElement("error", new XAttribute("code", a == null || string.IsNullOrEmpty(a.question) ? NotExistAccountFromID : 0)));
            if (a != null && !string.IsNullOrEmpty(a.question)) x.Add(new XElement("question", a.question));
            return Reply.Xml(x);
        }
    }
}
