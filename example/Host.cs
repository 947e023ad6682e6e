// The host's part, which the Unity editor and player play for the game: it builds the scenes and
// prefabs that scenes.txt describes, runs frames, and carries out a player's typed lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using HutongGames.PlayMaker;
using UnityEngine;

/// <summary>
/// All state is static: descriptions read by Load stay for the life of the process, and built
/// prefabs are reused across scenes.
/// </summary>
public static class Host
{
    /// <summary>
    /// One object line of a description, with its field lines (name and raw text, in file order)
    /// and its indented children.
    /// </summary>
    class Node
    {
        public string Name, Prefab, Tag;
        public bool Inactive;
        public List<string> Components = new List<string>();
        public List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
        public List<Node> Children = new List<Node>();
    }

    /// <summary>
    /// Scene name to its top-level nodes; a scene line with a fourth word shares another scene's
    /// list object, so additions show in both.
    /// </summary>
    static readonly Dictionary<string, List<Node>> scenes = new Dictionary<string, List<Node>>();
    /// <summary>
    /// Prefab name to its root node; a later prefab line of the same name replaces the earlier one.
    /// </summary>
    static readonly Dictionary<string, Node> prefabNodes = new Dictionary<string, Node>();
    /// <summary>
    /// Prefab objects built so far; Prefab rebuilds an entry whose object has been destroyed.
    /// </summary>
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    // Reads the scene descriptions of a folder, in the order of their names, and registers a builder
    // for each scene with the engine. A scene named again adds to it: an object of a name it has
    // already gets the new components, fields and children.
    public static void Load(string folder)
    {
        // Ordinal order makes the merge order fixed: "B.txt" is read before "a.txt" whatever the
        // culture.
        foreach (string file in Directory.GetFiles(folder, "*.txt").OrderBy(f => f, StringComparer.Ordinal)) Read(file);
        foreach (KeyValuePair<string, List<Node>> scene in scenes)
        {
            List<Node> nodes = scene.Value;
            // The engine calls the builder on each load, so every load builds fresh objects from
            // the same node list.
            Engine.RegisterScene(scene.Key, () => BuildScene(nodes));
        }
    }

