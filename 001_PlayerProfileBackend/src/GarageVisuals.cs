/*
 * Drives the garage scene's visuals through static calls: Awake caches the child animator, camera
 * and canvases and registers this component as the shared instance, and entering or leaving the
 * garage menu toggles the animator flag and the child canvases together.
 */
using UnityEngine;

public class GarageVisuals : MonoBehaviour {

    static GarageVisuals instance;

    Camera garageCamera;
    Animator m_Animator;
    Canvas[] m_Canvases;

    private void Awake() {
        m_Animator = GetComponentInChildren<Animator>();
        garageCamera = GetComponentInChildren<Camera>();
        m_Canvases = GetComponentsInChildren<Canvas>();

        // The garage camera stays off until entering the garage menu hands it to
        // MainMenuCameraHandler.
        if (garageCamera) {
            garageCamera.enabled = false;
        }

        // Each Awake overwrites the instance, so the last one loaded wins.
        instance = this;
    }

    static bool InstanceCheck() {
        if(instance) {
            return true;
        }

        Debug.LogWarning("No Garage Visuals");
        return false;
    }

    public static void EnterGarageMenu() {
        if(InstanceCheck()) {
            instance.Local_EnterGarageMenu();
        }
    }

    public static void ExitGarageMenu() {
        if(InstanceCheck()) {
            instance.Local_ExitGarageMenu();
        }
    }

    void Local_EnterGarageMenu() {
        m_Animator.SetBool("InGarageMenu", true);
        MainMenuCameraHandler.ActivateCamera(garageCamera);

        for (int i = 0; i < m_Canvases.Length; i++) {
            m_Canvases[i].gameObject.SetActive(false);
        }
    }

    void Local_ExitGarageMenu() {
        m_Animator.SetBool("InGarageMenu", false);

        for (int i = 0; i < m_Canvases.Length; i++) {
            m_Canvases[i].gameObject.SetActive(true);
        }
    }
}
