// Stand-in for the game server (the ajax_*.aspx pages, GameSide) and the resource server (the data
// folder, ResourceSide): one program listening on 127.0.0.1, started by Main or in-process by Start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Servers
{
    public class ServerStandIn
    {
        readonly HttpListener listener = new HttpListener();

        public int Port { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port; } }
        public ResourceSide Resources { get; private set; }
        public GameSide Game { get; private set; }

        // Port 0 takes a free one.
        public static ServerStandIn Start(int port, string dataFolder) { return new ServerStandIn(port, dataFolder); }

        ServerStandIn(int port, string dataFolder)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            Resources = new ResourceSide(dataFolder);
            Game = new GameSide(dataFolder);
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop() { listener.Close(); }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext c;
                try { c = listener.GetContext(); }
                catch (Exception) { return; }
                try { Send(c.Response, Answer(c.Request)); }
                catch (Exception e) { Console.Error.WriteLine(e); c.Response.StatusCode = 500; }
                try { c.Response.Close(); } catch (Exception) { }
            }
        }

        Reply Answer(HttpListenerRequest q)
        {
            string path = Uri.UnescapeDataString(q.Url.AbsolutePath).TrimStart('/');
            if (path.StartsWith("ajax_") && path.EndsWith(".aspx"))
            {
                Form form = new Form(q.Url.Query.TrimStart('?'));
                if (q.HasEntityBody)
                    using (StreamReader r = new StreamReader(q.InputStream, Encoding.UTF8)) form.Read(r.ReadToEnd());
                return Game.Answer(path.Substring(0, path.Length - 5), form);
            }
            return Resources.Answer(path);
        }

        static void Send(HttpListenerResponse r, Reply reply)
        {
            r.StatusCode = reply.Status;
            r.ContentType = reply.Type;
            r.ContentLength64 = reply.Body.Length;
            r.OutputStream.Write(reply.Body, 0, reply.Body.Length);
        }

        // Arguments: [port] [data folder]; otherwise server.cfg beside the program, port 18080 and the
        // repository's Data folder.
        public static void Main(string[] args)
        {
            ServerStandIn server = StartFromSettings(args);
            Console.WriteLine("Serving " + server.Resources.Folder + " at " + server.Url + " (Ctrl+C stops)");
            ManualResetEvent end = new ManualResetEvent(false);
            Console.CancelKeyPress += delegate(object o, ConsoleCancelEventArgs e) { e.Cancel = true; end.Set(); };
            end.WaitOne();
            server.Stop();
        }

        public static ServerStandIn StartFromSettings(string[] args)
        {
            Dictionary<string, string> cfg = new Dictionary<string, string>();
            string cfgFile = Path.Combine(AppContext.BaseDirectory, "server.cfg");
            if (File.Exists(cfgFile))
                foreach (string line in File.ReadAllLines(cfgFile))
                    if (line.Contains("=")) cfg[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
            string value;
            int port = args.Length > 0 ? int.Parse(args[0]) : cfg.TryGetValue("port", out value) && value != "" ? int.Parse(value) : 18080;
            ServerStandIn server = Start(port, args.Length > 1 ? args[1] : cfg.TryGetValue("data", out value) && value != "" ? value : FindDataFolder());
            server.Game.Configure(cfg);
            return server;
        }

        // The repository's Data folder, where the build found it.
        public static string FindDataFolder()
        {
            foreach (AssemblyMetadataAttribute a in typeof(ServerStandIn).Assembly.GetCustomAttributes(typeof(AssemblyMetadataAttribute), false))
                if (a.Key == "DataFolder") return Path.GetFullPath(a.Value);
            return null;
        }
    }

    // A page's or a file's answer.
    public class Reply
    {
        public int Status = 200;
        public string Type;
        public byte[] Body;

        public static Reply Bytes(byte[] body, string type) { return new Reply { Type = type, Body = body }; }
        public static Reply Text(string text) { return Bytes(Encoding.UTF8.GetBytes(text), "text/plain; charset=utf-8"); }
        public static Reply Json(object value) { return Bytes(Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(value)), "application/json; charset=utf-8"); }
        public static Reply Xml(System.Xml.Linq.XElement root) { return Bytes(Encoding.UTF8.GetBytes(root.ToString()), "text/xml; charset=utf-8"); }
        public static Reply NotFound() { Reply r = Text("Not found"); r.Status = 404; return r; }
    }

    // The fields of a posted form and of the query string; names are matched ignoring case.
    public class Form
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Form(string encoded) { Read(encoded); }

        public void Read(string encoded)
        {
            foreach (string pair in encoded.Split('&'))
            {
                if (pair == "") continue;
                int eq = pair.IndexOf('=');
                values[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
        }

        public string this[string name]
        {
            get { string v; return values.TryGetValue(name, out v) ? v : null; }
            set { values[name] = value; }
        }

        public int Int(string name, int fallback)
        {
            int v;
            return int.TryParse(this[name], out v) ? v : fallback;
        }
    }
}
