/*
 * Offers debug actions meant to be wired to UI buttons, each working on the player profile through
 * PlayerProfileHandler. It can delete the profile after a confirmation prompt, log the profile's
 * contents, grant currency by fixed or typed amounts, toggle the FPS counter and show the rating
 * popup.
 */
using UnityEngine;
using TMPro;

public class DeveloperMenu : MonoBehaviour
{
    [SerializeField] private TMP_InputField inputField;

    //===============================================================================================================================
    // Player Profile Tests
    public void DeletePlayerProfile()
    {
        // OnDeleteConfirm runs only when the prompt is confirmed. The returned system can be null,
        // which is why the layering below is guarded.
        TwoStepSystem system = TwoStepSystemHandler.OpenTwoStepPrompt_Basic("Verifications/DeleteProfile", null, OnDeleteConfirm, null);
        
        // Layer this 1 level higher than other steps
        if (system != null)
        {
            // Takes the sorting order of the nearest parent Canvas and puts the prompt one above
            // it, e.g. 5 becomes 6, so it draws over this menu. Both this menu and the prompt need
            // a Canvas for these lookups to succeed.
            int currentLayer = GetComponentInParent<Canvas>().sortingOrder;
            
            system.GetComponent<Canvas>().sortingOrder = currentLayer + 1;
        }
    }
    private void OnDeleteConfirm()
    {
        PlayerProfileHandler.DeletePlayerProfile();

        // OrchardMenu holds the layout items, so they are cleared and refilled here for testing.
        if(UIHandler.IsThere_OrchardMenu())
        {
            OrchardMenu orchardMenu = UIHandler.GetOrchardMenu();
            orchardMenu.DestroyLayoutItems();
            orchardMenu.GivePlayerTestDefaultsIfTheyDontHaveThem();
        }
    }

    public void DebugLogPlayerProfile()
    {
        Debug.Log("Last Save Date = " + PlayerProfileHandler.GetPlayerProfile_LastSaveDate());
        Debug.Log("Money = " + PlayerProfileHandler.GetPlayerProfile_Money());

        string fruitList = "Fruit = ";
        // The profile getter runs on every loop test and every read. The built string ends with a
        // trailing ", ", and an empty list logs just "Fruit = ".
        for (int i = 0; i < PlayerProfileHandler.GetPlayerProfile_Fruit().Count; i += 1)
        {
            fruitList += PlayerProfileHandler.GetPlayerProfile_Fruit()[i].GetDefinition() + ", ";
        }
        Debug.Log(fruitList);

        string treeList = "Trees = ";
        for (int i = 0; i < PlayerProfileHandler.GetPlayerProfile_Trees().Count; i += 1)
        {
            treeList += PlayerProfileHandler.GetPlayerProfile_Trees()[i].GetDefinition() + ", ";
        }
        Debug.Log(treeList);
    }

    public void GiveMoney(float amount)
    {
        PlayerProfileHandler.ChangePlayerProfile_Money(amount);
    }
    public void GiveScrap(int amount)
    {
        PlayerProfileHandler.ChangePlayerProfile_Scrap(amount);
    }
    public void GivePremium(int amount)
    {
        PlayerProfileHandler.ChangePlayerProfile_Premium(amount);
    }

    public void GiveScrapFromInputField()
    {
        if (inputField == null) { return; }

        int amount = 0;
        // Only whole numbers are accepted. Text such as "2.5", "abc" or an empty field fails to
        // parse and is ignored without any message.
        bool isInt = int.TryParse(inputField.text, out amount);
        if (isInt)
        {
            GiveScrap(amount);
        }
    }
    public void GiveMoneyFromInputField()
    {
        if (inputField == null) { return; }

        int amount = 0;
        // Money is parsed as an int even though GiveMoney takes a float, so "3" grants 3 while
        // "2.5" grants nothing.
        bool isInt = int.TryParse(inputField.text, out amount);
        if (isInt)
        {
            GiveMoney(amount);
        }
    }

    public void ToggleFPSCounter()
    {
        if (FPSCounter.IsActive())
        {
            FPSCounter.Hide();
        }
        else
        {
            FPSCounter.Show();
        }
    }

    public void RateGame()
    {
        RatingHandler.ShowRateGamePopupIfPossible();
    }

    //===============================================================================================================================
}
