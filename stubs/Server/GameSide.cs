// Stand-in for the game server: each ajax_*.aspx page is a method of this partial class named as
// the page (ajax_X answers ajax_X.aspx), taking the request's Form and giving its Reply. Every
// account's state is kept in memory. JSON answers carry "result" (0 success, else an error code of
// the game's ErrorNumber); an XML page that cannot answer sends "result=<code>", which is no XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Servers
{
    public partial class GameSide
    {
        public const int NotExistAccountFromUUID = 502;

        readonly Dictionary<string, MethodInfo> pages = new Dictionary<string, MethodInfo>();
        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        // The events on offer to every player (EventState).
        public readonly List<GameEvent> Events = new List<GameEvent>();
        readonly string dataFolder;
        readonly Dictionary<string, List<Dictionary<string, string>>> tables = new Dictionary<string, List<Dictionary<string, string>>>();
        readonly Random random = new Random();
        long nextUserKey = 1000001, nextKey = 1;

        // The game's tables are read from the data folder that the resource side serves.
        public GameSide(string dataFolder)
        {
            this.dataFolder = dataFolder;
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
            Account a = new Account { uuid = Guid.NewGuid().ToString("N"), user_key = nextUserKey++, svkey = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant() };
            Accounts[a.uuid] = a;
            SendWelcomeMails(a);
            return a;
        }

        Account AccountOfKey(long user_key)
        {
            foreach (Account a in Accounts.Values) if (a.user_key == user_key) return a;
            return null;
        }

        // A table of the Database bundle: its rows by column name.
        List<Dictionary<string, string>> Table(string name)
        {
            List<Dictionary<string, string>> rows;
            if (tables.TryGetValue(name, out rows)) return rows;
            rows = new List<Dictionary<string, string>>();
            string[] lines = File.ReadAllText(Path.Combine(dataFolder, "Bundles", "Android", "Database", name + ".txt")).Replace("\r", "").Split('\n');
            string[] columns = lines[0].Split('\t');
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i] == "") continue;
                string[] cells = lines[i].Split('\t');
                Dictionary<string, string> row = new Dictionary<string, string>();
                for (int c = 0; c < columns.Length; c++) row[columns[c]] = c < cells.Length ? cells[c] : "";
                rows.Add(row);
            }
            return tables[name] = rows;
        }

        Dictionary<string, string> Row(string table, string column, string value)
        {
            foreach (Dictionary<string, string> row in Table(table)) if (row[column] == value) return row;
            return null;
        }

        int Setting(string name) { return int.Parse(Row("db_setting", "name", name)["value"]); }

        // A value drawn from values by their weights.
        string Draw(string[] values, int[] weights)
        {
            int total = 0;
            foreach (int w in weights) total += w;
            int roll = random.Next(total);
            for (int i = 0; i < values.Length; i++) if ((roll -= weights[i]) < 0) return values[i];
            return values[values.Length - 1];
        }

        static string Time(DateTime t) { return t.ToString("yyyy-MM-ddTHH:mm:ss"); }
        static Reply Result(int code) { return Reply.Json(new { result = code }); }
        static Reply NoXml(int code) { return Reply.Text("result=" + code); }
    }

    // An event: event_type 1 a seed (excute_id the seed's item id), 2 a trip (the trip's id);
    // on offer from start to end, once for each player unless is_repeat.
    public class GameEvent
    {
        public int event_key, excute_id;
        public short event_type;
        public bool is_repeat;
        public string name;
        public DateTime start, end;
    }
}
