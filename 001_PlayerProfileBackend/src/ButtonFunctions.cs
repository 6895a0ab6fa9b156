/*
 * Public methods that UI buttons bind to in the inspector. Each one forwards to a static scene or
 * menu call on SceneHandler or UIHandler, apart from one that destroys the button's own
 * GameObject.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ButtonFunctions : MonoBehaviour {

	public void GoToScene(string sceneName)
    {

        SceneHandler.LoadScene(sceneName);
    }

    public void RestartScene()
    {

        SceneHandler.ReloadScene();
    }

    public void DestroyThisGameObject()
    {
        // Destroys the whole GameObject this component sits on, not only the component.
        Destroy(gameObject);
    }

    public void GoBackAMenu()
    {
        UIHandler.BackArrowClicked();
    }

    public void OpenMenu_SettingsMenu()
    {
        UIHandler.OpenMenu_SettingsMenu();
    }

    public void OpenMenu_OrchardMenu()
    {
        UIHandler.OpenMenu_OrchardMenu();
    }

    public void OpenMenu_Cannon()
    {
        UIHandler.OpenMenu_CannonMenu();
    }

    public void OpenMenu_Fruitodex(){
        UIHandler.OpenMenu_Fruitodex();
    }

    public void OpenMenu_GarageMenu()
    {
        UIHandler.OpenMenu_Garage();
    }

    public void OpenMenu_PremiumMenu()
    {
        UIHandler.OpenMenu_PremiumStoreMenu();
    }

    public void OpenMenu_DogHouse(){
        UIHandler.OpenMenu_DogHouseMenu();
    }

}
