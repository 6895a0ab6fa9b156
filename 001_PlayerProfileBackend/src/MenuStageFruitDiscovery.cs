/*
 * Reveals the fruit chosen in the parent OrchardMenu. On open it sets the localized name, spawns a
 * 3D preview rendered by frameCamera, colors the stage by rarity and plays that rarity's sound. A
 * Legendary also unlocks the FirstLegendary achievement. Back presses are redirected to the
 * continue button.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuStageFruitDiscovery : MenuStage
{
    private OrchardMenu orchardMenu;
    
    [SerializeField] private UI_3DFruitPreviewHandler fruitPreview;
    [SerializeField] private I2.Loc.Localize fruitNameDisplay;
    
    [SerializeField] private Camera frameCamera;

    [SerializeField] private SoundEffect commonRaritySound;
    [SerializeField] private SoundEffect rareRaritySound;
    [SerializeField] private SoundEffect epicRaritySound;
    [SerializeField] private SoundEffect legendaryRaritySound;

    [SerializeField] private Button continueButton;

    public override void OpenMenuStage()
    {
        base.OpenMenuStage();

        // The parent menu is looked up once, on first open, and then cached.
        if (orchardMenu == null)
        {
            orchardMenu = GetComponentInParent<OrchardMenu>();
        }

        fruitNameDisplay.SetTerm(orchardMenu.GetChosenFruit().GetDefinition().GetNameLocalizationKey());
        
        fruitPreview.SpawnCharacterPreview(orchardMenu.GetChosenFruit().GetDefinition().GetFruitPreviewCharacterPrefab(), frameCamera);
        
        UI_FruitRarityBasedColorChanger colorChanger = GetComponent<UI_FruitRarityBasedColorChanger>();
        colorChanger.SetColors(orchardMenu.GetChosenFruit().GetDefinition().GetFruitRarity());
        
        // Rarities other than the four checked here play no sound.
        if (orchardMenu.GetChosenFruit().GetDefinition().GetFruitRarity() == FruitRarity.Common)
        {
            AudioManager.PlaySound(commonRaritySound);
        }
        else if (orchardMenu.GetChosenFruit().GetDefinition().GetFruitRarity() == FruitRarity.Rare)
        {
            AudioManager.PlaySound(rareRaritySound);
        }
        else if (orchardMenu.GetChosenFruit().GetDefinition().GetFruitRarity() == FruitRarity.Epic)
        {
            AudioManager.PlaySound(epicRaritySound);
        }
        else if (orchardMenu.GetChosenFruit().GetDefinition().GetFruitRarity() == FruitRarity.Legendary)
        {
            AudioManager.PlaySound(legendaryRaritySound);
            
            AchievementHandler.UnlockAchievement(AchievementTypes.FirstLegendary);
        }
        
        // The camera is detached from its parent and placed at (1, 1, -19) before the main menu
        // camera handler activates it.
        frameCamera.transform.SetParent(null);
        frameCamera.transform.position = Vector3.one + Vector3.back * 20f;
        MainMenuCameraHandler.ActivateCamera(frameCamera);
    }

    /// <summary>
    /// A back press runs whatever Continue is wired to and returns true.
    /// </summary>
    public override bool OverrideGoBack()
    {
        continueButton.onClick.Invoke();
        return true;
    }
}
