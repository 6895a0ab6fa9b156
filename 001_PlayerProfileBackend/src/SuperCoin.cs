/*
 * Breaks a big coin into a burst of small coins that fly to the player and are counted one by one.
 * Touching the trigger while the big coin shows hides it and starts CoinLerpRoutine, which spawns
 * the small coins and spreads them out from the center. It then pulls them to the player's current
 * position in a staggered order, adding one coin as each arrives. Afterwards it destroys the small
 * coins and deactivates the object; OnEnable shows the big coin again so the object can be reused.
 */
using System.Collections;
using UnityEngine;

public class SuperCoin : MonoBehaviour
{
    [SerializeField]
    private int coinsToSpawn = 10;

    [SerializeField]
    private GameObject bigCoinVisualObject;
    [SerializeField]
    private ParticleSystem breakEffect;
    [SerializeField]
    private GameObject smallCoinPrefab;

    private GameObject[] smallCoins;
    private LayerMask playerMask;

    /// <summary>
    /// Small coins spawn on a sphere of this radius around the coin, since onUnitSphere has length
    /// 1.
    /// </summary>
    private const float spawnDistance = 3f;
    private const float pauseBeforeCoinLerp = 0.5f;
    private const float coinLerpTime = 1f;

    private void Awake()
    {
        playerMask = LayerMask.GetMask("Player");
    }

    private void OnEnable()
    {
        bigCoinVisualObject.SetActive(true);
    }

    /// <summary>
    /// Breaks only while the big coin shows, so entering again during the burst does nothing.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (BinaryUtility.IsLayerOn(playerMask, other.gameObject.layer) && bigCoinVisualObject.activeSelf)
        {
            BreakSuperCoin();
        }
    }

    private void BreakSuperCoin()
    {
        FollowPlayerCamera.ShakePlayerCamera(0.3f);
        bigCoinVisualObject.SetActive(false);
        StartCoroutine(CoinLerpRoutine());

        if (breakEffect)
        {
            breakEffect.Play();
        }
    }

    private IEnumerator CoinLerpRoutine()
    {
        SpawnSmallCoins();

        Vector3[] coinStartPositions = new Vector3[smallCoins.Length];
        for (int i = 0; i < smallCoins.Length; i++)
        {
            coinStartPositions[i] = smallCoins[i].transform.position;
            smallCoins[i].transform.position = transform.position;
        }

        // Each frame moves every coin by a fraction lerpPercentage of its remaining distance back
        // toward its spawn point; at 2 per second this phase lasts about half a second.
        float lerpPercentage = 0f;
        while (lerpPercentage < 1f)
        {
            for (int i = 0; i < smallCoins.Length; i++)
            {
                smallCoins[i].transform.position = Vector3.Lerp(smallCoins[i].transform.position, coinStartPositions[i], lerpPercentage);
            }

            lerpPercentage += 2 * Time.deltaTime;
            yield return null;
        }

        lerpPercentage = 0f;
        while (lerpPercentage < 1f)
        {
            Vector3 playerPosition = PlayerCharacter.GetPlayerPosition();
            for (int i = 0; i < smallCoins.Length; i++)
            {
                if (smallCoins[i].activeInHierarchy)
                {
                    // Coin i's progress is scaled by n/(i+1), so lower indices arrive first: with
                    // 10 coins, coin 0 reaches 0.9 at overall progress 0.09 and coin 9 at 0.9.
                    // Vector3.Lerp clamps, so progress above 1 leaves a coin at the player.
                    float lerpOffset = lerpPercentage / ((float)(i + 1) / smallCoins.Length);

                    smallCoins[i].transform.position = Vector3.Lerp(coinStartPositions[i], playerPosition, Mathf.Pow(lerpOffset, 1.5f));
                    smallCoins[i].transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one / 4, lerpOffset);

                    // Coins are hidden on collection, and the activeInHierarchy check above keeps
                    // each one from being counted twice.
                    if (lerpOffset >= 0.9f)
                    {
                        smallCoins[i].SetActive(false);
                        CollectSmallCoin(smallCoins[i].transform.position);
                    }
                }
            }

            lerpPercentage += 1f * Time.deltaTime;
            yield return null;
        }

        DestroySmallCoins();
        gameObject.SetActive(false);
    }

    private void CollectSmallCoin(Vector3 coinPosition)
    {
        PlayerScoreTracker.AddCoinValue(1);
        ScrapParticle.SpawnScrapVFX(coinPosition);
    }

    private void SpawnSmallCoins()
    {
        // Clears coins left from an earlier break before the array is replaced.
        DestroySmallCoins();

        smallCoins = new GameObject[coinsToSpawn];
        for (int i = 0; i < smallCoins.Length; i++)
        {
            var coinPosition = transform.position + Random.onUnitSphere * spawnDistance;
            smallCoins[i] = Instantiate(smallCoinPrefab, coinPosition, Random.rotation);
        }
    }

    private void DestroySmallCoins()
    {
        if ((smallCoins != null) && (smallCoins.Length > 0))
        {
            for (int i = 0; i < smallCoins.Length; i++)
            {
                if (smallCoins[i] != null)
                {
                    Destroy(smallCoins[i]);
                }
            }
        }
    }
}
