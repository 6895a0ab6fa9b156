/*
 * Plays one assigned sound effect, either at AudioManager's own position or at this object's
 * transform.
 */
using UnityEngine;

public class SoundEffectPlayer : MonoBehaviour
{
    [SerializeField]
    private SoundEffect soundEffect;

    /// <summary>
    /// Does nothing when targetObject has no SoundEffectPlayer.
    /// </summary>
    public static void PlaySoundOnObject(GameObject targetObject)
    {
        SoundEffectPlayer soundEffectPlayer = targetObject.GetComponent<SoundEffectPlayer>();
        
        if (soundEffectPlayer)
        {
            soundEffectPlayer.PlaySound();
        }
    }

    /// <summary>
    /// Plays at AudioManager's position; PlaySoundOnSelf uses this transform instead.
    /// </summary>
    public void PlaySound()
    {
        AudioManager.PlaySound(soundEffect);
    }

    public void PlaySoundOnSelf()
    {
        AudioManager.PlaySound(soundEffect, transform);
    }
}
