/*
 * A plain menu that reopens the main menu through UIHandler after closing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GarageMenu : Menu
{
    public override void CloseMenu()
    {
        base.CloseMenu();

        UIHandler.OpenMenu_MainMenu();
    }
}
