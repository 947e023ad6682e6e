// Stand-in for Unity's runtime services: Time, Debug, Input, Camera, Application, PlayerPrefs,
// Resources, and the asset and component types the game holds (TextAsset, Texture2D, AudioClip,
// Material, Renderer, BoxCollider, particles). Art and sound are blank placeholders.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            float now = realtimeSinceStartup;
            // Unlike Unity, deltaTime is the raw wall-clock gap since the last Advance, with no
            // time scale and no cap at a maximum delta.
            deltaTime = frameCount == 0 ? 0f : now - time;
            time = now;
            frameCount++;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
    }

    public static class Input
    {
        static readonly HashSet<string> released = new HashSet<string>();

        public static bool GetKeyUp(string name) { return released.Contains(name); }

        // The host's key press: the key reads as released during the next frame.
        public static void KeyUp(string name) { released.Add(name); }

        internal static void EndFrame() { released.Clear(); }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                // Unlike Unity, which only returns an enabled camera, this stub returns the first
                // Camera component on an active object tagged MainCamera and ignores its enabled
                // flag.
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null) return c;
                }
                return null;
            }
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Unlike Unity, which reports the platform it runs on, this stub always reports
        /// LinuxPlayer, whatever the host system is.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string loadedLevelName { get { return Engine.LoadedLevel; } }

        // UNITY_PERSISTENT_DATA_PATH points it elsewhere (tests use a temporary folder).
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Veltalor");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static readonly List<string> OpenedURLs = new List<string>();
        /// <summary>
        /// Unlike Unity, no browser is opened: the link is only recorded in OpenedURLs and logged.
        /// </summary>
        public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("OpenURL " + url); }

        public static bool QuitRequested { get; private set; }
        /// <summary>
        /// Unlike Unity, the program does not exit: the stub only sets QuitRequested for the host
        /// to read.
        /// </summary>
        public static void Quit() { QuitRequested = true; }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.LoadLevel(name, op);
            return op;
        }
    }

    // Kept as lines of key, type and value in a file under persistentDataPath.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null && loadedFrom == FilePath) return values;
                loadedFrom = FilePath;
                values = new Dictionary<string, object>();
                if (File.Exists(loadedFrom))
                    foreach (string line in File.ReadAllLines(loadedFrom))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length < 3) continue;
                        string v = Unescape(p[2]);
                        values[Unescape(p[0])] = p[1] == "i" ? int.Parse(v) : p[1] == "f" ? (object)float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : v;
                    }
                return values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
        static string Unescape(string s)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
                char c = s[++i];
                b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c);
            }
            return b.ToString();
        }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(kv => Escape(kv.Key) + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t"
                + Escape(kv.Value is float ? ((float)kv.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString())));
        }

        /// <summary>
        /// Unlike Unity, which keeps changes in memory until Save or quit, this stub rewrites the
        /// whole file on every set.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        static T Get<T>(string key, T fallback) { object v; return Values.TryGetValue(key, out v) && v is T ? (T)v : fallback; }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    // Reads the game's resources folder, copied beside the program as "Resources".
    public static class Resources
    {
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            string dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
            return file == null ? null : Asset.FromFile(Path.GetFileName(path), Path.GetExtension(file), File.ReadAllBytes(file), null);
        }
        public static Object Load(string path, Type type) { Object o = Load(path); return type.IsInstanceOfType(o) ? o : null; }
    }

    // Makes the asset that a file or a bundle entry of the given extension stands for.
    internal static class Asset
    {
        static readonly string[] textExtensions = { ".txt", ".xml", ".json", ".csv", ".tsv", ".bytes", ".html" };

        internal static Object FromFile(string name, string extension, byte[] bytes, Type asked)
        {
            extension = extension.ToLowerInvariant();
            Type type = asked;
            if (type == null || type == typeof(Object))
                type = textExtensions.Contains(extension) ? typeof(TextAsset)
                    : extension == ".png" || extension == ".jpg" ? typeof(Texture2D)
                    : extension == ".mat" ? typeof(Material)
                    : extension == ".wav" || extension == ".ogg" || extension == ".mp3" ? typeof(AudioClip)
                    : typeof(Object);
            Object asset = type == typeof(TextAsset) ? new TextAsset(bytes) : (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(byte[] data) { this.data = data; }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return data; } }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        byte[] data = new byte[0];
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        // Keeps the image's bytes; blank art has no pixels to decode.
        public bool LoadImage(byte[] bytes) { data = bytes ?? new byte[0]; return true; }
        /// <summary>
        /// Unlike Unity, no encoding takes place: the stub returns the same byte array that
        /// LoadImage stored, or an empty one.
        /// </summary>
        public byte[] EncodeToPNG() { return data; }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class Material : Object
    {
        public int renderQueue = 2000;
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial = new Material();
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        public bool enabled = true;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool enableEmission = true;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class ParticleEmitter : Component
    {
        public bool emit;
        public int emitted;
        /// <summary>
        /// Unlike Unity, no particles are spawned: the stub only counts them in emitted.
        /// </summary>
        public void Emit() { emitted++; }
        public void Emit(int count) { emitted += count; }
    }

    public class ParticleAnimator : Component
    {
        public bool autodestruct;
    }
}
