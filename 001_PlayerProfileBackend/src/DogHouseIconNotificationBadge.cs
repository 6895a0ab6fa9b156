/*
 * Shows the badge root while InGameRewarder reports a claimable reward and hides it otherwise. It
 * checks once on enable and again on each OnClaimableUpdated raised while enabled.
 */
using UnityEngine;

public class DogHouseIconNotificationBadge : MonoBehaviour
{
    [SerializeField] private GameObject root;

    private void OnEnable()
    {
        UpdateUI();
        InGameRewarder.OnClaimableUpdated += UpdateUI;
    }
    private void OnDisable()
    {
        InGameRewarder.OnClaimableUpdated -= UpdateUI;
    }

    private void UpdateUI()
    {
        if(InGameRewarder.IsRewardClaimable())
        {
            root.SetActive(true);
        }
        else
        {
            root.SetActive(false);
        }
    }
}
