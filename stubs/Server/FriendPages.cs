// Stand-in for the game server's friend pages: the friend list, recommended and found players,
// requests, watering cans given between friends, trip help rewards, invites, nickname and removal.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Servers
{
    public partial class Account
    {
        // Players who asked this one to be friends; friends whose watering can waits here; the day a
        // can was last sent to each friend; coins owed for helping friends' trips, an entry a trip
        // (the trip owner's key, the coins); the player whose invite code this one entered.
        public readonly List<long> requests = new List<long>();
        public readonly HashSet<long> presents = new HashSet<long>();
        public readonly Dictionary<long, DateTime> presents_sent = new Dictionary<long, DateTime>();
        public readonly List<KeyValuePair<long, int>> help_rewards = new List<KeyValuePair<long, int>>();
        public long recommender;
    }

    public partial class GameSide
    {
        public const int MaxFriends = 10, FoundPage = 5, RequestPage = 10, FriendRequested = 1, FriendAlready = 2, FriendFull = 3;
        public const int SameNick = 532, FriendsFull = 533, TargetFriendsFull = 534, NeedSyncCurrency = 511, NoFriendRequest = 538,
            DuplicatedNick = 545, NoExploreReward = 552, NoInviteCode = 612, InvitedBefore = 613, InviteGiftStars = 5;

        // The account of the uuid in field with the request's user key.
        Account AccountOf(Form q, string field)
        {
            Account a;
            return Accounts.TryGetValue(q[field] ?? "", out a) && a.user_key.ToString() == q["user_key"] ? a : null;
        }

        // Another player named by uuid, or by user key (the trip helpers' key).
        Account Player(string id)
        {
            Account a;
            long key;
            if (Accounts.TryGetValue(id ?? "", out a)) return a;
            return long.TryParse(id, out key) ? AccountOfKey(key) : null;
        }

        // The accounts of the user keys.
        List<Account> Players(IEnumerable<long> keys)
        {
            List<Account> list = new List<Account>();
            foreach (long key in keys) if (AccountOfKey(key) != null) list.Add(AccountOfKey(key));
            return list;
        }

        // XML with its declaration first, for the callers that read the document's nodes by position.
        static Reply XmlDoc(XElement root)
        {
            return Reply.Bytes(Encoding.UTF8.GetBytes(new XDeclaration("1.0", "utf-8", null) + root.ToString()), "text/xml; charset=utf-8");
        }

        // A player as the lists read one, by position (key, nickname, avatar, mandrakes, -, comment)
        // or by name.
        static XElement UserRow(string name, Account u)
        {
            return new XElement(name, new XElement("uuid", u.uuid), new XElement("nickname", u.nick), new XElement("avata", u.avata),
                new XElement("cntmandrake", u.cnt_mandrake), new XElement("cntillust", u.cnt_illust), new XElement("comment", u.comment));
        }

        // The rows of page (from 1) of size, after the head elements.
        static XElement Page(XElement x, string row, List<Account> list, int page, int size)
        {
            for (int i = Math.Max(0, (page - 1) * size); i < list.Count && i < page * size; i++) x.Add(UserRow(row, list[i]));
            return x;
        }

        // Up to count players drawn at random who are not the player, a friend, or asked already.
        Reply ajax_GetRecommandedUsers(Form q)
        {
            Account a = AccountOf(q, "UUID_Player");
            if (a == null) return NoXml(NotExistAccountFromUUID);
            List<Account> others = new List<Account>();
            foreach (Account u in Accounts.Values)
                if (u != a && !a.friends.Contains(u.user_key) && !u.requests.Contains(a.user_key)) others.Insert(random.Next(others.Count + 1), u);
            int count = Math.Min(others.Count, q.Int("count", 5));
            return XmlDoc(Page(new XElement("users", new XElement("count", count)), "user", others, 1, count));
        }

        // The players whose nickname holds NickName (sent escaped), a page of FoundPage.
        Reply ajax_GetFoundedUsers(Form q)
        {
            Account a = AccountOf(q, "UUID_Player");
            if (a == null) return NoXml(NotExistAccountFromUUID);
            string nick = WebUtility.UrlDecode(q["NickName"] ?? "");
            List<Account> found = new List<Account>();
            foreach (Account u in Accounts.Values)
                if (u != a && nick != "" && u.nick.IndexOf(nick, StringComparison.OrdinalIgnoreCase) >= 0) found.Add(u);
            int page = q.Int("CurrentPage", 1);
            return XmlDoc(Page(new XElement("users", new XElement("page", page), new XElement("totalfoundeduser", found.Count)), "recommandeduser", found, page, FoundPage));
        }

        // <error code>: 0 asked, 1 asked already, 2 friends already, 3 either friend list full.
        Reply ajax_RequestFriend(Form q)
        {
            Account a = AccountOf(q, "uuid_sender"), to = Player(q["uuid_receiver"]);
            if (a == null || to == null || to == a) return NoXml(NotExistAccountFromUUID);
            int code = a.friends.Contains(to.user_key) ? FriendAlready : to.requests.Contains(a.user_key) ? FriendRequested
                : a.friends.Count >= MaxFriends || to.friends.Count >= MaxFriends ? FriendFull : 0;
            if (code == 0) to.requests.Add(a.user_key);
            return Reply.Xml(new XElement("friend", new XElement("error", new XAttribute("code", code))));
        }

        // The players who asked, a page of RequestPage after the page and the whole count.
        Reply ajax_GetRequestedFriendList(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return NoXml(NotExistAccountFromUUID);
            List<Account> list = Players(a.requests);
            int page = q.Int("CurrentPage", 1);
            return XmlDoc(Page(new XElement("requests", new XElement("page", page), new XElement("count", list.Count)), "requesteduser", list, page, RequestPage));
        }

        // Accepts (accept=1) or refuses the request of uuid_sender: <error code> 0, 533 the player's
        // friends full, 534 the sender's, 538 no such request.
        Reply ajax_AnswerFriendRequest(Form q)
        {
            Account a = AccountOf(q), from = Player(q["uuid_sender"]);
            if (a == null) return NoXml(NotExistAccountFromUUID);
            int code = from == null || !a.requests.Contains(from.user_key) ? NoFriendRequest : q["accept"] != "1" ? 0
                : a.friends.Count >= MaxFriends ? FriendsFull : from.friends.Count >= MaxFriends ? TargetFriendsFull : 0;
            if (code == 0)
            {
                a.requests.Remove(from.user_key);
                if (q["accept"] == "1")
                {
                    from.requests.Remove(a.user_key);
                    a.friends.Add(from.user_key);
                    from.friends.Add(a.user_key);
                }
            }
            return Reply.Xml(new XElement("friend", new XElement("error", new XAttribute("code", code))));
        }

        // The friends as <friend> attributes; logintime in minutes since the friend's last play day.
        Reply ajax_GetFriendList_v2(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return NoXml(NotExistAccountFromUUID);
            DateTime now = DateTime.Now;
            XElement x = new XElement("friends", new XElement("friend_count", a.friends.Count), new XElement("maxfriend_count", MaxFriends));
            foreach (Account f in Players(a.friends))
            {
                long key = f.user_key;
                DateTime sent;
                x.Add(new XElement("friend", new XAttribute("fuuid", f.uuid), new XAttribute("friendname", f.nick), new XAttribute("comment", f.comment),
                    new XAttribute("friendavata", f.avata), new XAttribute("avataillust", f.avata_illust), new XAttribute("cntmandrake", f.cnt_mandrake),
                    new XAttribute("cntillust", f.cnt_illust), new XAttribute("didisendapresent", a.presents_sent.TryGetValue(key, out sent) && sent == now.Date ? 1 : 0),
                    new XAttribute("istheremypresent", a.presents.Contains(key) ? 1 : 0), new XAttribute("logintime", (int)(now - f.last_play_day).TotalMinutes),
                    new XAttribute("badge_id", f.badge_id), new XAttribute("is_explore_help_reward", a.help_rewards.Exists(r => r.Key == key) ? 1 : 0)));
            }
            return Reply.Xml(x);
        }

        // The friends of UUID_Friend (every friend when empty) as a list.
        List<Account> FriendsOf(Account a, Form q)
        {
            return Players(a.friends).FindAll(f => string.IsNullOrEmpty(q["UUID_Friend"]) || f.uuid == q["UUID_Friend"]);
        }

        // A watering can to each friend not given one today: <count> given.
        Reply ajax_SendPresent(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return NoXml(NotExistAccountFromUUID);
            int count = 0;
            DateTime sent;
            foreach (Account f in FriendsOf(a, q))
                if (!a.presents_sent.TryGetValue(f.user_key, out sent) || sent != DateTime.Now.Date)
                {
                    a.presents_sent[f.user_key] = DateTime.Now.Date;
                    f.presents.Add(a.user_key);
                    count++;
                }
            return Reply.Xml(new XElement("present", new XElement("count", count)));
        }

        // The friends' watering cans waiting, as many as fit under water_limit_from_friend: <count> taken.
        Reply ajax_RecvPresent(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return NoXml(NotExistAccountFromUUID);
            int have, count = 0;
            a.items.TryGetValue(WaterItem, out have);
            foreach (Account f in FriendsOf(a, q))
                if (have + count < Setting("water_limit_from_friend") && a.presents.Remove(f.user_key)) count++;
            a.items[WaterItem] = have + count;
            return Reply.Xml(new XElement("present", new XElement("count", count)));
        }

        // RecvHelpExploreRewardResult: the coins owed for helping friends' trips; 552 when none.
        Reply ajax_RecvHelpExploreReward(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            if (a.help_rewards.Count == 0) return Result(NoExploreReward);
            int money = 0, count = a.help_rewards.Count;
            foreach (KeyValuePair<long, int> r in a.help_rewards) money += r.Value;
            a.help_rewards.Clear();
            a.money += money;
            return Reply.Json(new { result = 0, reward_money = money, recv_reward_count = count });
        }

        // The invite code (serial) of the player who invited this one: stars by mail to both; 612 no
        // other player has it, 613 a code was entered before.
        Reply ajax_RegistRecommender(Form q)
        {
            Account a = AccountOf(q), by = null;
            if (a == null) return Result(NotExistAccountFromUUID);
            if (a.recommender != 0) return Result(InvitedBefore);
            foreach (Account u in Accounts.Values) if (u != a && string.Equals(u.svkey, (q["serial"] ?? "").Trim(), StringComparison.OrdinalIgnoreCase)) by = u;
            if (by == null) return Result(NoInviteCode);
            a.recommender = by.user_key;
            foreach (Account u in new Account[] { a, by })
                u.mails.Add(new Account.Mail { key = nextKey++, text = "A gift for an invitation", item_type = 1, item_id = 2, item_count = InviteGiftStars });
            return Result(0);
        }

        // ChangeNickResult: the nickname (sent escaped) for the friend_nick_change_price stars; 532 the
        // player's own, 545 another's, 511 too few stars.
        Reply ajax_ChangeNick(Form q)
        {
            Account a = AccountOf(q);
            if (a == null) return Result(NotExistAccountFromUUID);
            string nick = WebUtility.UrlDecode(q["nick"] ?? "");
            int price = Setting("friend_nick_change_price");
            if (nick == "") return Result(InvalidInput);
            if (nick == a.nick) return Result(SameNick);
            foreach (Account u in Accounts.Values) if (string.Equals(u.nick, nick, StringComparison.OrdinalIgnoreCase)) return Result(DuplicatedNick);
            if (a.star < price) return Result(NeedSyncCurrency);
            a.star -= price;
            a.nick = nick;
            return Reply.Json(new { result = 0, nick = nick, use_star = price });
        }

        // <return value>: the friend links removed, 2 (both ways) or 0 (no friends); 502 unknown player.
        Reply ajax_RemoveFriend(Form q)
        {
            Account a = AccountOf(q, "UUID_Player"), f = Player(q["UUID_Friend"]);
            int value = a == null || f == null ? NotExistAccountFromUUID : (a.friends.Remove(f.user_key) ? 1 : 0) + (f.friends.Remove(a.user_key) ? 1 : 0);
            return Reply.Xml(new XElement("friend", new XElement("return", new XAttribute("value", value))));
        }
    }
}
