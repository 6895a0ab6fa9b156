/*
 * Keeps the run's score stats on one scene object: StartTracking creates it, and the static
 * getters read its fields, returning 0 when there is none. Each frame, Update measures forward
 * progress along z, refreshes timers, then tries mount, wall-ride and air-time tricks in that
 * priority. At most one trick is scored per frame, with points scaled by that progress.
 * TrickPerformed multiplies points by a combo count that TrackTrickCombo resets once the player
 * has been grounded without a trick past a grace period. Mount and jump events from MountBase and
 * PlayerCharacter set flags that the trick checks read and clear.
 */
using UnityEngine;

public class PlayerScoreTracker : MonoBehaviour
{
    /// <summary>
    /// Times are in seconds and are compared against Time.time differences; the rates turn one unit
    /// of forward z progress into trick points before the combo multiplier.
    /// </summary>
    private const float minimumWallRideTimeForTrick = 0.2f;
    private const float metersToWallRidePointsRate = 10;
    private const float metersToMountPointRate = 2;
    private const float comboContinueGracePeriod = 0.2f;
    private const float minimumTimeInAirForAirTimeScore = 1.5f;
    private const float metersToAirTimeScore = 2;

    //Stats
    private float distanceTravelled;
    /// <summary>
    /// Grows only on frames where a wall-ride trick is scored, by that frame's forward progress.
    /// </summary>
    private float distanceWallRidden;
    private int scrapCollected;
    private int mountsEntered;
    /// <summary>
    /// Grows by Time.deltaTime only on frames where an AirTime trick is awarded.
    /// </summary>
    private float airTime;

    //Score
    private float trickPoints;

    //Trick Combo Tracking
    private int currentTrickCombo;
    /// <summary>
    /// Read both for combo continuation and to decide whether air time may start scoring.
    /// </summary>
    private float timeOfLastTrickPerformed;
    private PlayerTrickTypes lastTrickTypePerformed;

    private float timeOfLastWallRideStart;

    /// <summary>
    /// Set by a jump made while grounded; cleared by a GreatJump or by the next landing that scores
    /// no landing trick.
    /// </summary>
    private bool jumpedFromGround;
    private float timeLastInAir;
    private float timeLastOnGround;

    private bool isInMount;
    /// <summary>
    /// Lets the first mount trick after entering a mount raise the combo even when the chain of
    /// MountCombo tricks is unbroken.
    /// </summary>
    private bool newMountEntered;

    /// <summary>
    /// Zero means no sample yet, so the first tracked frame adds no distance.
    /// </summary>
    private Vector3 previousPosition = Vector3.zero;
    private WallStickStatus previousWallStickStatus = new WallStickStatus();
    /// <summary>
    /// Last frame's ground status, used by the air-time check to spot the frame of landing.
    /// </summary>
    private GroundStatus greatJumpGroundStatus = new GroundStatus();

    /// <summary>
    /// Lifetime distance read at Start, added to this run's distance for the achievement check.
    /// </summary>
    private float beginningTotalDistanceTraveled;

    private bool checkForAchievement = true;

    public delegate void TrickAction(PlayerTrickTypes playerTrickTypes, float valueGained, int currentCombo);
    public delegate void ScrapCollectAction();
    public static event TrickAction OnPlayerPerformedTrick;
    public static event ScrapCollectAction OnScrapCollected;

    private static PlayerScoreTracker instance;

    /// <summary>
    /// Stores the created component as the instance that every static getter reads.
    /// </summary>
    public static void StartTracking()
    {
        if (instance)
        {
            Debug.LogError("Already Tracking");
        }

        GameObject inst = new GameObject("Player Score Tracker (instance)");
        instance = inst.AddComponent<PlayerScoreTracker>();
    }

    public static float GetTotalAirTime()
    {
        if (instance)
        {
            return instance.airTime;
        }
        else
        {
            return 0;
        }
    }

    public static float GetDistanceTravelled()
    {
        if(instance)
        {
            return instance.distanceTravelled;
        }
        else
        {
            return 0;
        }
    }

