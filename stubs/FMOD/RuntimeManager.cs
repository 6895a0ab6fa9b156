// Stand-in for the FMOD for Unity integration (FMODUnity.RuntimeManager): makes event instances and VCAs and keeps them; no sound is made.
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeManager
    {
        private static readonly Dictionary<string, VCAState> vcas = new Dictionary<string, VCAState>();
        private static readonly List<EventState> liveInstances = new List<EventState>();

        public static FMOD.Studio.System StudioSystem => new FMOD.Studio.System();

        // Test reader: the path of the last one-shot played and how many were played.
        public static string LastOneShotPath { get; private set; }
        public static Vector3 LastOneShotPosition { get; private set; }
        public static int OneShotCount { get; private set; }

        // Test reader: the instances made and not yet released-and-stopped.
        public static List<EventInstance> GetLiveInstances()
        {
            List<EventInstance> result = new List<EventInstance>();
            foreach (EventState state in liveInstances) result.Add(new EventInstance(state));
            return result;
        }

        public static EventInstance CreateInstance(string path)
        {
            EventState state = new EventState { path = path };
            liveInstances.Add(state);
            return new EventInstance(state);
        }

        internal static void Forget(EventState state)
        {
            state.attachedTo = null;
            liveInstances.Remove(state);
        }

        /// <summary>
        /// Only recorded here; FMOD for Unity creates, starts and releases an instance at that
        /// position.
        /// </summary>
        public static void PlayOneShot(string path, Vector3 position = default(Vector3))
        {
            LastOneShotPath = path;
            LastOneShotPosition = position;
            OneShotCount++;
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody rigidBody)
        {
            if (instance.isValid()) instance.state.attachedTo = transform;
        }

        public static void DetachInstanceFromGameObject(EventInstance instance)
        {
            if (instance.isValid()) instance.state.attachedTo = null;
        }

        /// <summary>
        /// Any path gives a VCA (volume 1 when new); FMOD for Unity throws for a path no loaded
        /// bank has.
        /// </summary>
        public static VCA GetVCA(string path)
        {
            VCAState state;
            if (!vcas.TryGetValue(path, out state))
            {
                state = new VCAState();
                vcas[path] = state;
            }
            return new VCA(state);
        }
    }
}
