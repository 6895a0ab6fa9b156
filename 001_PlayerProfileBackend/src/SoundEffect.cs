/*
 * Asset describing an FMOD effect: its event path, which also identifies tracked loops in
 * AudioManager, whether it plays as a one-shot or a tracked loop, and a parameter name.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Audio/Sound Effect")]
public class SoundEffect : ScriptableObject
{
    [SerializeField]
    private string eventName;

    [SerializeField]
    private AudioManager.SoundPlayType soundPlayType;

    [SerializeField]
    private string parameterName;
    

    public AudioManager.SoundPlayType GetSoundPlayType()
    {
        return soundPlayType;
    }

    public string GetParameterName()
    {
        return parameterName;
    }

    public string GetEventName()
    {
        return eventName;
    }

    public bool IsPlaying()
    {
        return false;
    }
}
