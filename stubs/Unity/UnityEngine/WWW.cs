// Stand-in for Unity's WWW, WWWForm and AssetBundle: real HTTP GET and form POST, file:// reads,
// and asset bundles read from a zip archive (text entries give TextAssets, art a blank placeholder).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<byte[]> request;
        string failure;
        AssetBundle bundle;

        public string url { get; private set; }

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            request = Fetch(url, form);
        }

        async Task<byte[]> Fetch(string address, WWWForm form)
        {
            try
            {
                Uri uri = new Uri(address);
                if (uri.IsFile) return await File.ReadAllBytesAsync(uri.LocalPath);
                HttpResponseMessage response = form == null ? await client.GetAsync(uri)
                    : await client.PostAsync(uri, new FormUrlEncodedContent(form.fields));
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                return body;
            }
            catch (Exception e)
            {
                failure = e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message;
                return new byte[0];
            }
        }

        public bool isDone { get { return request.IsCompleted; } }
        /// <summary>
        /// Only ever 0 or 1 here, unlike Unity, whose progress rises during the download.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? failure : null; } }
        public byte[] bytes { get { return isDone ? request.Result : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && isDone && failure == null) bundle = AssetBundle.CreateFromMemoryImmediate(bytes);
                return bundle;
            }
        }

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(8, 8);
                t.LoadImage(bytes);
                return t;
            }
        }

        /// <summary>
        /// Does nothing, unlike Unity, whose Dispose stops an unfinished download and frees its
        /// data.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
        public static string EscapeURL(string s, Encoding e)
        {
            StringBuilder b = new StringBuilder();
            foreach (byte c in e.GetBytes(s))
                b.Append(c == ' ' ? "+" : char.IsAsciiLetterOrDigit((char)c) || "-_.!*()".IndexOf((char)c) >= 0 ? ((char)c).ToString() : "%" + c.ToString("X2"));
            return b.ToString();
        }
        public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
    }

    public class AssetBundle : Object
    {
        readonly Dictionary<string, KeyValuePair<string, byte[]>> entries = new Dictionary<string, KeyValuePair<string, byte[]>>();

        AssetBundle(byte[] zip)
        {
            using (ZipArchive archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read))
                foreach (ZipArchiveEntry e in archive.Entries.Where(e => e.Name != ""))
                {
                    MemoryStream data = new MemoryStream();
                    using (Stream s = e.Open()) s.CopyTo(data);
                    entries[Path.GetFileNameWithoutExtension(e.Name)] = new KeyValuePair<string, byte[]>(Path.GetExtension(e.Name), data.ToArray());
                }
        }

        // Null where the bytes are no bundle, as Unity gives it.
        public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
        {
            try { return new AssetBundle(binary); }
            catch (InvalidDataException) { return null; }
        }

        public bool Contains(string name) { return entries.ContainsKey(name); }

        public Object Load(string name) { return Load(name, typeof(Object)); }
        // An entry of the bundle, or, for art that it does not hold, a blank asset of the asked type.
        public Object Load(string name, Type type)
        {
            KeyValuePair<string, byte[]> e;
            if (destroyed) return null;
            // A name the bundle lacks is still passed on with empty bytes, where Unity's Load
            // gives null.
            if (!entries.TryGetValue(name, out e)) e = new KeyValuePair<string, byte[]>("", new byte[0]);
            return Asset.FromFile(name, e.Key, e.Value, type);
        }

        /// <summary>
        /// Ignores its argument and only stops later loads; in Unity, true also destroys the
        /// objects already loaded.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }
}
