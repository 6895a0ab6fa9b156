using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : Menu
{
    MountainRaycaster mountainRaycaster;

    private void Start() {
        mountainRaycaster = FindObjectOfType<MountainRaycaster>();

        // Ensure we start out with the MainMenu menu
        if (!IsOpen()) {
            UIHandler.OpenMenu_MainMenu();
        }
    }

    public override void OpenMenu() {
        base.OpenMenu();

        Camera camera = MountainCamera.GetCamera();
        MainMenuCameraHandler.ActivateCamera(camera);

        // Can't stop the raycaster and controller from "starting" before this so they should both be searching and grabbing the state from here
        if (mountainRaycaster == null) {
            mountainRaycaster = FindObjectOfType<MountainRaycaster>();
        }

        if (mountainRaycaster != null) {
            mountainRaycaster.enabled = true;
        }
    }

    public override void CloseMenu() {
        base.CloseMenu();

        // The raycaster is re-searched here too, so it is disabled even if it was not yet found at
        // open time.
        if (mountainRaycaster == null) {
            MountainRaycaster raycaster = FindObjectOfType<MountainRaycaster>();

            if (raycaster != null) {
                mountainRaycaster = raycaster;
            }
        }

        if (mountainRaycaster != null) {
            mountainRaycaster.enabled = false;
        }
    }
}
