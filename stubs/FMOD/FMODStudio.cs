// Stand-in for the FMOD Studio API (FMOD.Studio): event, parameter and VCA handles to kept state (playing, values, volume); no sound.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE
    {
        PLAYING,
        STOPPED,
    }

    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE,
    }

    internal class EventState
    {
        public string path;
        public bool playing;
        public bool released;
        public Transform attachedTo;
        public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        // A released instance stays usable until it has stopped.
        public bool Valid => !(released && !playing);
    }

    // A handle to one instance of an event; copies refer to the same instance.
    public struct EventInstance
    {
        internal EventState state;

        internal EventInstance(EventState state)
        {
            this.state = state;
        }

        public string Path => state?.path;
        public Transform AttachedTo => isValid() ? state.attachedTo : null;

        public bool isValid()
        {
            return state != null && state.Valid;
        }

        public RESULT start()
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            state.playing = true;
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            state.playing = false;
            if (state.released) FMODUnity.RuntimeManager.Forget(state);
            return RESULT.OK;
        }

        public RESULT release()
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            state.released = true;
            if (!state.playing) FMODUnity.RuntimeManager.Forget(state);
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE playbackState)
        {
            playbackState = isValid() && state.playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        // The event's parameter of that name (made at 0 on first use: no banks ship to say which exist).
        public RESULT getParameter(string name, out ParameterInstance instance)
        {
            if (!isValid())
            {
                instance = default(ParameterInstance);
                return RESULT.ERR_INVALID_HANDLE;
            }
            if (!state.parameters.ContainsKey(name)) state.parameters[name] = 0f;
            instance = new ParameterInstance(state, name);
            return RESULT.OK;
        }
    }

    // A handle to one parameter of an event instance.
    public struct ParameterInstance
    {
        private EventState state;
        private string name;

        internal ParameterInstance(EventState state, string name)
        {
            this.state = state;
            this.name = name;
        }

        public RESULT setValue(float value)
        {
            if (state == null || !state.Valid) return RESULT.ERR_INVALID_HANDLE;
            state.parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT getValue(out float value)
        {
            value = 0f;
            if (state == null || !state.Valid) return RESULT.ERR_INVALID_HANDLE;
            value = state.parameters[name];
            return RESULT.OK;
        }
    }

    internal class VCAState
    {
        public float volume = 1f;
    }

    // A handle to a VCA; every handle for the same path refers to the same VCA.
    public struct VCA
    {
        internal VCAState state;

        internal VCA(VCAState state)
        {
            this.state = state;
        }

        public RESULT setVolume(float volume)
        {
            if (state == null) return RESULT.ERR_INVALID_HANDLE;
            state.volume = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            volume = state != null ? state.volume : 0f;
            return state != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }
    }

    // A handle to the Studio system.
    public struct System
    {
        public RESULT getLowLevelSystem(out FMOD.System system)
        {
            system = new FMOD.System();
            return RESULT.OK;
        }
    }
}