    public static float GetDistanceWallRidden()
    {
        if (instance)
        {
            return instance.distanceWallRidden;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Adds coinValue to the scrap collected, and does nothing without an instance.
    /// </summary>
    public static void AddCoinValue(int coinValue)
    {
        if (instance)
        {
            instance.scrapCollected += coinValue;

            // Fires after the total is updated, so listeners calling GetScrapCollected see the new
            // value.
            if (OnScrapCollected != null)
            {
                OnScrapCollected.Invoke();
            }
        }
    }

    public static float GetTrickPoints()
    {
        if(instance)
        {
            return instance.trickPoints;
        }
        else
        {
            return 0;
        }
    }

    public static int GetScrapCollected()
    {
        if (instance)
        {
            return instance.scrapCollected;
        }
        else
        {
            return 0;
        }
    }

    public static int GetMountsEntered()
    {
        if(instance)
        {
            return instance.mountsEntered;
        }
        else
        {
            return 0;
        }
    }

    private void OnEnable()
    {
        MountBase.OnAnyMountEntered += OnMountEntered;
        MountBase.OnAnyMountExited += OnMountExited;
        PlayerCharacter.OnPlayerJump += OnPlayerJumped;
    }

    private void OnDisable()
    {
        MountBase.OnAnyMountEntered -= OnMountEntered;
        MountBase.OnAnyMountExited -= OnMountExited;
        PlayerCharacter.OnPlayerJump -= OnPlayerJumped;
    }

    private void Start()
    {
        // The run starts from the profile's starting distance, which the run's distance includes.
        distanceTravelled = PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentStartingDistance();
        beginningTotalDistanceTraveled = PlayerProfileHandler.GetPlayerProfile_FruitStats().GetTotalDistanceTraveled();

        // The starting check passes a 5 second unlock delay; checks during play pass 0.1.
        CheckAchievement(distanceTravelled, 5f);
    }

    private void Update()
    {
        if (PlayerCharacter.IsThereAPlayer())
        {
            Vector3 currentPosition = PlayerCharacter.GetPlayerPosition();

            // Only forward z movement counts. For example, z going from 10 to 10.5 adds 0.5, while
            // 10 to 9.8 gives 0, so any trick scored from it earns nothing.
            float distanceDelta = 0;
            if (previousPosition != Vector3.zero)
            {
                distanceDelta = currentPosition.z - previousPosition.z;

                if (distanceDelta > 0)
                {
                    distanceTravelled += distanceDelta;
                    CheckAchievement(distanceTravelled, 0.1f);
                }
                else
                {
                    distanceDelta = 0;
                }
            }

            // These timers must update before the trick checks, which read this frame's ground,
            // wall-ride and combo times.
            TrackGroundingVariables();
            TrackWallRideVariables();
            TrackTrickCombo();

            // A mount trick returns true even when the delta is 0, so while mounted neither
            // wall-ride nor air time is checked.
            if(!CheckForMountTrick(distanceDelta) && !CheckForWallRideTrick(distanceDelta))
            {
                CheckForAirtimeTrick(distanceDelta);
            }

            previousPosition = currentPosition;
        }
    }

    private void TrackGroundingVariables()
    {
        if (PlayerCharacter.GetPlayerGroundStatus().grounded)
        {
            timeLastOnGround = Time.time;
        }
    }

    private void TrackWallRideVariables()
    {
        WallStickStatus currentWallStickStatus = PlayerCharacter.GetPlayerWallStickStatus();

        // Records the rising edge only, so the 0.2 s minimum is counted from when the ride began.
        if (!previousWallStickStatus.isWallRiding && currentWallStickStatus.isWallRiding)
        {
            timeOfLastWallRideStart = Time.time;
        }

        previousWallStickStatus = currentWallStickStatus;
    }

    private bool CheckForWallRideTrick(float distanceDelta)
    {
        // For example, a ride that starts at t = 3.0 scores only on frames after t = 3.2.
        if (PlayerCharacter.GetPlayerWallStickStatus().isWallRiding && Time.time - timeOfLastWallRideStart > minimumWallRideTimeForTrick)
        {
            float scoreValue = distanceDelta * metersToWallRidePointsRate;

            distanceWallRidden += distanceDelta;
            TrickPerformed(PlayerTrickTypes.WallRide, scoreValue);
            return true;
        }
        return false;
    }

    private bool CheckForMountTrick(float distanceDelta)
    {
        // The new-mount flag is cleared once the first mount trick has read it, letting that trick
        // increase the combo.
        if (isInMount)
        {
            TrickPerformed(PlayerTrickTypes.MountCombo, distanceDelta * metersToMountPointRate);
            newMountEntered = false;
            return true;
        }
        return false;
    }

    private bool CheckForAirtimeTrick(float distanceDelta)
    {
        // Air time needs more than 1.5 s off the ground, and either an air-time chain already
        // running or no other trick for 1.5 s.
        if (Time.time - timeLastOnGround > minimumTimeInAirForAirTimeScore)
        {
            if (lastTrickTypePerformed == PlayerTrickTypes.AirTime || Time.time - timeOfLastTrickPerformed > minimumTimeInAirForAirTimeScore)
            {
                TrickPerformed(PlayerTrickTypes.AirTime, distanceDelta * metersToAirTimeScore);
                airTime += Time.deltaTime;
                return true;
            }
        }
        // The landing window is just after touching ground, while the last trick was AirTime
        // within 0.1 s. The ground normal must lean toward +z with a dot above 0.15; a GreatJump
        // (200) needs the flight to have begun with a ground jump, otherwise a GoodLanding (100)
        // is given.
        if(Time.time - timeLastOnGround < minimumTimeInAirForAirTimeScore && lastTrickTypePerformed == PlayerTrickTypes.AirTime && Time.time - timeOfLastTrickPerformed < 0.1f)
        {
            GroundStatus groundStatus = PlayerCharacter.GetPlayerGroundStatus();
            if (Vector3.Dot(groundStatus.groundNormal.normalized, Vector3.forward) > 0.15f)
            {
                if(jumpedFromGround)
                {
                    TrickPerformed(PlayerTrickTypes.GreatJump, 200);
                    jumpedFromGround = false;
                }
                else
                {
                    TrickPerformed(PlayerTrickTypes.GoodLanding, 100);
                }

                return true;
            }
        }

        // On a landing that scores nothing, the ground-jump mark is dropped so a later flight
        // can't claim a GreatJump from it.
        if (PlayerCharacter.GetPlayerGroundStatus().grounded && !greatJumpGroundStatus.grounded)
        {
            jumpedFromGround = false;
        }

        // Frames that return early skip this update, so the stored status can be older than one
        // frame.
        greatJumpGroundStatus = PlayerCharacter.GetPlayerGroundStatus();
        return false;
    }

    private void TrackTrickCombo()
    {
        GroundStatus groundStatus = PlayerCharacter.GetPlayerGroundStatus();

        if(!groundStatus.grounded)
        {
            timeLastInAir = Time.time;
        }

        // The combo resets after more than 0.2 s on the ground with no trick for 0.2 s, or while
        // grounded with no trick for 2 s (0.2 × 10), which covers a fresh landing.
        if ((Time.time - timeLastInAir > comboContinueGracePeriod && Time.time - timeOfLastTrickPerformed > comboContinueGracePeriod) ||
            (groundStatus.grounded && Time.time - timeOfLastTrickPerformed > comboContinueGracePeriod * 10))
        {
            currentTrickCombo = 0;
        }
    }

    private void TrickPerformed(PlayerTrickTypes trickType, float pointsEarned)
    {
        // Zero or negative points are dropped before touching the combo, the last trick type or
        // its time.
        if(pointsEarned <= 0)
        {
            return;
        }

        float timeSinceLastTrick = Time.time - timeOfLastTrickPerformed;

        // The combo rises for a new trick type, a gap over 0.1 s, a fresh combo, or the first
        // trick in a new mount, while AirTime raises it only from 0. Example: combo 0, WallRide
        // with delta 0.5 gives 5 points and combo 1. The next frame's WallRide within 0.1 s keeps
        // combo 1, and then a MountCombo trick makes it 2, doubling its points.
        if (timeSinceLastTrick > 0.1f || trickType != lastTrickTypePerformed || currentTrickCombo == 0 || newMountEntered)
        {
            if (trickType != PlayerTrickTypes.AirTime || currentTrickCombo == 0)
            {
                currentTrickCombo++;
            }
        }

        trickPoints += pointsEarned * currentTrickCombo;

        lastTrickTypePerformed = trickType;
        timeOfLastTrickPerformed = Time.time;

        if (OnPlayerPerformedTrick != null)
        {
            // Listeners get the points after the combo multiplier, matching what was added to
            // trickPoints.
            OnPlayerPerformedTrick(trickType, pointsEarned * currentTrickCombo, currentTrickCombo);
        }
    }

    private void OnPlayerJumped(float jumpPercentage)
    {
        // Only a jump started on the ground can make the coming flight eligible for a GreatJump.
        if(PlayerCharacter.GetPlayerGroundStatus().grounded)
        {
            jumpedFromGround = true;
        }
    }

    private void OnMountEntered()
    {
        mountsEntered++;
        // Mount tricks keep scoring each frame until the exit event clears this.
        isInMount = true;
        newMountEntered = true;
    }

    private void OnMountExited()
    {
        isInMount = false;
    }

    private void CheckAchievement(float currentRollDistance, float waitTime)
    {
        // Unlocks once per tracker. The threshold compares lifetime distance plus the run distance
        // so far.
        if (beginningTotalDistanceTraveled + currentRollDistance >= 1000000 && checkForAchievement)
        {
            // The wait time is passed through as the unlock delay.
            AchievementHandler.DelayAchievementUnlock(AchievementTypes.OneMillionMeters, waitTime);
            checkForAchievement = false;
        }
    }
}
