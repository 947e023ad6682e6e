// Stand-in for PlayMaker: an FSM records the events sent to it and keeps its variables by name,
// each made on first ask. Of a state graph it runs only the reactions that its prefab lists:
// "event>Method [N]" sends Method (with the number N) to its object, "event>^Method" to the object
// and its ancestors (as SendMessageUpwards), "event>destroy" destroys the object. "@T" at the end
// runs the reaction T seconds later (T a number, or the name of one of the FSM's float variables),
// unless another event that the graph reacts to comes first. The event "START" is the FSM's start.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using HutongGames.PlayMaker;

public class PlayMakerFSM : MonoBehaviour
{
    public string[] reactions = new string[0];
    readonly Fsm fsm;
    int moves;
    public PlayMakerFSM() { fsm = new Fsm(this); }
    public Fsm Fsm { get { return fsm; } }

    void Start() { React("START"); }

    internal void React(string fsmEventName)
    {
        bool moved = false;
        foreach (string r in reactions)
        {
            string[] p = r.Split('>');
            if (p[0] != fsmEventName) continue;
            if (!moved) { moved = true; moves++; }
            int at = moves;
            List<string> m = new List<string>(p[1].Split(' '));
            string wait = m.Find(w => w.StartsWith("@"));
            if (wait == null) { Run(m); continue; }
            m.Remove(wait);
            float seconds;
            if (!float.TryParse(wait.Substring(1), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                seconds = fsm.Variables.GetFsmFloat(wait.Substring(1)).Value;
            Engine.Later(seconds, () => { if (this && moves == at) Run(m); });
        }
    }

    void Run(List<string> m)
    {
        string method = m[0].TrimStart('^');
        if (method == "destroy") { Destroy(gameObject); return; }
        for (Transform t = transform; t != null; t = m[0].StartsWith("^") ? t.parent : null)
            if (m.Count > 1) t.gameObject.SendMessage(method, int.Parse(m[1]), SendMessageOptions.DontRequireReceiver);
            else t.gameObject.SendMessage(method, SendMessageOptions.DontRequireReceiver);
    }
    public FsmVariables FsmVariables { get { return fsm.Variables; } }
}

namespace HutongGames.PlayMaker
{
    public class Fsm
    {
        public readonly List<string> SentEvents = new List<string>();
        public readonly FsmVariables Variables = new FsmVariables();
        readonly PlayMakerFSM owner;
        internal Fsm(PlayMakerFSM owner) { this.owner = owner; }
        public string LastEvent { get { return SentEvents.Count == 0 ? null : SentEvents[SentEvents.Count - 1]; } }
        public void Event(string fsmEventName) { SentEvents.Add(fsmEventName); owner.React(fsmEventName); }
    }

    public class FsmVariables
    {
        readonly Dictionary<string, NamedVariable> variables = new Dictionary<string, NamedVariable>();

        T Get<T>(string name) where T : NamedVariable, new()
        {
            NamedVariable v;
            string key = typeof(T).Name + "/" + name;
            if (!variables.TryGetValue(key, out v)) variables[key] = v = new T { Name = name };
            return (T)v;
        }
        public FsmString GetFsmString(string name) { return Get<FsmString>(name); }
        public FsmFloat GetFsmFloat(string name) { return Get<FsmFloat>(name); }
        public FsmGameObject GetFsmGameObject(string name) { return Get<FsmGameObject>(name); }
        public FsmTexture GetFsmTexture(string name) { return Get<FsmTexture>(name); }
        public FsmVector3 GetFsmVector3(string name) { return Get<FsmVector3>(name); }
    }

    public class NamedVariable { public string Name; }
    public class FsmString : NamedVariable { public string Value = ""; }
    public class FsmFloat : NamedVariable { public float Value; }
    public class FsmGameObject : NamedVariable { public GameObject Value; }
    public class FsmTexture : NamedVariable { public Texture Value; }
    public class FsmVector3 : NamedVariable { public Vector3 Value; }
}
