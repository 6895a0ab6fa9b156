/// <summary>
/// A plain menu that reopens the main menu through UIHandler after closing.
/// </summary>
public class FruitodexMenu : Menu
{
    public override void CloseMenu() {
        base.CloseMenu();

        UIHandler.OpenMenu_MainMenu();
    }
}
