/*
 * Makes sure the player can afford the current tree's upgrade, then fires its event when any tree
 * is upgraded while the stage is open.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialStage_WaitForUpgrade : TutorialStage
{
    [SerializeField] private UnityEvent onUpgrade;

    public override void OpenStage()
    {
        base.OpenStage();

        double amountToGive = OrchardMenu.GetCurrentTreeLayoutItem().GetFruitTree().GetUpgradeCost();
        // The top-up adds the full cost rather than the shortfall: with a cost of 500 and 200
        // money, the player ends up with 700.
        if (PlayerProfileHandler.GetPlayerProfile_Money() < amountToGive)
        {
            PlayerProfileHandler.ChangePlayerProfile_Money(amountToGive);
        }
        // Subscribed only after the top-up, so the grant itself cannot trigger the stage.
        FruitTree.OnTreeUpgraded += OnUpgrade;
    }

    public override void CloseStage()
    {
        base.CloseStage();
        FruitTree.OnTreeUpgraded -= OnUpgrade;
    }

    private void OnUpgrade(double quantityGained, float growspeedIncrease)
    {
        if (onUpgrade != null)
        {
            onUpgrade.Invoke();
        }
    }
}
