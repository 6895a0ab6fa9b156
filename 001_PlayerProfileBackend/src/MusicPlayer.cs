/*
 * Starts its assigned music through AudioManager on Start when playOnStart is set, or whenever
 * PlayMusic is called.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
    [SerializeField]
    private MusicReference music;

    [SerializeField]
    private bool playOnStart = true;
    void Start()
    {
        if(playOnStart){
           PlayMusic();
        }

    }

    public void PlayMusic()
    {
       AudioManager.PlayMusic(music);  
    }
}
