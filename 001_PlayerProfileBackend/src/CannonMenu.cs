/*
 * Closing the cannon menu hands control back to the main menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CannonMenu : Menu
{
    public override void CloseMenu() {
        base.CloseMenu();

        UIHandler.OpenMenu_MainMenu();
    }
}
