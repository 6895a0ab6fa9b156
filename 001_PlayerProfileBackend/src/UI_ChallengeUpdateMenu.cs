/*
 * Shows challenge progress for the equipped fruit: its icon, localized name and current level. It
 * then runs the challenge update routine and saves the profile when that routine finishes. If the
 * menu's object is inactive, it closes the menu and loads the main menu instead.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class UI_ChallengeUpdateMenu : Menu
{
    [SerializeField] private Image fruitIconDisplay;
    [SerializeField] private Localize titleDisplay;
    [SerializeField] private TextMeshProUGUI subTitleDisplay;
    [SerializeField] private GameObject[] disableWhenOpened;
    [SerializeField] private Transform menuRoot;

    public override void OpenMenu()
    {
        // An inactive object makes the method skip everything else, so no update runs and nothing
        // is saved.
        if (gameObject.activeSelf == false)
        {
            CloseMenu();
            SceneHandler.LoadScene("MainMenu");
            return;
        }

        // The listed objects are hidden before the base menu opens.
        DisableGameObjects();
        base.OpenMenu();

        ChallengeUpdater updater = GetComponentInChildren<ChallengeUpdater>();
        FruitTypes fruitType = PlayerCharacter.GetEquippedFruit().GetDefinition().GetFruitType();

        titleDisplay.SetTerm(PlayerCharacter.GetEquippedFruit().GetDefinition().GetNameLocalizationKey());
        // The subtitle is a sprite tag followed by the level: at level 3 it reads the fruitlevel
        // sprite, two spaces, then 3.
        subTitleDisplay.text = "<sprite name=\"fruitlevel\">  " + PlayerProfileHandler.GetChallengeProfile().GetProgress(fruitType).GetCurrentLevel();

        fruitIconDisplay.sprite = PlayerCharacter.GetEquippedFruit().GetDefinition().GetSprite();
        // The display is filled before the update routine starts, so the routine starts from the
        // current values.
        updater.FillInDisplayInformation(fruitType);

        updater.RunUpdateRoutine(fruitType, OnUpdateComplete);        
    }

    private void OnUpdateComplete()
    {
        PlayerProfileHandler.SavePlayerProfile();
    }

    private void DisableGameObjects()
    {
        if (disableWhenOpened != null && disableWhenOpened.Length > 0)
        {
            foreach (GameObject go in disableWhenOpened)
            {
                go.SetActive(false);
            }
        }
    }
}
