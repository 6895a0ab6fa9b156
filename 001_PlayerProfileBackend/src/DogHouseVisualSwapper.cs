/*
 * Gives this object's mesh the golden material while the dog bonus is active and the standard one
 * otherwise. It checks on enable and again whenever the limited-time offer profile raises
 * OnOfferClaimed while enabled.
 */
using UnityEngine;

public class DogHouseVisualSwapper : MonoBehaviour
{
    [SerializeField] private Material standardDogHouseMaterial;
    [SerializeField] private Material goldenDogHouseMaterial;

    private void OnEnable()
    {
        CheckForVisualsUpdate();
        PlayerProfileHandler.GetLimitedTimeOfferProfile().OnOfferClaimed += CheckForVisualsUpdate;
    }
    private void OnDisable()
    {
        PlayerProfileHandler.GetLimitedTimeOfferProfile().OnOfferClaimed -= CheckForVisualsUpdate;
    }

    public void CheckForVisualsUpdate()
    {
        MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
        // Without a MeshRenderer the method only warns and leaves the visuals unchanged.
        if (meshRenderer == null)
        {
            Debug.LogWarning("NO MESH RENDERER!");
            return;
        }

        if(PlayerProfileHandler.GetDogBonusProfile().IsDogBonusActive())
        {
            // sharedMaterial swaps the renderer's material asset without making a per-renderer
            // copy.
            meshRenderer.sharedMaterial = goldenDogHouseMaterial;
        }
        else
        {
            meshRenderer.sharedMaterial = standardDogHouseMaterial;
        }
    }
}
