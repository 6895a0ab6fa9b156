// Stand-in for Unity's UnityEngine.MonoBehaviour (engine host, not rebuilt): coroutines, Invoke by name, print.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal sealed class InvokeTimer { public string method; public float due; public float repeat; }
        internal readonly List<InvokeTimer> invokes = new List<InvokeTimer>();

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);
        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, routine);
        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public void Invoke(string methodName, float time)
        {
            invokes.Add(new InvokeTimer { method = methodName, due = Time.time + Math.Max(0f, time), repeat = -1f });
            EngineLoop.Track(this);
        }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0.00001f) { Debug.LogError("Invoke repeat rate has to be larger than 0.00001F"); return; }
            invokes.Add(new InvokeTimer { method = methodName, due = Time.time + Math.Max(0f, time), repeat = repeatRate });
            EngineLoop.Track(this);
        }
        public void CancelInvoke() => invokes.Clear();
        public void CancelInvoke(string methodName) => invokes.RemoveAll(i => i.method == methodName);

        // Runs due Invoke timers (called by the frame loop).
        internal void RunInvokes()
        {
            foreach (InvokeTimer t in invokes.ToArray())
            {
                if (isDestroyed) return;
                if (!invokes.Contains(t) || Time.time < t.due) continue;
                if (t.repeat > 0f) t.due += t.repeat; else invokes.Remove(t);
                var m = Messages.Find(GetType(), t.method, 0);
                if (m == null || m.GetParameters().Length != 0)
                {
                    Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + t.method + " couldn't be called.");
                    continue;
                }
                Messages.Invoke(this, m, null);
            }
        }
    }
}
