// Stand-in for the FMOD low-level API (namespace FMOD): result codes and the mixer handle; no sound is made.
namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE,
    }

    // A handle to the low-level system; there is no mixer to suspend or resume.
    public struct System
    {
        public RESULT mixerSuspend()
        {
            return RESULT.OK;
        }

        public RESULT mixerResume()
        {
            return RESULT.OK;
        }
    }

    public struct ChannelGroup
    {
    }
}
