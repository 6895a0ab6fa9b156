/*
 * Relays the player's fruit-sale event to its inspector event, but only while the stage is open.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialStage_WaitForFruitSell : TutorialStage
{
    [SerializeField] private UnityEvent OnFruitSold;

    public override void OpenStage()
    {
        base.OpenStage();
        // Subscribed on open and removed on close, so sales outside the stage do nothing.
        PlayerCharacter.OnFruitSold += FruitSold;
    }

    public override void CloseStage()
    {
        base.CloseStage();
        PlayerCharacter.OnFruitSold -= FruitSold;
    }

    private void FruitSold()
    {
        if (OnFruitSold != null)
        {
            OnFruitSold.Invoke();
        }
    }
}
