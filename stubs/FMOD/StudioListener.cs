// Stand-in for the FMOD for Unity integration (FMODUnity.StudioListener): marks the object that hears; nothing is heard.
using UnityEngine;

namespace FMODUnity
{
    public class StudioListener : MonoBehaviour
    {
    }
}
