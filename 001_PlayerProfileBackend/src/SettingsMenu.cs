/*
 * Pauses the game while settings are open and stops sound effects. If time was already paused on
 * opening, closing leaves it paused, so only a pause it made itself is undone.
 */
using UnityEngine;
using UnityEngine.UI;
public class SettingsMenu : Menu
{
    private bool wasAlreadyPaused;
    public override void OpenMenu()
    {
        base.OpenMenu();
        AudioManager.StopAllSoundEffects();
        if (TimescaleManager.IsPaused())
        {
            this.wasAlreadyPaused = true;
            return;
        }
        this.wasAlreadyPaused = false;
        TimescaleManager.Pause();
    }
    public override void CloseMenu()
    {
        if (!this.wasAlreadyPaused)
        {
            TimescaleManager.UnPause();
        }
        else
        {
            this.wasAlreadyPaused = false;
        }
        base.CloseMenu();
    }
}
