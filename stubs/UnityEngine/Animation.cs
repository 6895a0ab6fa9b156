// Stand-in for Unity's Animator (engine host, not rebuilt): keeps the parameters set on it; nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly HashSet<string> triggers = new HashSet<string>();

        public void SetBool(string name, bool value) => bools[name] = value;
        // A trigger stays set until reset (no state machine consumes it); GetBool reads it as Unity does.
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) ? v : triggers.Contains(name);

        // No state machine runs, so playing a state changes nothing.
        public void Play(string stateName, int layer = -1) { }
    }
}
