/*
 * Opens the settings menu as a pause screen when the Android back button is pressed, when Pause is
 * called, or when the app is paused or loses focus. It does nothing while the player is dead or
 * the settings menu is already open. StaticPause removes the back-button listener when it opens
 * the menu, so SubscribeToBackButton must be called again to re-arm it.
 */
using UnityEngine;

public class GameplayPauseController : MonoBehaviour{

    private void OnEnable() {
        // Re-adds the back-button listener on each enable; it is removed again on disable.
        SubscribeToBackButton();
    }

    private void OnDisable(){
        AndroidBackButtonHandler.RemoveListener(StaticPause);
    }

    private void OnApplicationPause(bool pause){
        if (pause)
        {
            LeavingApp();
        }
    }

    private void OnApplicationFocus(bool focus){
        // Both losing focus and pausing go through Pause, so either one can open the settings
        // menu.
        if (!focus)
        {
            LeavingApp();
        }
    }

    public void Pause()
    {
        StaticPause();
    }

    public static void StaticPause()
    {
        if (!PlayerCharacter.IsPlayerDead() && !UIHandler.IsMenuOpen_SettingsMenu())
        {
            AndroidBackButtonHandler.RemoveListener(StaticPause);
            UIHandler.OpenMenu_SettingsMenu();
        }
    }

    public static void SubscribeToBackButton()
    {
        AndroidBackButtonHandler.AddListener(StaticPause);
    }

    private void LeavingApp()
    {
        Pause();
    }
}