    /// <summary>
    /// Tracks nesting with a stack of (indent, node): before each line, entries with indent at
    /// least the line's are popped, so the top is the nearest less-indented node, its parent.
    /// </summary>
    static void Read(string file)
    {
        List<Node> block = null;
        Stack<KeyValuePair<int, Node>> open = new Stack<KeyValuePair<int, Node>>();
        foreach (string raw in File.ReadAllLines(file))
        {
            string line = raw.TrimEnd();
            // A trailing comment needs a space before "//"; one inside a word stays part of the
            // line.
            int hash = line.IndexOf(" //");
            if (hash >= 0) line = line.Substring(0, hash).TrimEnd();
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("//")) continue;
            // Counts characters, so a tab and a space each count as one step of indent.
            int indent = line.Length - line.TrimStart().Length;
            line = line.Trim();
            string[] head = line.Split(' ');
            // Only unindented scene or prefab lines start a block; an indented one is parsed as an
            // object named "scene" or "prefab".
            if (indent == 0 && (head[0] == "scene" || head[0] == "prefab"))
            {
                // Clearing stops the first lines of the new block from nesting under the last
                // block's nodes.
                open.Clear();
                // A prefab root is pushed with indent -1, which is never popped, so every later
                // line of that block becomes its descendant.
                if (head[0] == "scene")
                {
                    // A new scene either gets an empty list or, with four words such as "scene A
                    // as B", the list of the already-read B; an unread B throws.
                    if (!scenes.TryGetValue(head[1], out block)) scenes[head[1]] = block = head.Length > 3 ? scenes[head[3]] : new List<Node>();
                }
                else { block = new List<Node>(); Node p = Parse(line.Substring(head[0].Length + 1)); prefabNodes[head[1]] = p; block.Add(p); open.Push(new KeyValuePair<int, Node>(-1, p)); }
                continue;
            }
            while (open.Count > 0 && open.Peek().Key >= indent) open.Pop();
            // A field line such as ".speed 2" sets field "speed" to text "2" on the node now on
            // top; it needs an open node and a space after the name.
            if (line.StartsWith("."))
            {
                int space = line.IndexOf(' ');
                open.Peek().Value.Fields.Add(new KeyValuePair<string, string>(line.Substring(1, space - 1), line.Substring(space + 1)));
                continue;
            }
            Node n = Parse(line);
            // With nothing open the node is a top-level object of the scene.
            List<Node> siblings = open.Count == 0 ? block : open.Peek().Value.Children;
            // A repeated sibling name merges: its components are appended (a type listed twice is
            // added twice), while the new line's prefab, tag and ! are dropped; the merged node is
            // pushed so new fields and children join it.
            Node same = siblings.FirstOrDefault(x => x.Name == n.Name);
            if (same == null) siblings.Add(n);
            else { same.Components.AddRange(n.Components); n = same; }
            open.Push(new KeyValuePair<int, Node>(indent, n));
        }
    }

    // "Name = @prefab : Component Component #Tag !" (! makes it inactive)
    static Node Parse(string line)
    {
        Node n = new Node();
        foreach (string word in line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            // The first word is always the name, even if it begins with @ or #; "Door = @Panel :
            // Box #Exit !" gives name Door, prefab Panel, component Box, tag Exit, inactive.
            if (n.Name == null) n.Name = word;
            else if (word.StartsWith("@")) n.Prefab = word.Substring(1);
            else if (word.StartsWith("#")) n.Tag = word.Substring(1);
            else if (word == "!") n.Inactive = true;
            else if (word != ":" && word != "=") n.Components.Add(word);
        }
        return n;
    }

    static Type FindType(string name)
    {
        // A name is tried as given in the game's assembly, then in the one holding GameObject,
        // then there with "UnityEngine." before it.
        Type t = typeof(Main_Control).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name);
        if (t == null) throw new Exception("no component type " + name);
        return t;
    }

    /// <summary>
    /// Prefabs are built on demand under a "_Prefabs" holder that survives scene loads and is kept
    /// inactive, so prefab components do not wake.
    /// </summary>
    static GameObject Prefab(string name)
    {
        GameObject p;
        // Unity's bool test treats a destroyed cached prefab as missing, so it is rebuilt.
        if (prefabs.TryGetValue(name, out p) && p) return p;
        GameObject shelf = GameObject.Find("_Prefabs");
        if (shelf == null)
        {
            shelf = new GameObject("_Prefabs");
            UnityEngine.Object.DontDestroyOnLoad(shelf);
        }
        shelf.SetActive(false);
        List<KeyValuePair<Node, GameObject>> built = new List<KeyValuePair<Node, GameObject>>();
        p = Build(prefabNodes[name], shelf.transform, built);
        prefabs[name] = p;
        // References inside a prefab are resolved within the prefab itself.
        Bind(built, p);
        return p;
    }

    /// <summary>
    /// Builds depth-first with each parent before its children in built; a prefab node copies the
    /// built prefab, bound fields and all, then adds its own components.
    /// </summary>
    static GameObject Build(Node n, Transform parent, List<KeyValuePair<Node, GameObject>> built)
    {
        GameObject go;
        if (n.Prefab != null) { go = (GameObject)UnityEngine.Object.Instantiate(Prefab(n.Prefab)); go.name = n.Name; }
        else go = new GameObject(n.Name);
        // Parenting first puts the object under an inactive holder before components are added, so
        // their Awake waits for activation.
        go.transform.parent = parent;
        if (n.Tag != null) go.tag = n.Tag;
        if (n.Inactive) go.SetActive(false);
        foreach (string c in n.Components) go.AddComponent(FindType(c));
        built.Add(new KeyValuePair<Node, GameObject>(n, go));
        foreach (Node child in n.Children) Build(child, go.transform, built);
        return go;
    }

    // Builds the objects inactive, sets their fields, then wakes them together, as a scene loads.
    static void BuildScene(List<Node> nodes)
    {
        // The leading "_" keeps the holder out of Show's listing.
        GameObject loading = new GameObject("_Loading");
        loading.SetActive(false);
        List<KeyValuePair<Node, GameObject>> built = new List<KeyValuePair<Node, GameObject>>();
        // ToList forces every Build before Bind, since Select alone is lazy.
        List<GameObject> tops = nodes.Select(n => Build(n, loading.transform, built)).ToList();
        Bind(built, loading);
        // Waking happens only now, so Awake and OnEnable already see every bound field.
        loading.SetActive(true);
        // Tops destroyed while waking are skipped; the rest move to the root so destroying the
        // holder leaves them.
        foreach (GameObject top in tops) if (top) top.transform.parent = null;
        UnityEngine.Object.Destroy(loading);
    }

    // Sets the fields that the description names, then fills each empty public field that holds
    // an object or component with the object of the field's name, nearest first.
    static void Bind(List<KeyValuePair<Node, GameObject>> built, GameObject root)
    {
        foreach (KeyValuePair<Node, GameObject> b in built)
            foreach (KeyValuePair<string, string> f in b.Key.Fields)
            {
                // The first component with a public field of that name gets the value, in
                // GetComponents order.
                Component owner = b.Value.GetComponents<Component>().FirstOrDefault(c => c.GetType().GetField(f.Key) != null);
                if (owner == null) throw new Exception(b.Value.name + " has no field " + f.Key);
                FieldInfo field = owner.GetType().GetField(f.Key);
                field.SetValue(owner, Value(field.FieldType, f.Value, root));
            }
        foreach (KeyValuePair<Node, GameObject> b in built)
            foreach (Component c in b.Value.GetComponents<Component>())
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    // Only empty Unity object fields are filled; fields set above, or copied from
                    // a prefab, are kept, and a destroyed reference counts as empty.
                    if (!typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) || (UnityEngine.Object)f.GetValue(c)) continue;
                    // Searches the component's own object's descendants first, then everything
                    // under the root.
                    object found = Named(f.FieldType, f.Name, b.Value.transform) ?? Named(f.FieldType, f.Name, root.transform);
                    if (found != null) f.SetValue(c, found);
                }
    }

    static object Named(Type type, string name, Transform under)
    {
        // Returns the first match in depth-first order, never the starting object; a type that is
        // neither GameObject nor Component gives null.
        Transform t = Descendants(under).FirstOrDefault(d => d.name == name);
        if (t == null) return null;
        return type == typeof(GameObject) ? (object)t.gameObject : typeof(Component).IsAssignableFrom(type) ? t.GetComponent(type) : null;
    }

    /// <summary>
    /// Pre-order: each child, then its own descendants, before the next child.
    /// </summary>
    static IEnumerable<Transform> Descendants(Transform t)
    {
        foreach (Transform c in t)
        {
            yield return c;
            foreach (Transform d in Descendants(c)) yield return d;
        }
    }

    static object Value(Type type, string text, GameObject root)
    {
        // "*3" gives three new elements: {0, 0, 0} for an int array, three new instances for a
        // class array.
        if (type.IsArray && text.StartsWith("*"))
        {
            Array a = Array.CreateInstance(type.GetElementType(), int.Parse(text.Substring(1)));
            for (int i = 0; i < a.Length; i++) a.SetValue(Activator.CreateInstance(type.GetElementType()), i);
            return a;
        }
        if (type.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(type.GetElementType()))
        {
            // Names are split on commas without trimming, so "a, b" looks for " b".
            string[] names = text.Split(',');
            Array a = Array.CreateInstance(type.GetElementType(), names.Length);
            for (int i = 0; i < names.Length; i++) a.SetValue(Value(type.GetElementType(), names[i], root), i);
            return a;
        }
        if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
        {
            // "@Name" gives the prefab itself, not a copy; a plain name must be under the root, or
            // First throws.
            GameObject go = text.StartsWith("@") ? Prefab(text.Substring(1)) : Descendants(root.transform).First(d => d.name == text).gameObject;
            return type == typeof(GameObject) ? (object)go : go.GetComponent(type);
        }
        if (type == typeof(string[])) return text.Split(',');
        if (type.IsEnum) return Enum.Parse(type, text);
        // Invariant culture means "0.5" always reads as one half.
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    // Runs frames for the given real time.
    public static void Run(double seconds)
    {
        Stopwatch clock = Stopwatch.StartNew();
        // Runs at least one frame even for zero seconds; each frame is followed by a 10 ms sleep.
        do { Engine.Frame(); System.Threading.Thread.Sleep(10); } while (clock.Elapsed.TotalSeconds < seconds);
    }

    // Carries out one typed line; false once the player quits.
    public static bool Command(string line, TextWriter output)
    {
        // At most four words: the last keeps its spaces, so "tap B OnPick a b" passes "a b".
        string[] w = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return true;
        switch (w[0])
        {
            case "quit": return false;
            // quit, wait, show and unknown lines return without the half-second run after the
            // switch.
            case "wait": Run(double.Parse(w[1], CultureInfo.InvariantCulture)); return true;
            case "show": output.Write(Show()); return true;
            case "key": Input.KeyUp(w[1]); break;
            case "type":
                {
                    GameObject go = Find(w[1], output);
                    // Splitting again with a limit of 3 keeps spaces in the text: "type Name hi
                    // there" sets "hi there".
                    string text = line.Trim().Split(new[] { ' ' }, 3)[2];
                    if (go != null) go.GetComponent<UIInput>().value = text;
                    break;
                }
            case "tap":
                {
                    GameObject go = Find(w[1], output);
                    if (go != null) Tap(go, w[2], w.Length > 3 ? w[3] : null);
                    break;
                }
            default: output.WriteLine("unknown: " + line); return true;
        }
        // Key, type and tap get half a second of frames to react before the next line.
        Run(0.5);
        return true;
    }

    // NAME#N: the N-th active object of that name, in the order that show lists them.
    static GameObject Find(string name, TextWriter output)
    {
        string[] nth = name.Split('#');
        // With '#', counts from 1 over active objects in root-then-depth-first order, including
        // ones Show hides; 0 or a number past the count gives null.
        GameObject go = nth.Length == 1 ? GameObject.Find(name) : RootObjects().SelectMany(r => Descendants(r.transform).Prepend(r.transform))
            .Where(t => t.name == nth[0] && t.gameObject.activeInHierarchy).Select(t => t.gameObject).ElementAtOrDefault(int.Parse(nth[1]) - 1);
        if (go == null) output.WriteLine("no active object " + name);
        return go;
    }

    // A button's message: a method that takes an object gets the button itself, or the object named.
    public static void Tap(GameObject go, string method, string arg)
    {
        // The first one-parameter method of that name on any component, public or not, sets the
        // argument's type; SendMessage then calls every method of that name.
        MethodInfo m = go.GetComponents<Component>().SelectMany(c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == 1);
        // A GameObject parameter gets the tapped object or GameObject.Find(arg); another
        // non-string type gets arg converted, "3" to 3; otherwise arg goes as a string or null.
        Type p = m == null ? null : m.GetParameters()[0].ParameterType;
        if (p == typeof(GameObject)) go.SendMessage(method, arg == null ? go : GameObject.Find(arg));
        else if (arg != null && p != null && p != typeof(string)) go.SendMessage(method, Convert.ChangeType(arg, p, CultureInfo.InvariantCulture));
        else go.SendMessage(method, (object)arg);
    }

    // Each active object's name with what it shows: texts, inputs, sprite names, the last FSM event.
    public static string Show()
    {
        StringBuilder b = new StringBuilder();
        foreach (GameObject root in RootObjects()) Show(root.transform, 0, b);
        return b.ToString();
    }

    static IEnumerable<GameObject> RootObjects()
    {
        // Every active object with no parent, in the order FindObjectsOfType returns them.
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject);
    }

    static void Show(Transform t, int depth, StringBuilder b)
    {
        // An inactive, zero-scale or "_"-named object is skipped with its whole subtree.
        if (!t.gameObject.activeInHierarchy || t.localScale == Vector3.zero || t.name.StartsWith("_")) return;
        List<string> shows = new List<string>();
        foreach (Component c in t.gameObject.GetComponents<Component>())
        {
            // Each component adds at most one entry, taken from the first type that matches.
            if (c is tk2dTextMesh) shows.Add("\"" + ((tk2dTextMesh)c).text + "\"");
            else if (c is SysFontText) shows.Add("\"" + ((SysFontText)c).Text + "\"");
            else if (c is UILabel) shows.Add("\"" + ((UILabel)c).text + "\"");
            else if (c is UIInput) shows.Add("input \"" + ((UIInput)c).value + "\"");
            else if (c is tk2dBaseSprite && ((tk2dBaseSprite)c).spriteName != null) shows.Add("sprite " + ((tk2dBaseSprite)c).spriteName);
            else if (c is PlayMakerFSM && ((PlayMakerFSM)c).Fsm.LastEvent != null) shows.Add("fsm " + ((PlayMakerFSM)c).Fsm.LastEvent);
        }
        // Two spaces of indent per level below a root.
        string line = new string(' ', depth * 2) + t.name + (shows.Count > 0 ? ": " + string.Join(" ", shows) : "");
        // Alike objects with nothing to show, one after another, as one line.
        string last = b.ToString().TrimEnd('\n').Split('\n').Last();
        // "  Star" then another "  Star" becomes "  Star x2", a third "  Star x3"; only leaves
        // with nothing to show merge, and the line before may come from a different parent.
        if (shows.Count == 0 && t.childCount == 0 && (last == line || last.StartsWith(line + " x")))
        {
            int count = last == line ? 2 : int.Parse(last.Substring(line.Length + 2)) + 1;
            // Drops the last line and its newline so the counted line replaces it.
            b.Length -= last.Length + 1;
            b.Append(line).Append(" x").Append(count).Append('\n');
            return;
        }
        b.Append(line).Append('\n');
        // Children follow their parent's line, one level deeper.
        foreach (Transform c in t) Show(c, depth + 1, b);
    }
}
