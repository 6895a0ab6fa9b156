using UnityEngine;
using UnityEngine.Events;

public class TutorialStage_WaitForInstaGrow : TutorialStage
{
    [SerializeField] private UnityEvent onInstaGrow;

    public override void OpenStage()
    {
        base.OpenStage();

        // Price in premium currency; topped up by its own amount when premium is below it, so the
        // insta-grow step can always be paid for.
        int instaGrowPrice = OrchardMenu.INSTA_GROW_PRICE;

        if (PlayerProfileHandler.GetPlayerProfile_Premium() < instaGrowPrice)
        {
            PlayerProfileHandler.ChangePlayerProfile_Premium(instaGrowPrice);
        }

        FruitTree tree = OrchardMenu.GetCurrentTreeLayoutItem().GetFruitTree();
        // A full tree is emptied by one fruit first, presumably so there is room to grow.
        if (tree.IsTreeFull())
        {
            tree.RemoveFruitFromTree();
        }

        FruitTree.OnAnyTreeInstaGrow += OnInstaGrow;
    }

    public override void CloseStage()
    {
        base.CloseStage();
        FruitTree.OnAnyTreeInstaGrow -= OnInstaGrow;
    }

    private void OnInstaGrow(FruitTree targetTree)
    {
        if (onInstaGrow != null)
        {
            onInstaGrow.Invoke();
        }
    }
}
