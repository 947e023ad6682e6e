// Stand-in for the game server: each ajax_*.aspx page is a method of this partial class named as
// the page (ajax_X answers ajax_X.aspx), taking the request's Form and giving its Reply. Every
// account's state is kept in memory. JSON answers carry "result" (0 success, else an error code of
// the game's ErrorNumber); an XML page that cannot answer sends "result=<code>", which is no XML.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Servers
{
    public partial class GameSide
    {
        public const int NotExistAccountFromUUID = 502;

        readonly Dictionary<string, MethodInfo> pages = new Dictionary<string, MethodInfo>();
        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        long nextUserKey = 1000001;

        public GameSide()
        {
            foreach (MethodInfo m in typeof(GameSide).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (m.Name.StartsWith("ajax_")) pages[m.Name] = m;
        }

        public Reply Answer(string page, Form q)
        {
            MethodInfo m;
            if (!pages.TryGetValue(page, out m)) return Reply.NotFound();
            lock (this)
            {
                try { return (Reply)m.Invoke(this, new object[] { q }); }
                catch (TargetInvocationException e) { throw e.InnerException; }
            }
        }

        // The account of the request's uuid and user key; null when the device is not known.
        Account AccountOf(Form q)
        {
            Account a;
            string key = q["user_key"] ?? q["UserKey"];
            return Accounts.TryGetValue(q["uuid"] ?? "", out a) && a.user_key.ToString() == key ? a : null;
        }

        Account NewAccount()
        {
            Account a = new Account { uuid = Guid.NewGuid().ToString("N"), user_key = nextUserKey++ };
            Accounts[a.uuid] = a;
            return a;
        }

        static Reply Result(int code) { return Reply.Json(new { result = code }); }
        static Reply NoXml(int code) { return Reply.Text("result=" + code); }
    }
}
