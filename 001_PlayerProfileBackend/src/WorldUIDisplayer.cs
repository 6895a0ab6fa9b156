using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a cooldown fill wheel near the player. The wheel grows while updates keep arriving and
/// shrinks away once they stop.
/// </summary>
public class WorldUIDisplayer : MonoBehaviour
{
    #region FIELDS

    // Instance Handler

    /// <summary> Static reference to the instance of this class. </summary>
    private static WorldUIDisplayer instance;

    // Fill Wheel

	/// <summary> The display thing that shows the progress of a cooldown bar. </summary>
	[SerializeField]
    private FillBarDisplay fillWheel;

    /// <summary> Offset of the wheel from the world-space location of the player's object. </summary>
    [SerializeField]
    private Vector3 displayWorldOffset;

    /// <summary> Decimal fraction of the time spent to move from the current wheel position to the next. </summary>
    private float movementLerpTime = 0.1f;

    /// <summary> Time when the current movement of the wheel to the next began. </summary>
    private float currentMovementLerpTime;

    /// <summary> The next position the wheel is trying to move to. </summary>
    private Vector3 endPosition;

    // Size

    /// <summary> The minimum amount of time to show the wheel once it is triggered by a method call. </summary>
    private const float minTimeDisplay = 0.1f;

    /// <summary> Time in seconds spent to grow the wheel to full size when activated. </summary>
    [SerializeField]
    private float sizeLerpTime = 0.5f;

    /// <summary> Percentage of the defined size below which the wheel is hidden. </summary>
    private const float minSizePercentage = 0.1f;

    /// <summary> Time indicating when the last update was requested of the fill wheel info. </summary>
    private float timeOfLastWheelUpdate;

    /// <summary>
    /// Filled in from the wheel's scale in Awake. Every later scale is this value times
    /// currentSizePercentage.
    /// </summary>
    private Vector3 startingSize = Vector3.one;

    private Camera mainCamera;

    /// <summary> Percentage of the defined size being shown on screen currently. </summary>
    private float currentSizePercentage;

    #endregion

    #region INSTANCE_HANDLER

    /// <summary> Updates the fill wheel with the given info. </summary>
    public static void DisplayFillWheel(float wheelFillPercentage)
    {
        // The displayer is created on first use, so callers never need to place one in the scene.
        if(InstanceCheck())
        {
            instance.UpdateFillWheelInfo(wheelFillPercentage);
        }
    }

    /// <summary> Makes sure the WorldUIDisplayer instance is initialized properly </summary>
    private static bool InstanceCheck()
    {
        if (instance == null) 
        {
            // If creation fails, instance stays null and the update is silently skipped.
            instance = StandardCanvasLoader.CreateWorldUIDisplayer();
        }
        return (instance != null);
    }

    #endregion INSTANCE_HANDLER

    #region INSTANCE_METHODS

    #region FILL_WHEEL

    /// <summary> Updates the fill wheel with the given info. </summary>
    private void UpdateFillWheelInfo(float wheelFillPercentage)
    {
        fillWheel.UpdateInfo(wheelFillPercentage);
        timeOfLastWheelUpdate = Time.time;
    }

    #endregion // END FILL_METHODS
	
	#region UNITY_METHODS

    private void Awake()
    {
        // Any later copy overwrites the static reference; the last one to wake wins.
        instance = this;
        mainCamera = Camera.main;
        startingSize = fillWheel.transform.localScale;
    }

    private void Update()
    {
        // The wheel keeps growing for minTimeDisplay seconds after each update, so updates must
        // arrive at least every 0.1 s to keep it growing.
        if (Time.time < timeOfLastWheelUpdate + minTimeDisplay) 
        {
            // Grows by 1/sizeLerpTime per second. With 0.5 s that is 2 per second, so it goes from
            // empty to full in 0.5 s. A sizeLerpTime of zero would give an infinite step.
            currentSizePercentage += (1.0f / sizeLerpTime) * Time.deltaTime;
            UpdateWheelPosition();
        }
        else
        {
            currentSizePercentage -= (1.0f / sizeLerpTime) * Time.deltaTime;
        }
        
        currentSizePercentage = Mathf.Clamp01(currentSizePercentage); //Make sure is a percentage.

        // Below 10% of full size the wheel is hidden instead of drawn tiny. It is also hidden
        // while the game is paused, though its size keeps changing in the background.
        if (currentSizePercentage < minSizePercentage || TimescaleManager.IsPaused())
        {
            fillWheel.gameObject.SetActive(false);
        }
        else
        {
            fillWheel.gameObject.SetActive(true);
            fillWheel.transform.localScale = startingSize * currentSizePercentage;
        }    
    }

    private void UpdateWheelPosition()
    {
        if (!PlayerCharacter.IsThereAPlayer()) 
        {
            return;
        }

        Vector3 pos = PlayerCharacter.GetPlayerPosition();
        // Converts to screen pixels, which assumes the wheel sits in a screen-space canvas.
        Vector3 screenPosition = mainCamera.WorldToScreenPoint(pos + displayWorldOffset);

        // A frame-rate-based smoothing toward the target: each frame the wheel closes 3 ×
        // deltaTime of the remaining gap. At 60 fps that is 5%. This gives smooth following, not a
        // fixed-duration move.
        fillWheel.transform.position = Vector3.Lerp(fillWheel.transform.position, screenPosition, 3.0f * Time.deltaTime);
    }
	#endregion // END UNITY_METHODS

    #endregion // END INSTANCE_METHODS
}
