/*
 * Shows a preset fruit (sprite, localized name and a fixed value), and when Roll is pressed, gives
 * that fruit to the player, equips it and loads the tutorial level.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class TutorialStage_GiveFruitAndRoll : TutorialStage
{
    [SerializeField] private FruitDefinition fruitToGive;
    [SerializeField] private Image fruitImage;
    [SerializeField] private Localize fruitNameText;
    [SerializeField] private TextMeshProUGUI fruitValueText;

    /// <summary>
    /// Overrides the fruit's own value through SetValue, so the player always receives a fruit
    /// worth this amount, 100 by default.
    /// </summary>
    [SerializeField] private float fruitValue = 100f;

    public override void OpenStage()
    {
        base.OpenStage();
        UpdateUI();
    }

    public override void CloseStage()
    {
        base.CloseStage();
    }

    private void UpdateUI()
    {
        // With no fruit assigned, the image and texts keep whatever the scene set.
        if (fruitToGive != null)
        {
            fruitImage.sprite = fruitToGive.GetSprite();
            fruitNameText.SetTerm(fruitToGive.GetNameLocalizationKey());
            fruitValueText.text = StringUtilities.FormatMoneyOutput(fruitValue);
        }
    }

    public void RollButtonPressed()
    {
        if (fruitToGive == null)
        {
            return;
        }
        else
        {
            Fruit fruitToAdd = new Fruit(fruitToGive, DateTimeUtilities.GetDateTime());
            fruitToAdd.SetValue(fruitValue);
            // The fruit is added to the profile before it is equipped, so the equipped fruit is
            // also the stored one.
            PlayerProfileHandler.GivePlayerProfile_Fruit(fruitToAdd);
            PlayerCharacter.EquipNewFruit(fruitToAdd);

            // The stage closes only after the scene load is requested.
            SceneHandler.LoadScene("Endless_Tutorial_Level");

            CloseStage();
        }
    }
}
