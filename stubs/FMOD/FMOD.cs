// Stand-in for the FMOD low-level API (namespace FMOD): result codes and the mixer handle; no sound is made.
namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE,
    }

    // A handle to the low-level system; copies share the same mixer state.
    public struct System
    {
        internal class MixerState
        {
            public bool suspended;
        }

        internal MixerState state;

        public bool IsMixerSuspended => state != null && state.suspended;

        public RESULT mixerSuspend()
        {
            if (state == null) return RESULT.ERR_INVALID_HANDLE;
            state.suspended = true;
            return RESULT.OK;
        }

        public RESULT mixerResume()
        {
            if (state == null) return RESULT.ERR_INVALID_HANDLE;
            state.suspended = false;
            return RESULT.OK;
        }
    }

    public struct ChannelGroup
    {
    }
}
