/*
 * Asset holding an FMOD music event path; AudioManager tells tracks apart by asset name.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Audio/Music")]
public class MusicReference : ScriptableObject {

    [SerializeField]
    private string eventName;

    public string GetEventName()
    {
        return eventName;
    }
}
