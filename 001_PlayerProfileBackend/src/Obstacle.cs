using UnityEngine;

/// <summary>
/// Breakable obstacle that deactivates itself on any hit and damages and slows the character only
/// when asked to and the character is not mounted.
/// </summary>
public class Obstacle : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem breakEffect;
    [SerializeField]
    private SoundEffect treeBreakSound;

    [SerializeField]
    private float hitFriction = 0.5f;

    [SerializeField]
    private float damageToDo = 3;

    /// <summary>
    /// Called when the character enters into contact with this obstacle
    /// </summary>
    /// <param name="character">The character that hit this obstacle</param>
    /// <param name="damageCharacter">Whether the character takes damage from the hit</param>
    public void ObstacleHit(GameObject character, bool damageCharacter)
    {
        // The obstacle is always disabled first, whether or not damage is done.
        DestroyObstacle();

        if (damageCharacter)
        {
            CharacterHealth characterHealth = character.GetComponent<CharacterHealth>();
            RollingMovement characterMovement = character.GetComponent<RollingMovement>();

            // GetComponent may return null here, so the character passed in must have
            // RollingMovement or this line fails before the null check below.
            if (!characterMovement.IsInMount())
            {
                if (characterHealth)
                {
                    //jucifiy hit
                    JuiceEffects.TriggerBasicHitEffects();

                    //Do damage
                    characterHealth.DoDamage(damageToDo);
                }

                //Slow the character down
                if (characterMovement)
                {
                    characterMovement.ApplyFrictionImpluse(hitFriction);
                }
            }
        }
        else
        {
            // Without damage only the camera shakes, so mounted or invulnerable hits still have
            // feedback.
            FollowPlayerCamera.ShakePlayerCamera(0.5f);
        }
    }

    private void DestroyObstacle()
    {
        // The sound plays only when a break effect is assigned.
        if (breakEffect)
        {
            AudioManager.PlaySound(treeBreakSound, gameObject.transform);
            Instantiate(breakEffect, transform.position, transform.rotation);
        }

        gameObject.SetActive(false);
    }
}
