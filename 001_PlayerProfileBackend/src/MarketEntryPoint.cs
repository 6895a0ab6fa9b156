/*
 * Sends the player into the fruit market when an object on the layer named Player enters the
 * trigger. It stops sound effects, plays the entry sound and opens the market menu with the bonus
 * multiplier. It then moves the entering object to the exit point and switches to the mountain
 * music.
 */
using UnityEngine;

public class MarketEntryPoint : MonoBehaviour
{
    [SerializeField]
    private SoundEffect marketEnter;
    [SerializeField]
    private MusicReference mountainMusic;

    [SerializeField]
    private float marketBonusMultiplier = 1.0f;

    private LayerMask playerMask;
    private Vector3 exitPoint;

    private void Awake()
    {
        playerMask = LayerMask.GetMask("Player");
    }

    /// <summary>
    /// Needs to be set before the player arrives; otherwise exitPoint keeps its default of
    /// Vector3.zero and the player is moved to the world origin.
    /// </summary>
    public void SetExitPoint(Vector3 value)
    {
        exitPoint = value;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (BinaryUtility.IsLayerOn(playerMask, other.gameObject.layer))
        {
            AudioManager.StopAllSoundEffects();
            AudioManager.PlaySound(marketEnter);
            FruitMarketMenu.StartMarketMenu(marketBonusMultiplier);
            other.transform.position = exitPoint;
            AudioManager.UnMuffleSound();
            AudioManager.PlayMusic(mountainMusic);
        }
    }
}
