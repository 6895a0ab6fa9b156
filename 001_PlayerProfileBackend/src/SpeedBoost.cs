/*
 * Boosts a player character that enters the trigger. An object on the player layer with a
 * RollingMovement gets a camera shake, a short slow motion punch and an impulse of boostAmount
 * along the pad's forward axis (20 by default). It also gets the pad sound, the optional particles
 * and, when punchScale is set, an iTween scale punch over half a second.
 */
using UnityEngine;

public class SpeedBoost : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem triggerEffect;

    [SerializeField]
    private SoundEffect boostPadSound;

    [SerializeField]
    private bool punchScale;

    [SerializeField]
    private float boostAmount = 20;

    private void OnTriggerEnter(Collider other)
    {
        if (BinaryUtility.IsLayerOn(GameObjectUtilities.GetPlayerMask(), other.gameObject.layer))
        {
            RollingMovement characterMovment = other.GetComponent<RollingMovement>();
            if (characterMovment)
            {
                FollowPlayerCamera.ShakePlayerCamera(0.5f);
                TimescaleManager.SloMoPunch(0.01f);
                characterMovment.ApplyImpluse(transform.forward * boostAmount);

                AudioManager.PlaySound(boostPadSound, gameObject.transform);
                if (triggerEffect)
                {
                    triggerEffect.Play();
                }

                if (punchScale)
                {
                    iTween.PunchScale(this.gameObject, Vector3.one, 0.5f);
                }
            }
        }
    }
}
