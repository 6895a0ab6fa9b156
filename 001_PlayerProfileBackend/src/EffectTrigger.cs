/*
 * Plays an optional sound and spawns an optional particle effect each time a Player-layer collider
 * enters this trigger.
 */
using UnityEngine;

public class EffectTrigger : MonoBehaviour
{
    [SerializeField]
    SoundEffect soundToTrigger;

    [SerializeField]
    ParticleSystem particleEffectToTrigger;

    LayerMask playerMask;

    private void Awake()
    {
        playerMask = LayerMask.GetMask("Player");
    }

    private void OnTriggerEnter(Collider other)
    {
        // Particles appear at the entering object's position, while the sound plays at this
        // trigger's transform.
        Vector3 particlePosition = other.gameObject.transform.position;

        if (BinaryUtility.IsLayerOn(playerMask, other.gameObject.layer))
        {
            if (soundToTrigger != null)
            {
                AudioManager.PlaySound(soundToTrigger, gameObject.transform);
            }

            if (particleEffectToTrigger != null)
            {
                Instantiate(particleEffectToTrigger, particlePosition, Quaternion.identity);
            }
        }
    }
}
