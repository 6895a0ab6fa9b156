/*
 * Tracks one finger across frames and exposes static queries for its position, its raw movement
 * and its movement averaged over the last three frames. The first static call creates a GameObject
 * with this component, after which Update runs each frame. Update lets UpdateTouchID pick or keep
 * the tracked finger by fingerId, then writes the current delta into a three-slot ring buffer, or
 * clears the whole buffer when no finger is tracked. Each query looks the tracked finger up again
 * in the touch array, because its index there can change between frames.
 */
using UnityEngine;
using UnityEngine.Events;

using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityInput = UnityEngine.Input;

public class InputHandler : MonoBehaviour
{
    #region Support Classes
    /// <summary>
    /// One ring-buffer slot: a movement delta and whether it was recorded while a finger was down.
    /// </summary>
    struct MovementLog
    {
        public bool isTouching;
        public Vector2 movementDelta;
    }
    #endregion // Support Classes

    #region Static Variables
    static InputHandler instance;
    #endregion // Static Variables

    #region Instance Variables
    bool firstTouch = false;

    const int FRAMES_TO_SMOOTH_OVER = 3;
    int currentRecordIndex = 0;
    MovementLog[] recordedMovement = new MovementLog[FRAMES_TO_SMOOTH_OVER];
    /// <summary>
    /// fingerId of the tracked touch, or -1 when no finger is tracked.
    /// </summary>
    int currentTouchID = -1;

    Vector2 prevMousePos;
    #endregion // Instance Variables

    private void Start()
    {
        prevMousePos = UnityInput.mousePosition;
    }
    private void Update()
    {
        UpdateTouchID();
        if (IsTouching())
        {
            // The write index wraps from 2 back to 0, so the buffer holds the three most recent
            // touching frames.
            recordedMovement[currentRecordIndex].movementDelta = GetTouchMovement();
            recordedMovement[currentRecordIndex].isTouching = true;
            currentRecordIndex++;
            if (currentRecordIndex >= FRAMES_TO_SMOOTH_OVER)
            {
                currentRecordIndex = 0;
            }
        }
        else
        {
            // Clearing on release keeps a new touch from averaging in deltas left from the
            // previous one.
            for (int i = 0; i < FRAMES_TO_SMOOTH_OVER; i++)
            {
                recordedMovement[i].movementDelta = Vector3.zero;
                recordedMovement[i].isTouching = false;
            }
        }
    }
    void UpdateTouchID()
    {
        if (UnityInput.touchCount > 0)
        {
            for (int i = 0; i < UnityInput.touchCount; i++)
            {
                // The tracked finger is still down, so it counts as a first touch only in its
                // Began phase.
                if (UnityInput.touches[i].fingerId == currentTouchID)
                {
                    firstTouch = UnityInput.touches[i].phase == TouchPhase.Began;
                    return;
                }
            }
            // The tracked finger is gone, or none was tracked: adopt the first touch in the array
            // and mark it as a first touch, even if that finger was already down.
            currentTouchID = UnityInput.touches[0].fingerId;
            firstTouch = true;
        }
        else
        {
            currentTouchID = -1;
        }
    }

    /// <summary>
    /// Returns the tracked finger's index in the touch array, or -1 if it is not down this frame.
    /// </summary>
    int GetTargetFingerIndex()
    {
        if (UnityInput.touchCount > 0)
        {
            for (int i = 0; i < UnityInput.touchCount; i++)
            {
                if (UnityInput.touches[i].fingerId == currentTouchID)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    #region Static API Functions
    /// <summary>
    /// Creates the handler on first use, and Update starts running from then on.
    /// </summary>
    static bool InstanceCheck()
    {
        if (instance == null)
        {
            GameObject handlerObject = new GameObject();
            handlerObject.name = "Input Handler";
            instance = handlerObject.AddComponent<InputHandler>();
        }
        return true;
    }

    public static bool IsTouching()
    {
        if (!InstanceCheck())
        {
            return false;
        }
        return instance.Local_IsTouching();
    }
    bool Local_IsTouching()
    {
        return (GetTargetFingerIndex() >= 0);
    }

    public static bool IsFirstTouch()
    {
        if (!InstanceCheck())
        {
            return false;
        }
        return instance.Local_IsFirstTouch();
    }
    bool Local_IsFirstTouch()
    {
        // If the tracked finger is not found, the tracked id is refreshed now instead of waiting
        // for the next Update.
        if (GetTargetFingerIndex() < 0)
        {
            UpdateTouchID();
        }
        return firstTouch;
    }

    public static bool IsLastTouch()
    {
        if (!InstanceCheck())
        {
            return false;
        }
        return instance.Local_IsLastTouch();
    }
    bool Local_IsLastTouch()
    {
        int touchIndex = GetTargetFingerIndex();
        if (touchIndex > -1)
        {
            // An Ended touch is still in the touch array during that frame, so IsTouching is also
            // true then.
            return UnityInput.touches[touchIndex].phase == TouchPhase.Ended;
        }
        return false;
    }

    public static Vector2 GetTouchPosition()
    {
        if (!InstanceCheck())
        {
            return Vector2.zero;
        }
        return instance.Local_GetTouchPosition();
    }
    Vector2 Local_GetTouchPosition()
    {
        int touchIndex = GetTargetFingerIndex();
        if (touchIndex > -1)
        {
            return UnityInput.touches[touchIndex].position;
        }
        return Vector2.zero;
    }

    public static Vector2 GetTouchMovement()
    {
        if (!InstanceCheck())
        {
            return Vector2.zero;
        }
        return instance.Local_GetTouchMovement();
    }
    Vector2 Local_GetTouchMovement()
    {
        int touchIndex = GetTargetFingerIndex();
        if (touchIndex > -1)
        {
            // Stationary touches report zero movement.
            if (UnityInput.touches[touchIndex].phase == TouchPhase.Stationary)
            {
                return Vector2.zero;
            }
            return UnityInput.touches[touchIndex].deltaPosition;
        }
        return Vector2.zero;
    }

    public static Vector2 GetSmoothTouchMovement()
    {
        if (!InstanceCheck())
        {
            return Vector2.zero;
        }
        return instance.Local_GetSmoothedTouchMovement();
    }

    Vector2 Local_GetSmoothedTouchMovement()
    {
        // Example: two touching slots hold (2,0) and (4,0) and one slot is cleared, so the total
        // is (6,0) over 2 frames, giving (3,0). A nonzero total means at least one slot was
        // counted, so the division never divides by zero.
        if (IsTouching() || IsLastTouch())
        {
            Vector2 total = Vector2.zero;
            int framesTouching = 0;
            for (int i = 0; i < FRAMES_TO_SMOOTH_OVER; i++)
            {
                if (recordedMovement[i].isTouching)
                {
                    total += recordedMovement[i].movementDelta;
                    framesTouching++;
                }
            }
            // When the recorded deltas sum to zero, falls back to this frame's raw movement.
            if (total == Vector2.zero)
            {
                return GetTouchMovement();
            }
            return total / framesTouching;
        }
        return Vector2.zero;
    }
    #endregion // Static API Functions
}
