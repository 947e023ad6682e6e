// Stand-in for the Unity engine's player loop: the scene's objects, the MonoBehaviour lifecycle,
// messages by method name, coroutines, timers, Instantiate's cloning and scene loading by name.
// Engine.Frame and Engine.RegisterScene are what the host (example/) uses to drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();
        static readonly List<KeyValuePair<string, AsyncOperation>> levelsToLoad = new List<KeyValuePair<string, AsyncOperation>>();

        public static string LoadedLevel { get; private set; }

        // The host registers how each scene that the game loads by name is built.
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        // Ends every object and pending call, so that a host or test starts from an empty world.
        public static void Reset()
        {
            foreach (GameObject go in roots.ToList()) go.DestroyTree();
            roots.Clear(); timers.Clear(); levelsToLoad.Clear(); Coroutines.running.Clear();
            Input.EndFrame();
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject root in roots.ToList())
                foreach (GameObject go in root.transform.Tree()) yield return go;
        }

        internal static void Later(float seconds, Action action)
        {
            timers.Add(new KeyValuePair<float, Action>(Time.time + seconds, action));
        }

        internal static void LoadLevel(string name, AsyncOperation op)
        {
            levelsToLoad.Add(new KeyValuePair<string, AsyncOperation>(name, op));
        }

        // Runs one frame: Start before a behaviour's first Update, Update, due timers and
        // coroutines, LateUpdate, then the scene loads asked for during the frame.
        public static void Frame()
        {
            Time.Advance();
            List<MonoBehaviour> live = AllObjects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<MonoBehaviour>()).Where(b => b.awoken).ToList();
            foreach (MonoBehaviour b in live)
                if (!b.started && b.enabled && b) { b.started = true; Lifecycle.Call(b, "Start"); }
            foreach (MonoBehaviour b in live) if (b.enabled && b && b.started) Lifecycle.Call(b, "Update");
            foreach (KeyValuePair<float, Action> t in timers.Where(t => t.Key <= Time.time).ToList())
            {
                timers.Remove(t);
                Lifecycle.Guard(t.Value);
            }
            Coroutines.Tick();
            foreach (MonoBehaviour b in live) if (b.enabled && b && b.started) Lifecycle.Call(b, "LateUpdate");
            Input.EndFrame();
            foreach (KeyValuePair<string, AsyncOperation> level in levelsToLoad.ToList())
            {
                levelsToLoad.Remove(level);
                foreach (GameObject go in roots.Where(r => !r.keepOnLoad).ToList()) go.DestroyTree();
                LoadedLevel = level.Key;
                Action build;
                if (scenes.TryGetValue(level.Key, out build)) build();
                else Debug.LogError("Level '" + level.Key + "' is not known to the host");
                level.Value.isDone = true;
            }
        }
    }

    internal static class Lifecycle
    {

        internal static void Awaken(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            Call(c, "Awake");
            if (c is Behaviour && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy) Call(c, "OnEnable");
        }

        internal static void Disable(Component c)
        {
            if (c.awoken && c is Behaviour && ((Behaviour)c).enabled) Call(c, "OnDisable");
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            foreach (GameObject d in go.transform.Tree().ToList())
            {
                if (!ActiveFrom(go, d)) continue;
                foreach (Component c in d.components.ToList())
                {
                    if (!nowActive) Disable(c);
                    else if (!c.awoken) Awaken(c);
                    else if (c is Behaviour && ((Behaviour)c).enabled) Call(c, "OnEnable");
                }
            }
        }

        // Whether every object from d up to go is active by its own flag.
        static bool ActiveFrom(GameObject go, GameObject d)
        {
            for (Transform t = d.transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeSelf) return false;
                if (t.gameObject == go) return true;
            }
            return true;
        }

        internal static void Call(Component c, string method)
        {
            if (c is MonoBehaviour) Messages.Invoke(c, method, null, true);
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    internal static class Messages
    {
        static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            string key = type.FullName + ":" + name + ":" + args;
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                MethodInfo[] ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
                found = ms.FirstOrDefault(m => m.GetParameters().Length == args) ?? ms.FirstOrDefault();
            }
            cache[key] = found;
            return found;
        }

        internal static bool Invoke(Component c, string name, object value, bool noArgument = false)
        {
            MethodInfo m = FindMethod(c.GetType(), name, noArgument || value == null ? 0 : 1);
            if (m == null) return false;
            object[] args = null;
            if (m.GetParameters().Length == 1)
            {
                Type p = m.GetParameters()[0].ParameterType;
                args = new object[] { value ?? (p.IsValueType ? Activator.CreateInstance(p) : null) };
            }
            Lifecycle.Guard(() =>
            {
                object result;
                try { result = m.Invoke(c, args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
                if (result is IEnumerator) Coroutines.Start((MonoBehaviour)c, (IEnumerator)result, name);
            });
            return true;
        }

        internal static bool Send(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.components.ToList())
                if (c is MonoBehaviour && !c.destroyed) received |= Invoke(c, name, value);
            return received;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal string name;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            Coroutine co = new Coroutine { owner = owner, name = name, routine = routine };
            co.stack.Push(routine);
            running.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, string name)
        {
            foreach (Coroutine co in running.Where(c => c.owner == owner && (name == null || c.name == name)).ToList()) Finish(co);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in running.Where(c => c.owner == owner && c.routine == routine).ToList()) Finish(co);
        }

        static void Finish(Coroutine co) { co.done = true; running.Remove(co); }

        internal static void Tick()
        {
            foreach (Coroutine co in running.ToList())
            {
                if (co.done) continue;
                if (!co.owner) { Finish(co); continue; }
                // A coroutine whose object is inactive is only skipped here and resumes once the
                // object is active again; Unity stops an object's coroutines when the object is
                // deactivated.
                if (!co.owner.gameObject.activeInHierarchy || Waiting(co.stack.Peek().Current)) continue;
                Step(co);
            }
        }

        static bool Waiting(object current)
        {
            if (current is WaitForSeconds) return Time.time < ((WaitForSeconds)current).until;
            if (current is WWW) return !((WWW)current).isDone;
            if (current is Coroutine) return !((Coroutine)current).done;
            if (current is AsyncOperation) return !((AsyncOperation)current).isDone;
            return false;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more = false;
                Lifecycle.Guard(() => more = top.MoveNext());
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                if (top.Current is IEnumerator) { co.stack.Push((IEnumerator)top.Current); continue; }
                return;
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float until;
        /// <summary>
        /// The wait is measured from construction rather than from the yield, so a WaitForSeconds
        /// that is kept and yielded again does not wait a second time; Unity times it from each
        /// yield.
        /// </summary>
        public WaitForSeconds(float seconds) { until = Time.time + seconds; }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// progress here is only 0 or 1; Unity reports values in between while a load runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    // Instantiate: copies a whole hierarchy, its serialized fields, and points the references
    // that lead inside the original at the clone's own parts.
    internal static class Cloner
    {
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(original, null, map);
            clone.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
            if (clone.activeInHierarchy) Lifecycle.ActivationChanged(clone, true);
            return clone;
        }

        static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(original.name);
            go.active = original.activeSelf;
            go.tag = original.tag;
            go.layer = original.layer;
            if (parent != null) { Engine.roots.Remove(go); parent.children.Add(go.transform); go.transform.parentTransform = parent; }
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (Component c in original.components.Skip(1))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AttachComponent(copy);
                map[c] = copy;
            }
            foreach (Transform child in original.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    if (!Serializable(f.FieldType)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
            if (from is Behaviour) ((Behaviour)to).enabled = ((Behaviour)from).enabled;
        }

        static bool Serializable(Type type)
        {
            if (type.IsArray) return Serializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(type.GetGenericArguments()[0]);
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (type.IsValueType && !type.IsGenericType) || type.IsDefined(typeof(SerializableAttribute), false);
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (!ReferenceEquals(o, null)) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
            if (value is Array)
            {
                Array a = (Array)((Array)value).Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
                return a;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                IList list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value) list.Add(Remap(item, map));
                return list;
            }
            // Any other value, including an instance of a Serializable class, is passed on as is,
            // so the clone and the original share it; Unity's Instantiate gives the clone its own
            // copy.
            return value;
        }
    }
}
