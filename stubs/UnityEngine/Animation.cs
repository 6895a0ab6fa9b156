// Stand-in for Unity's Animator (engine host, not rebuilt): keeps the parameters and state set on it; nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly HashSet<string> triggers = new HashSet<string>();
        readonly Dictionary<int, string> states = new Dictionary<int, string>();

        public void SetBool(string name, bool value) => bools[name] = value;
        // A trigger stays set until reset (no state machine consumes it); GetBool reads it as Unity does.
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) ? v : triggers.Contains(name);

        // Records the state asked for on the layer (-1 means the base layer).
        public void Play(string stateName, int layer = -1) => states[layer < 0 ? 0 : layer] = stateName;
    }
}
