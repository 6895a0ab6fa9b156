using UnityEngine;
using UnityEngine.Events;

public class TutorialStage_WaitForGoldTriple : TutorialStage
{
    [SerializeField] private UnityEvent OnSellBoosted;

    public override void OpenStage()
    {
        base.OpenStage();
        FruitMarketMenu.OnPremiumBoosted += SellBoosted;
        // Grants 10 premium currency each time the stage opens so the player can afford the boost
        // being taught.
        PlayerProfileHandler.ChangePlayerProfile_Premium(10);
    }

    public override void CloseStage()
    {
        base.CloseStage();
        FruitMarketMenu.OnPremiumBoosted -= SellBoosted;
    }

    private void SellBoosted()
    {
        if (OnSellBoosted != null)
        {
            OnSellBoosted.Invoke();
        }
    }
}
