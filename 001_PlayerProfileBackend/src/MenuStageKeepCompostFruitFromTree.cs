/*
 * Handles the fruit chosen from a tree in the parent OrchardMenu. Opening shows its name, 3D
 * preview, rarity and the tree's current value plus any gain, and sets up the challenge scroller.
 * Roll and Keep both take the fruit off the tree into the profile, and Roll also starts a roll.
 * Compost adds the fruit onto the tree after a two-step confirm, and back presses open that
 * confirm until composting finishes.
 */
using TMPro;
using UnityEngine;

public class MenuStageKeepCompostFruitFromTree : MenuStage
{
    private OrchardMenu orchardMenu;

    [SerializeField] private I2.Loc.Localize fruitNameDisplay;
    [SerializeField] private UI_3DFruitPreviewHandler fruitPreview;
    [SerializeField] private TextMeshProUGUI fruitValue;
    [SerializeField] private I2.Loc.Localize fruitRarityDisplay;
    [SerializeField] private TextMeshProUGUI fruitRarityText;
    [SerializeField] private Camera frameCamera;

    [SerializeField] private SoundEffect compostSoundEffect;

    [SerializeField] private TextMeshProUGUI compostValue;

    private Vector2 mulchConfirmPos;

    /// <summary>
    /// While true, back presses are intercepted; it is cleared only after a confirmed compost, so
    /// the GoBack that follows can leave the stage.
    /// </summary>
    private bool overrideGoBack = true;

    private TwoStepSystem twoStep;

    public override void OpenMenuStage()
    {
        base.OpenMenuStage();
        // Reset on each open, because a previous compost left it false.
        overrideGoBack = true;
        
        if (orchardMenu == null)
        {
            orchardMenu = GetComponentInParent<OrchardMenu>();
        }

        fruitNameDisplay.SetTerm(orchardMenu.GetChosenFruit().GetDefinition().GetNameLocalizationKey());
        
        fruitPreview.SpawnCharacterPreview(orchardMenu.GetChosenFruit().GetDefinition().GetFruitPreviewCharacterPrefab(), frameCamera);

        double currentValue = orchardMenu.GetChosenFruitTree().GetValue();
        double incomingValue = orchardMenu.GetChosenFruit().GetValue(true);
        // Gain of the incoming fruit over the tree's current value. For example, 200 on the tree
        // and 250 incoming gives 50, shown after the value as " +50" in rarity color; nothing is
        // appended when the gain is zero or negative.
        double difference = incomingValue - currentValue;

        FruitRarity rarity = orchardMenu.GetChosenFruit().GetDefinition().GetFruitRarity();
        // The rarity name becomes the localization term, for example FruitRarity/Epic.
        fruitRarityDisplay.SetTerm($"FruitRarity/{rarity}");
        fruitRarityText.color = StringUtilities.GetColorOfFruitRarity(rarity);
        
        fruitValue.text = $"<sprite name=\"fruitvalue\">{StringUtilities.FormatMoneyOutputWithoutIcon(currentValue)}";
            
        compostValue.text = $"+{StringUtilities.FormatMoneyOutput(orchardMenu.GetChosenFruit().GetCompostValue())}";

        if (difference > 0)
        {
            fruitValue.text += StringUtilities.FormatRarityColorText(rarity, $" +{StringUtilities.FormatMoneyOutputWithoutIcon(difference)}");
        }
        
        UI_FruitRarityBasedColorChanger colorChanger = GetComponent<UI_FruitRarityBasedColorChanger>();
        colorChanger.SetColors(orchardMenu.GetChosenFruit().GetDefinition().GetFruitRarity());
        
        frameCamera.transform.SetParent(null);
        frameCamera.transform.position = Vector3.one + Vector3.back * 20f;
        MainMenuCameraHandler.ActivateCamera(frameCamera);

        ChallengeInfoScroller scroller = GetComponentInChildren<ChallengeInfoScroller>();
        if (scroller != null)
        {
            scroller.InitWithFruitType(orchardMenu.GetChosenFruit().GetDefinition().GetFruitType());
        }
    }

    public void RollFruit()
    {
        Fruit fruit = orchardMenu.GetChosenFruit();
        
        // The fruit reference is taken before the tree drops it, then given to the profile and
        // rolled.
        orchardMenu.GetChosenFruitTree().RemoveFruitFromTree();

        PlayerProfileHandler.GivePlayerProfile_Fruit(fruit);
        
        RollStarter.RollFruit(fruit);
    }

    public void KeepFruit()
    {
        Fruit fruit = orchardMenu.GetChosenFruit();;
        orchardMenu.GetChosenFruitTree().RemoveFruitFromTree();

        PlayerProfileHandler.GivePlayerProfile_Fruit(fruit);
    }

    public void CompostFruit()
    {
        Fruit fruit = orchardMenu.GetChosenFruit();;
        string fruitName = StringUtilities.OutputHighlightedString(fruit.GetFruitName());
        twoStep = TwoStepSystemHandler.OpenTwoStepPrompt_Purchase(
            "Verifications/MulchCheck",
            new string[] {fruitName},
            "Verifications/MulchConfirmButton",
            $"+ {StringUtilities.FormatMoneyOutput(fruit.GetCompostValue())}",
            CompostConfirmCallback);

        mulchConfirmPos = twoStep.GetConfirmButtonPosition();
    }

    /// <summary>
    /// Plays the money particle from the saved confirm position, composts the fruit onto the tree
    /// and counts it in the session. It clears overrideGoBack before GoBack so this stage does not
    /// intercept that back.
    /// </summary>
    private void CompostConfirmCallback()
    {
        CurrencyParticleSystem particle = CurrencyParticleSystemHandler.PlayMoneyParticle(mulchConfirmPos, TopBar.GetMoneyWorldPosition());
        
        orchardMenu.GetChosenFruitTree().CompostAFruitOnTree(orchardMenu.GetChosenFruit()); 
        AudioManager.PlaySound(compostSoundEffect);
        
        AppSessionHandler.IncreaseCompostCount();

        overrideGoBack = false;
        orchardMenu.GoBack();
    }

    /// <summary>
    /// A back press opens the compost prompt only if none has been opened yet. Because twoStep
    /// keeps the first prompt, later presses just return overrideGoBack.
    /// </summary>
    public override bool OverrideGoBack()
    {
        if (twoStep == null && overrideGoBack)
        {
            CompostFruit();
        }
        
        return overrideGoBack;
    }
}
