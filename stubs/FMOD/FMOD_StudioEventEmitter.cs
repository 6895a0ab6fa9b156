// Stand-in for the legacy FMOD Unity integration's FMOD_StudioEventEmitter: an emitter component with no event; no sound.
using UnityEngine;

public class FMOD_StudioEventEmitter : MonoBehaviour
{
}
