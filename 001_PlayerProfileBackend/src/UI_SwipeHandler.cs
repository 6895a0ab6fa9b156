/*
 * Turns a horizontal drag into swipe events. While nothing is touched, this object and an optional
 * scene object ease back to their start positions. A touch starts a swipe, during which both
 * objects follow the drag. On release, a drag wider than 30% of the screen fires OnSwipeLeft if it
 * moved right and OnSwipeRight if it moved left. DisableSwiping freezes all of this until
 * EnableSwiping is called.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UI_SwipeHandler : MonoBehaviour
{
    private bool canSwipe = true;

    private Vector3 startPosition;
    [SerializeField] private float snapBackSpeed = 5;

    private Vector2 lastTouchPosition;

    private const float normalizedMinDistance = 0.3f; // Percentage of screen. Will not swipe if input does not meet this distance when stop swiping is called.

    [SerializeField] private GameObject sceneObjectToFollowSwipe;
    [SerializeField] private float sceneObjectMovementMultiplier = 6;

    private Vector3 sceneObjectStartPosition;
    private Vector2 swipeStartPosition;
    private bool isSwiping = false;

    public UnityEvent OnSwipeRight;
    public UnityEvent OnSwipeLeft;

    void Start()
    {
        startPosition = transform.position;

        if (sceneObjectToFollowSwipe)
        {
            sceneObjectStartPosition = sceneObjectToFollowSwipe.transform.position;
        }
    }

    void Update()
    {
        if (!canSwipe)
        {
            return;
        }

        if (!isSwiping)
        {
            // Eases back by a factor of 5 times unscaled frame time, closing about a twelfth of
            // the gap per frame at 60 fps.
            transform.position = Vector3.Lerp(transform.position, startPosition, snapBackSpeed * Time.unscaledDeltaTime);
            if (sceneObjectToFollowSwipe)
            {
                sceneObjectToFollowSwipe.transform.position = Vector3.Lerp(sceneObjectToFollowSwipe.transform.position, sceneObjectStartPosition, snapBackSpeed * Time.unscaledDeltaTime);
            }
            if (InputHandler.IsTouching())
            {
                StartSwiping();
            }
            // The frame where a touch begins only records the start, so the objects first move on
            // the next frame.
            return;
        }

        if (!InputHandler.IsTouching())
        {
            StopSwiping();
        }
        else
        {
            SwipeUpdate();
        }
    }

    public void DisableSwiping()
    {
        canSwipe = false;
        isSwiping = false;
    }

    public void EnableSwiping()
    {
        canSwipe = true;
        isSwiping = false;
        lastTouchPosition = InputHandler.GetTouchPosition(); // Make sure input is not registered as a swipe if no swipe has occurred.
    }

    void SwipeUpdate()
    {
        Vector2 currentTouchPosition = InputHandler.GetTouchPosition();
        Vector2 swipeDelta = currentTouchPosition - swipeStartPosition;
        // The offset in pixels is added directly to the world position, so this object moves by
        // the finger's horizontal distance.
        transform.position = startPosition + Vector3.right * swipeDelta.x;
        if (sceneObjectToFollowSwipe)
        {
            // The scene object moves by the drag as a fraction of screen width times the
            // multiplier: 540 px on a 1080 px screen moves it 0.5 × 6 = 3 units right.
            sceneObjectToFollowSwipe.transform.position = sceneObjectStartPosition + Vector3.right * (Mathf.Abs(swipeDelta.x) / Screen.width) * Mathf.Sign(swipeDelta.x) * sceneObjectMovementMultiplier;
        }
        lastTouchPosition = currentTouchPosition;
    }

    void StartSwiping()
    {
        swipeStartPosition = InputHandler.GetTouchPosition();
        lastTouchPosition = swipeStartPosition;
        isSwiping = true;
    }

    void StopSwiping()
    {
        Vector2 touchMinusStart = lastTouchPosition - swipeStartPosition;

        // Uses the last position seen while touching. On a 1080 px wide screen the drag must
        // exceed 324 px.
        if (Mathf.Abs(touchMinusStart.x) / Screen.width > normalizedMinDistance)
        {
            // A finger moving right fires OnSwipeLeft.
            if (touchMinusStart.x > 0)
            {
                if (OnSwipeLeft != null)
                {
                    OnSwipeLeft.Invoke();
                }
            }
            else if (touchMinusStart.x < 0)
            {
                if (OnSwipeRight != null)
                {
                    OnSwipeRight.Invoke();
                }
            }
        }
        isSwiping = false;
    }

    public void SetSceneObjectToFollowSwipe(GameObject targetObject)
    {

        sceneObjectToFollowSwipe = targetObject;
        // The object's current position becomes the place it snaps back to.
        sceneObjectStartPosition = targetObject.transform.position;
    }
}
