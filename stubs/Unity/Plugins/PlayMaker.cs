// Stand-in for PlayMaker: an FSM records the events sent to it (no state graph runs here) and
// keeps its variables by name, each made on first ask.
using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;

public class PlayMakerFSM : MonoBehaviour
{
    readonly Fsm fsm = new Fsm();
    public Fsm Fsm { get { return fsm; } }
    public FsmVariables FsmVariables { get { return fsm.Variables; } }
}

namespace HutongGames.PlayMaker
{
    public class Fsm
    {
        public readonly List<string> SentEvents = new List<string>();
        public readonly FsmVariables Variables = new FsmVariables();
        public string LastEvent { get { return SentEvents.Count == 0 ? null : SentEvents[SentEvents.Count - 1]; } }
        public void Event(string fsmEventName) { SentEvents.Add(fsmEventName); }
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
