/*
 * Shows a badge when the distance upgrade is below max level and the player's scrap covers its
 * current cost. It polls scrap every frame but recomputes only when the value differs from the
 * cached one, so a cost change with no scrap change doesn't refresh it.
 */
using UnityEngine;

public class CannonIconNotificationBadge : MonoBehaviour
{
    [SerializeField] GameObject root;
    int cachedScrap = 0;
    // Start is called before the first frame update
    void Start()
    {
        cachedScrap = PlayerProfileHandler.GetPlayerProfile_Scrap();
        UpdateUI();
    }

    // Update is called once per frame
    void Update()
    {
        if (PlayerProfileHandler.GetPlayerProfile_Scrap() != cachedScrap)
        {
            cachedScrap = PlayerProfileHandler.GetPlayerProfile_Scrap();
            UpdateUI();
        }
    }

    void UpdateUI()
    {
        // With 300 scrap and a cost of 250 (not at max), the badge shows; with 200 scrap it hides.
        bool isActive = !PlayerProfileHandler.GetPersistantDistanceProfile().IsMaxLevel() && !(cachedScrap < PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentUpgradeCost());
        root.SetActive(isActive);
    }
}
