using UnityEngine;
using UnityEngine.Events;

public class TutorialStage_WaitForGoldTriple : TutorialStage
{
    [SerializeField] private UnityEvent OnSellBoosted;

    public override void OpenStage()
    {
        base.OpenStage();
        FruitMarketMenu.OnPremiumBoosted += SellBoosted;
        // Grants the boost cost in premium currency each time the stage opens so the player can
        // afford the boost being taught.
        PlayerProfileHandler.ChangePlayerProfile_Premium(FruitMarketMenu.PREMIUM_BOOST_COST);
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
