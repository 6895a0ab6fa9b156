/*
 * Button handler that plays its assigned music through AudioManager, and logs an error instead
 * when none is assigned.
 */
using UnityEngine;

public class MusicSwitchOnUI : MonoBehaviour
{
[SerializeField]
private MusicReference musicToPlay;

    public void PlayMusicOnClick(){
        if(musicToPlay != null)
        {
            AudioManager.PlayMusic(musicToPlay);
        }else{
            Debug.LogError("No music to play on button submit!");
        }
    }
}
