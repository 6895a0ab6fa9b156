/*
 * Pickup that, when a Player-layer collider enters its trigger, plays a sound and camera shake,
 * adds coinValue to the score, hides itself and plays effects where it stood.
 */
using UnityEngine;

public class Coin : MonoBehaviour
{
    [SerializeField] private ParticleSystem collectEffectPrefab;
    [SerializeField] private SoundEffect scrapCollectSound;
    [SerializeField] private int coinValue = 1;

    private ParticleSystem collectEffect;
    private LayerMask playerMask;

    private void Awake()
    {
        // Instantiated with no parent, so it keeps playing after the coin object is deactivated on
        // pickup.
        collectEffect = Instantiate(collectEffectPrefab);
        playerMask = LayerMask.GetMask("Player");
    }

    private void OnTriggerEnter(Collider other)
    {
        if (BinaryUtility.IsLayerOn(playerMask, other.gameObject.layer))
        {
            AudioManager.PlaySound(scrapCollectSound, gameObject.transform);
            FollowPlayerCamera.ShakePlayerCamera(0.05f);

            PlayerScoreTracker.AddCoinValue(coinValue);
            gameObject.SetActive(false);
            ScrapParticle.SpawnScrapVFX(transform.position);
            collectEffect.transform.position = transform.position;
            collectEffect.Play();
        }
    }
}
