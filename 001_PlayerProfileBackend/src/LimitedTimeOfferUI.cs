/*
 * Shows the player's currently available limited-time offers as a list of header and content
 * pairs. Each refresh destroys the previously spawned entries, asks the offer profile for the
 * available offers, and spawns one header and one content prefab per offer under the spawn
 * location. While the component is enabled it listens for the profile's offer-claimed event so
 * that claiming an offer rebuilds the list. When no offers are available, the section header and
 * content root are hidden instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class LimitedTimeOfferUI : MonoBehaviour
{
    [SerializeField] private GameObject sectionHeader;
    [SerializeField] private GameObject contentRoot;
    [SerializeField] private RectTransform offerSpawnLocation;
    
    [SerializeField] private OfferUIHeader offerHeaderPrefab;
    [SerializeField] private OfferUIContent offerContentPrefab;

    /// <summary>
    /// Tracks every header and content object spawned by the last refresh so the next refresh can
    /// destroy them.
    /// </summary>
    private List<GameObject> spawnedObjects = new List<GameObject>();

    private void OnEnable()
    {
        // The list is rebuilt before subscribing, so it is current each time the panel is shown
        // again.
        UpdateOffers();
        PlayerProfileHandler.GetLimitedTimeOfferProfile().OnOfferClaimed +=
            UpdateOffers;
    }

    private void OnDisable()
    {
        PlayerProfileHandler.GetLimitedTimeOfferProfile().OnOfferClaimed -=
            UpdateOffers;
    }

    /// <summary>
    /// Also called by an offer content entry when its countdown reaches zero.
    /// </summary>
    public void UpdateOffers()
    {
        ClearSpawnedObjects();
        List<LimitedTimeOfferInfo> availableOffers = PlayerProfileHandler.GetLimitedTimeOfferProfile().GetAvailableOffers();
        if (availableOffers.Count > 0)
        {
            sectionHeader.SetActive(true);
            contentRoot.SetActive(true);

            for (int i = 0; i < availableOffers.Count; i++)
            {
                // The header is instantiated before the content, so within the spawn location each
                // offer shows as a header followed by its content.
                OfferUIHeader offerHeaderObj =
                    Instantiate(offerHeaderPrefab,offerSpawnLocation);
                OfferUIContent offerContentObj =
                    Instantiate(offerContentPrefab,offerSpawnLocation);

                offerHeaderObj.FillContent(availableOffers[i]);
                offerContentObj.FillContent(availableOffers[i]);
            
                spawnedObjects.Add(offerHeaderObj.gameObject);
                spawnedObjects.Add(offerContentObj.gameObject);
            }
        }
        else
        {
            sectionHeader.SetActive(false);
            contentRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so old entries remain in the hierarchy beside
    /// the new ones until then.
    /// </summary>
    private void ClearSpawnedObjects()
    {
        if (spawnedObjects.Count > 0)
        {
            for (int i = spawnedObjects.Count - 1; i >= 0; i--)
            {
                Destroy(spawnedObjects[i]);
            }
            spawnedObjects.Clear();
        }
    }
}
