/*
 * On the first Player-layer contact, ends the current music through the EndTrigger parameter and a
 * fade-out stop. It then waits for the player to land before starting the gameplay music, playing
 * the yeehaw effect and setting MidRun for the current biome.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BiomeMusicTrigger : MonoBehaviour
{
    [SerializeField]
    private MusicReference gameplayMusic;

    [SerializeField]
    private SoundEffect yeehawSound;

    LayerMask playerMask;

    bool hasBeenTriggered;

    private void Awake()
    {
        playerMask = LayerMask.GetMask("Player");
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!hasBeenTriggered && BinaryUtility.IsLayerOn(playerMask, other.gameObject.layer))
        {
            hasBeenTriggered = true;
            // Detached so that destroying or disabling the former parent no longer takes this
            // object and its coroutine with it.
            transform.SetParent(null);
            // The music name only appears in error logs; the value goes to whichever music is
            // current.
            AudioManager.Set_MusicParameterValue("Gameplay Music", "EndTrigger", 1f);
            AudioManager.StopMusic();


            //Allow for the yeehaw sound to play if/when the player touches the ground
            StartCoroutine(CheckIfPlayerGrounded());
        }
    }

    void SetMidRunFmodParam(BiomeDefinition.MusicType biomeMusicType)
    {
        // MooMeadows, IcyIncline and TornadoTown map to 1, 2 and 3; other types leave MidRun
        // unchanged.
        if (biomeMusicType == BiomeDefinition.MusicType.MooMeadows)
        {
            AudioManager.Set_MusicParameterValue("Gameplay Music", "MidRun", 1f);
        }
        else if (biomeMusicType == BiomeDefinition.MusicType.IcyIncline)
        {
            AudioManager.Set_MusicParameterValue("Gameplay Music", "MidRun", 2f);
        }
        else if (biomeMusicType == BiomeDefinition.MusicType.TornadoTown)
        {
            AudioManager.Set_MusicParameterValue("Gameplay Music", "MidRun", 3f);
        }
    }

    IEnumerator CheckIfPlayerGrounded()
    {
        bool looping = true;
        // Polls once per frame; Destroy takes effect after this frame, which ends the coroutine
        // along with the object.
        while (looping)
        {
            if (PlayerCharacter.GetPlayerGroundStatus().grounded)
            {
                AudioManager.Set_MusicParameterValue("Gameplay Music", "EndTrigger", 0f);
                AudioManager.PlayMusic(gameplayMusic);
                AudioManager.PlaySound(yeehawSound);
                SetMidRunFmodParam(LevelGenerator.GetCurrentBiome().GetMusicType());
                looping = false;
                Destroy(gameObject);
            }
            yield return null;
        }
    }
}
