/*
 * Turns touches on the main menu into raycasts from the mountain camera, both to spin the mountain
 * and to click 3D buttons. Nothing runs while time is paused or while any menu other than the main
 * menu is open. A press remembers the InspectorEventCaller it hit and where. Holding drives
 * MountainRotator.MoveWithInput and forgets the button once the ray leaves every button. Release
 * calls FinishedInput and fires InvokeOnClick only if the same button is under the finger and the
 * touch barely moved.
 */
using System;
using UnityEngine;
public class MountainRaycaster : MonoBehaviour
{
    [SerializeField] private Camera cam;
    [SerializeField] private float rayDistance = 25f;
    private MountainRotator mountainRotator;
    /// <summary>
    /// The button hit at press time; null means the current touch can no longer produce a click.
    /// </summary>
    private InspectorEventCaller touchedButton;
    private Vector2 touchWhenTouchedButton;
    private void Update()
    {
        if (TimescaleManager.IsPaused() || !UIHandler.IsOnlyOpenMenu_MainMenu())
        {
            return;
        }
        // The camera is fetched lazily and retried each frame until MountainCamera can supply one.
        if (this.cam == null)
        {
            this.cam = MountainCamera.GetCamera();
        }
        if (this.cam == null)
        {
            return;
        }
        if (InputHandler.IsFirstTouch())
        {
            Vector2 touchPosition = InputHandler.GetTouchPosition();
            Ray ray = this.cam.ScreenPointToRay(touchPosition);
            RaycastHit raycastHit = default(RaycastHit);
            // The hit flag is ignored. On a miss raycastHit stays default with a null collider,
            // which is what the collider checks below test.
            Physics.Raycast(ray, out raycastHit, this.rayDistance);
            Debug.DrawRay(ray.origin, ray.direction * this.rayDistance, Color.green, 5f);
            if (raycastHit.collider != null)
            {
                InspectorEventCaller button = raycastHit.collider.GetComponent<InspectorEventCaller>();
                if (button != null)
                {
                    this.SetTouchedObject(button, touchPosition);
                }
            }
            // The rotator is only searched for on a press, so drags do nothing until a press has
            // found one.
            if (this.mountainRotator == null)
            {
                this.mountainRotator = UnityEngine.Object.FindObjectOfType<MountainRotator>();
            }
        }
        if (InputHandler.IsTouching())
        {
            Vector2 touchPosition = InputHandler.GetTouchPosition();
            Ray ray = this.cam.ScreenPointToRay(touchPosition);
            RaycastHit raycastHit = default(RaycastHit);
            Physics.Raycast(ray, out raycastHit, this.rayDistance);
            Debug.DrawRay(ray.origin, ray.direction * this.rayDistance, Color.green, 5f);
            if (this.mountainRotator != null)
            {
                this.mountainRotator.MoveWithInput();
            }
            if (this.touchedButton != null)
            {
                if (raycastHit.collider != null)
                {
                    if (!raycastHit.collider.GetComponent<InspectorEventCaller>())
                    {
                        this.touchedButton = null;
                    }
                }
                else
                {
                    this.touchedButton = null;
                }
            }
        }
        if (InputHandler.IsLastTouch())
        {
            Vector2 touchPosition = InputHandler.GetTouchPosition();
            Ray ray = this.cam.ScreenPointToRay(touchPosition);
            RaycastHit raycastHit = default(RaycastHit);
            Physics.Raycast(ray, out raycastHit, this.rayDistance);
            Debug.DrawRay(ray.origin, ray.direction * this.rayDistance, Color.red, 5f);
            if (this.mountainRotator != null)
            {
                this.mountainRotator.FinishedInput();
            }
            if (raycastHit.collider != null)
            {
                InspectorEventCaller releasedButton = raycastHit.collider.GetComponent<InspectorEventCaller>();
                // Positions are compared as screen fractions. On a 1080x1920 screen a press at
                // (540, 960) is (0.5, 0.5) and a release at (600, 1000) is about (0.556, 0.521),
                // about 0.06 apart, so the click fires.
                if (releasedButton != null && releasedButton == this.touchedButton && Mathf.Abs(Vector2.Distance(this.NormalizeScreenTouch(touchPosition), this.NormalizeScreenTouch(this.touchWhenTouchedButton))) < 0.1f)
                {
                    this.touchedButton.InvokeOnClick(raycastHit);
                }
            }
            // The remembered button is cleared on every release, whether or not a click fired.
            this.ClearTouchedObject();
        }
    }
    private void SetTouchedObject(InspectorEventCaller button, Vector2 touch)
    {
        this.touchedButton = button;
        this.touchWhenTouchedButton = touch;
    }
    private void ClearTouchedObject()
    {
        this.touchedButton = null;
        this.touchWhenTouchedButton = Vector2.zero;
    }
    /// <summary>
    /// Each axis is divided by its own screen dimension, so the 0.1 click tolerance covers more
    /// pixels along the longer axis.
    /// </summary>
    private Vector2 NormalizeScreenTouch(Vector2 screenPos)
    {
        Vector2 result = screenPos;
        result.x /= Screen.width;
        result.y /= Screen.height;
        return result;
    }
}
