/*
 * Shows one orchard model chosen by the profile's tree store tier, spawned as a child at this
 * transform. It replaces the model whenever the tier-upgrade event fires while enabled.
 */
using System;
using UnityEngine;
public class OrchardModelDisplayer : MonoBehaviour
{
    [SerializeField] private GameObject[] orchardModelPrefabs;
    private GameObject currentDisplayObject;
    private void OnEnable()
    {
        PlayerProfileHandler.OnTreeStoreTierUpgraded += new PlayerProfileHandler.TreeStoreTierUpgradeAction(this.SpawnModel);
        this.SpawnModel();
    }
    private void OnDisable()
    {
        PlayerProfileHandler.OnTreeStoreTierUpgraded -= new PlayerProfileHandler.TreeStoreTierUpgradeAction(this.SpawnModel);
    }
    private void SpawnModel()
    {
        // The previous model is destroyed first, so only the newest model stays.
        if (currentDisplayObject)
            UnityEngine.Object.Destroy(currentDisplayObject);
        int playerProfile_TreeStoreTier = PlayerProfileHandler.GetPlayerProfile_TreeStoreTier();
        // Tiers past the array clamp to the last prefab: with 3 prefabs, tier 5 uses index 2.
        if (playerProfile_TreeStoreTier >= orchardModelPrefabs.Length)
            playerProfile_TreeStoreTier = orchardModelPrefabs.Length - 1;
        currentDisplayObject = UnityEngine.Object.Instantiate(
            orchardModelPrefabs[playerProfile_TreeStoreTier],
            transform.position,
            transform.rotation,
            transform
        );
    }
}
