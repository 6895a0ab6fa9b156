using System;
using UnityEngine;
public class MountainRaycaster : MonoBehaviour
{
    [SerializeField] private Camera cam;
    [SerializeField] private float rayDistance = 25f;
    private MountainRotator mountainRotator;
    private InspectorEventCaller touchedButton;
    private Vector2 touchWhenTouchedButton;
    /// <summary>
    /// Mountain taps work only when the main menu alone is open and time isn't paused.
    /// </summary>
    private void Update()
    {
        if (TimescaleManager.IsPaused() || !UIHandler.IsOnlyOpenMenu_MainMenu())
        {
            return;
        }
        if (this.cam == null)
        {
            this.cam = MountainCamera.GetCamera();
        }
        if (this.cam == null)
        {
            return;
        }
        // Touch start remembers a tapped button and its screen position.
        if (InputHandler.IsFirstTouch())
        {
            Vector2 touchPosition = InputHandler.GetTouchPosition();
            Ray ray = this.cam.ScreenPointToRay(touchPosition);
            RaycastHit raycastHit = default(RaycastHit);
            Physics.Raycast(ray, out raycastHit, this.rayDistance);
            Debug.DrawRay(ray.origin, ray.direction * this.rayDistance, Color.green, 5f);
            if (raycastHit.collider != null)
            {
                InspectorEventCaller component = raycastHit.collider.GetComponent<InspectorEventCaller>();
                if (component != null)
                {
                    this.SetTouchedObject(component, touchPosition);
                }
            }
            // The rotator is looked up once and cached.
            if (this.mountainRotator == null)
            {
                this.mountainRotator = UnityEngine.Object.FindObjectOfType<MountainRotator>();
            }
        }
        if (InputHandler.IsTouching())
        {
            Vector2 touchPosition2 = InputHandler.GetTouchPosition();
            Ray ray2 = this.cam.ScreenPointToRay(touchPosition2);
            RaycastHit raycastHit2 = default(RaycastHit);
            Physics.Raycast(ray2, out raycastHit2, this.rayDistance);
            Debug.DrawRay(ray2.origin, ray2.direction * this.rayDistance, Color.green, 5f);
            if (this.mountainRotator != null)
            {
                this.mountainRotator.MoveWithInput();
            }
            // Dragging off every button clears the remembered button, cancelling the tap.
            if (this.touchedButton != null)
            {
                if (raycastHit2.collider != null)
                {
                    if (!raycastHit2.collider.GetComponent<InspectorEventCaller>())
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
            Vector2 touchPosition3 = InputHandler.GetTouchPosition();
            Ray ray3 = this.cam.ScreenPointToRay(touchPosition3);
            RaycastHit raycastHit3 = default(RaycastHit);
            Physics.Raycast(ray3, out raycastHit3, this.rayDistance);
            Debug.DrawRay(ray3.origin, ray3.direction * this.rayDistance, Color.red, 5f);
            if (this.mountainRotator != null)
            {
                this.mountainRotator.FinishedInput();
            }
            if (raycastHit3.collider != null)
            {
                InspectorEventCaller component2 = raycastHit3.collider.GetComponent<InspectorEventCaller>();
                // A click needs the same button at touch start and end and a movement under 10% of
                // screen size, so drags don't click.
                if (component2 != null && component2 == this.touchedButton && Mathf.Abs(Vector2.Distance(this.NormalizeScreenTouch(touchPosition3), this.NormalizeScreenTouch(this.touchWhenTouchedButton))) < 0.1f)
                {
                    this.touchedButton.InvokeOnClick(raycastHit3);
                }
            }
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
    /// Converts pixels to 0–1 per axis, so the tap threshold is independent of resolution.
    /// </summary>
    private Vector2 NormalizeScreenTouch(Vector2 screenPos)
    {
        Vector2 result = screenPos;
        result.x /= (float)Screen.width;
        result.y /= (float)Screen.height;
        return result;
    }
}
