/*
 * When an object on the player layer that has a RollingMovement enters the trigger, shakes the
 * camera and gives a short slow motion punch. It then launches the character along the pad's local
 * up axis with the upward and forward boosts, and plays the pad sound and the optional particle
 * effect. Other objects are ignored.
 */
using UnityEngine;

public class LaunchPad : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem triggerEffect;

    [SerializeField]
    private SoundEffect launchPadSound;

    [SerializeField]
    private float upwardsBoost = 20;

    [SerializeField]
    private float forwardBoost = 5;

    private void OnTriggerEnter(Collider other)
    {
        if (BinaryUtility.IsLayerOn(GameObjectUtilities.GetPlayerMask(), other.gameObject.layer))
        {
            RollingMovement characterMovment = other.GetComponent<RollingMovement>();
            if (characterMovment)
            {
                FollowPlayerCamera.ShakePlayerCamera(0.5f);
                TimescaleManager.SloMoPunch(0.02f);
                characterMovment.LaunchSelf(transform.up, upwardsBoost, forwardBoost);

                AudioManager.PlaySound(launchPadSound, gameObject.transform);
                if (triggerEffect)
                {
                    triggerEffect.Play();
                }
            }
        }
    }
}
