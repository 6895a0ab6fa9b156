/*
 * Acts as a static front for one scene object that owns the live Character: it builds that
 * character from the equipped fruit's definition, or from a fallback definition, and drives it
 * each frame from touch input. Touches are sorted into tap, hold, cancel and swipe calls. The
 * character's own death, hurt and jump events are passed on as static events. Static getters go
 * through the stored instance and return neutral defaults when there is no instance or character.
 * Awake must run first to store the instance, and Start creates the character that Update then
 * relies on. Selling a fruit and dying also update the player profile and check achievements.
 */
using UnityEngine;

public class PlayerCharacter : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened object wins. Every static accessor reads through
    /// this field.
    /// </summary>
    private static PlayerCharacter instance;

    [SerializeField] private Vector3 startingForce;

    [SerializeField] private FruitDefinition fallbackFruitDefinition;

    /// <summary>
    /// Static, so the equipped fruit is not tied to any one PlayerCharacter object and keeps its
    /// value after that object is destroyed.
    /// </summary>
    private static Fruit currentEquippedFruit;

    private Character characterInstance;

    private bool isHoldLocked = false;

    /// <summary>
    /// The enter and exit thresholds form a hysteresis band. A hold starts only when smoothed
    /// movement is below 0.1, but once holding, movement must reach 1 to break it. The units are
    /// screen heights per second times the sensitivity setting.
    /// </summary>
    private float holdStillEnterThreshold = .1f;
    private float holdStillExitThreshold = 1f;

    private float timeOfSwipeStart;
    /// <summary>
    /// A touch must last more than 0.1 s before staying still counts as a charge hold.
    /// </summary>
    private float chargeStartTime = .1f;
    /// <summary>
    /// A release within 0.065 s of touch start counts as a tap, however far the finger moved.
    /// </summary>
    private float maxTimeToAutoTap = .065f;

    private bool isHolding;

    /// <summary>
    /// Set true by the character's death event and reset to false in CreateCharacter, so a respawn
    /// clears it.
    /// </summary>
    private bool playerIsDead = false;
    private bool firstInputGiven = false;

    private Vector3 lastSafePosition;

//Delegate and Events
#region 
    public delegate void PlayerDeathAction();
    public static event PlayerDeathAction OnPlayerDeath;

    public delegate void PlayerJumpAction(float jumpPercentage);
    public static event PlayerJumpAction OnPlayerJump;

    public delegate void PlayerHurtAction(float damageTaken);
    public static event PlayerHurtAction OnPlayerHurt;

    public delegate void PlayerFinishedRollingAction();
    public static event PlayerFinishedRollingAction OnPlayerFinishedRolling;

    public delegate void FruitSoldAction();
    public static event FruitSoldAction OnFruitSold;

    public delegate void PlayerEnteredMarketAction();
    public static event PlayerEnteredMarketAction OnPlayerEnteredMarket;

    public delegate void PlayerSwipeAction(Vector2 swipeDelta, float gestureTime);
    public static event PlayerSwipeAction OnPlayerSwiped;
#endregion

    public static bool IsThereAPlayer()
    {
        if(instance && instance.characterInstance)
            return instance.characterInstance.IsThereACharacter();

        return false;
    }

    /// <summary>
    /// With no instance this reports true, so callers treat a missing player as dead.
    /// </summary>
    public static bool IsPlayerDead()
    {
        if(instance)
            return instance.playerIsDead;

        return true;
    }

    public static void KillCharacter()
    {
        if(instance && instance.characterInstance)
            instance.characterInstance.KillCharacter();
    }

    /// <summary>
    /// 1.0 is the neutral multiplier returned when no character exists.
    /// </summary>
    public static float GetCharacterScreenShakeMultiplier()
    {
        if(instance && instance.characterInstance)
            return instance.characterInstance.GetScreenShakeIntensityMultiplier();
        else
            return 1.0f;
    }

    public static float GetCharacterScreenJiggleMultiplier()
    {
        if(instance && instance.characterInstance)
            return instance.characterInstance.GetScreenJiggleIntesityMultiplier();
        else
            return 1.0f;
    }

    public static Vector3 GetPlayerVelocity()
    {
        if(instance && instance.characterInstance)
            return instance.characterInstance.GetPlayerVelocity();
        else
            return Vector3.zero;
    }

    public static void EquipNewFruit(Fruit fruit)
    {
        PlayerCharacter.currentEquippedFruit = fruit;
    }

    public static Fruit GetEquippedFruit()
    {
        return PlayerCharacter.currentEquippedFruit;
    }

    /// <summary>
    /// The default health info stands in when no character exists; it does not describe the live
    /// character.
    /// </summary>
    public static CharacterHealthInfo GetCharacterHealthInfo()
    {
        if(instance && instance.characterInstance)
            return instance.characterInstance.GetCharacterHealthInfo();

        return new CharacterHealthInfo(1f, 0.0f, true);
    }

    public static void SpawnCharacterAtPosition(Vector3 position)
    {
        if(instance)
            instance.CreateCharacter(position);
        else
            Debug.LogError("No Player Character in Scene");
    }

    public static void SetSafePosition(Vector3 position)
    {
        if(instance)
            instance.lastSafePosition = position;
    }

    public static Vector3 GetLastSafePosition()
    {
        if(instance)
            return instance.lastSafePosition;

        Debug.LogError("No Player Character");
        return Vector3.zero;
    }

    /// <summary>
    /// The equipped fruit's definition comes first, then the fallback definition. Both branches
    /// need an instance, and with neither it logs an error and returns null.
    /// </summary>
    public static CharacterHealthConfig GetCharacterHealthConfig()
    {
        if(instance && currentEquippedFruit != null)
            return currentEquippedFruit.GetDefinition().GetCharacterHealthConfig();
        else if(instance && instance.fallbackFruitDefinition)
            return instance.fallbackFruitDefinition.GetCharacterHealthConfig();

        Debug.LogError("No FruitDefintion to pull health from!!");
        return null;
    }

    public static CharacterEffectsDefinition GetEffectsDefinition()
    {
        if(instance && instance.characterInstance)
            return instance.characterInstance.GetDefinition().GetEffectsDefinition();

        Debug.LogError("No Character to Pull Effects From!");
        
        return null;
    }

    public static CharacterAudioDefinition GetAudioDefinition()
    {
        if(instance && instance.characterInstance)
            return instance.characterInstance.GetDefinition().GetAudioDefinition();

        Debug.LogError("No Character to Pull Audio From!");
        
        return null;
    }

    public static bool HasPlayerGivenInputOnCurrentCharacter()
    {
        if(instance)
            return instance.firstInputGiven;

        return false;
    }

    public static Vector3 GetPlayerPosition()
    {
        if(instance && instance.characterInstance)
            return instance.characterInstance.GetPlayerPosition();

        return Vector3.zero;
    }

    public static GroundStatus GetPlayerGroundStatus()
    {
        if(instance && instance.characterInstance)
            return instance.characterInstance.GetPlayerGroundStatus();

        return new GroundStatus();
    }

    public static WallStickStatus GetPlayerWallStickStatus()
    {
        if(instance && instance.characterInstance)
            return instance.characterInstance.GetPlayerWallStickStatus();

        return new WallStickStatus();
    }

    public static bool IsAtSpeedLinesSpeed()
    {
        if(instance && instance.characterInstance)
            return instance.characterInstance.IsAtSpeedLinesSpeed();

        return false;
    }

    /// <summary>
    /// The lock makes the hold threshold infinite in InputUpdate, so movement cannot end a hold. It
    /// is cleared when the touch ends.
    /// </summary>
    public static void LockPlayerHold()
    {
        if(instance)
            instance.isHoldLocked = true;
    }

    public static void UnLockPlayerHold()
    {
        if(instance)
            instance.isHoldLocked = false;
    }

#region Event Listening
    void OnEnable()
    {
        FruitMarketMenu.OnFruitMarketEntered += PlayerEnteredMarket;
    }

    void OnDisable()
    {
        FruitMarketMenu.OnFruitMarketEntered -= PlayerEnteredMarket;
    }
#endregion

#region Initilize Character 
    private void Awake()
    {
        // A duplicate is only logged; the newer object still replaces the stored instance.
        if(instance)
            Debug.LogError("There is more than one Player Character in The Scene");

        instance = this;
    }

    /// <summary>
    /// The order matters. The safe position is set before the character exists, so a revive always
    /// has a place to spawn. CreateCharacter must come before CheckAchievement, because it equips a
    /// fruit when none is equipped and CheckAchievement reads that fruit. The starting impulse
    /// needs the character created just before it.
    /// </summary>
    private void Start()
    {
        //Prevent Killing Player Before Control of Character
        SetSafePosition(transform.position);

        //Create Character
        CreateCharacter(transform.position);

        //Initilize Trackers for Player Stats
        InitilizePlayerSystems();

        //Check Achievement Unlock Requirements
        CheckAchievement();

        //Launch Character 
        characterInstance.ApplyImpluse(startingForce);
    }

    /// <summary>
    /// Builds a new character, replaces any existing one, and rewires its events to this object. It
    /// also snaps the camera to the spawn point. Revives reach it through SpawnCharacterAtPosition.
    /// </summary>
    private void CreateCharacter(Vector3 spawnPosition)
    {
        //Spawn Character prefab
        FruitDefinition definition = fallbackFruitDefinition;
        
        // With no equipped fruit, the definition stays the fallback. A fruit of value 10 is then
        // made from that fallback and equipped, so later code that reads currentEquippedFruit
        // finds one.
        if(currentEquippedFruit != null)
        {
            definition = currentEquippedFruit.GetDefinition();
        }
        else
        {
            Debug.Log("Creating and Equipping Test Fruit");
            Fruit newFruit = new Fruit(fallbackFruitDefinition, string.Empty);
            newFruit.SetValue(10);
            EquipNewFruit(newFruit);
        }

        //If previous character exists, delete it
        if(characterInstance != null)
            Destroy(characterInstance);

        //Instansiate Character From Equiped Fruit Data
        characterInstance = definition.GetCharacterDefinition().CreateCharacter();

        // The handlers are attached only to this new instance. The replaced character was
        // destroyed above, not unsubscribed.
        characterInstance.SpawnCharacter(spawnPosition);

        characterInstance.OnPlayerDeath += PlayerDied;
        characterInstance.OnPlayerHurt += PlayerHurt;
        characterInstance.OnPlayerJump += PlayerJumped;

        // Clears the dead flag so IsPlayerDead reports false after a revive.
        playerIsDead = false;

        FollowPlayerCamera.HardSetCameraPosition(spawnPosition);
    }
#endregion

    /// <summary>
    /// The character is separate from this object, so it is destroyed here to avoid leaving it
    /// behind.
    /// </summary>
    void OnDestroy()
    {
        if(characterInstance)
            Destroy(characterInstance);
    }

    /// <summary>
    /// Input is processed before the character updates, so the character acts on this frame's
    /// touch. Start runs before the first Update, so characterInstance exists by then.
    /// </summary>
    void Update()
    {
        InputUpdate();
        characterInstance.CharacterUpdate();
    }

    public static void SellAndCollectCurrentFruit()
    {
        SellAndCollectCurrentFruit(1);
    }

    /// <summary>
    /// Money is the current fruit value times the multiplier; for example, 120 × 1.5 adds 180.
    /// Collected scrap is added at the same time, then fruit stats are updated and OnFruitSold
    /// fires.
    /// </summary>
    public static void SellAndCollectCurrentFruit(double multiplier)
    {
        //Add Player Currency and Load Main
        double saleValue = FruitValueCalculator.GetValueOfCurrentFruit();
        saleValue *= multiplier;

        PlayerProfileHandler.ChangePlayerProfile_Money(saleValue);
        PlayerProfileHandler.ChangePlayerProfile_Scrap(PlayerScoreTracker.GetScrapCollected());


        PlayerFinishedRolling();
        if(OnFruitSold != null)
            OnFruitSold();
    }

    private bool CanAcceptPlayerInput()
    {
        return !TimescaleManager.IsPaused() && !LoadingScreen.IsLoadingScreenShowing();
    }

    #region Input 
    private void InputUpdate()
    {
        Vector2 movement = InputHandler.GetTouchMovement();
        // Dividing by width and height and then multiplying x by the aspect ratio puts both axes
        // in screen heights. For example, 108 px on a 1920×1080 screen gives 108/1920 × 1.778 =
        // 0.1.
        movement.x /= Screen.width;
        movement.y /= Screen.height;

        movement.x *= (float)Screen.width/Screen.height;

        // Dividing by frame time turns the delta into a speed. 0.1 screen heights in a 0.02 s
        // frame gives 5 per second, before the sensitivity multiplier.
        movement /= Time.deltaTime;
        movement *= GameSettings.GetSwipeSensativityMultiplier();

        Vector2 smoothMovement = InputHandler.GetSmoothTouchMovement();
        smoothMovement.x /= Screen.width;
        smoothMovement.y /= Screen.height;

        smoothMovement.x *= (float)Screen.width/Screen.height;

        smoothMovement /= Time.deltaTime;
        smoothMovement *= GameSettings.GetSwipeSensativityMultiplier();

        // The threshold depends on state: 0.1 when not holding, 1 while holding, or infinity while
        // a hold is locked.
        float holdStillThreshold = holdStillEnterThreshold;
        if(isHolding)
        {
            if(isHoldLocked)
                holdStillThreshold = Mathf.Infinity;
            else
                holdStillThreshold = holdStillExitThreshold;
        }

        // The first touch stamps the start time used for the charge delay, the tap window and the
        // swipe gesture time.
        if(InputHandler.IsFirstTouch())
        {
            firstInputGiven = true;
            timeOfSwipeStart = Time.time;
        }
        else if(InputHandler.IsLastTouch())
        {
            // On release, a nearly still finger or a very short touch counts as an action release.
            // A fast move, or blocked input, cancels instead. For example, a 0.05 s flick still
            // releases, because 0.05 < 0.065.
            if((smoothMovement.magnitude < holdStillThreshold || Time.time - timeOfSwipeStart < maxTimeToAutoTap) && CanAcceptPlayerInput())
            {
                characterInstance.PlayerActionRelease();
            }
            else
            {
                characterInstance.PlayerActionCancel();
            }

            // Each touch end clears the lock, so a LockPlayerHold call lasts for one touch only.
            isHoldLocked = false;
        }
        else if(InputHandler.IsTouching() && CanAcceptPlayerInput())
        {
            // Charging needs both stillness and more than 0.1 s since touch start.
            // PlayerActionHold is called every frame this holds.
            if(smoothMovement.magnitude < holdStillThreshold && Time.time - timeOfSwipeStart > chargeStartTime)
            {
                isHolding = true;
                characterInstance.PlayerActionHold();
            }
            else
            {
                // Moving past the threshold ends the hold, and cancel is sent only on that
                // transition.
                if(isHolding)
                {
                    isHolding = false;
                    characterInstance.PlayerActionCancel();
                }
            }

            Vector2 feedMovement = movement;

            // If Time.deltaTime is 0, a zero delta divides to NaN. NaN components are replaced
            // with 0 so they never reach the character or listeners.
            if(float.IsNaN(feedMovement.x))
                feedMovement.x = 0f;

            if(float.IsNaN(feedMovement.y))
                feedMovement.y = 0f;

            characterInstance.PlayerSwipe(feedMovement, Time.time - timeOfSwipeStart);

            if(OnPlayerSwiped != null)
            {
                OnPlayerSwiped(feedMovement, Time.time - timeOfSwipeStart);
            }
        }
        else
        {
            // When not touching, or when input is blocked mid-touch, the flag is dropped without
            // sending a cancel.
            isHolding = false;
        }
    }
#endregion

#region Character Events 
    private void PlayerJumped(float jumpPercentage)
    {
        if(OnPlayerJump != null)
            OnPlayerJump(jumpPercentage);
    }

    /// <summary>
    /// Dying removes the equipped fruit from the profile. Achievements are checked before listeners
    /// hear of the death.
    /// </summary>
    private void PlayerDied()
    {
        playerIsDead = true;

        if(currentEquippedFruit != null)
            PlayerProfileHandler.RemovePlayerProfile_Fruit(currentEquippedFruit);
        
        CheckAchievement();

        if(OnPlayerDeath != null)
            OnPlayerDeath();
    }

    private void PlayerHurt(float damageTaken)
    {
        if(OnPlayerHurt != null)
            OnPlayerHurt(damageTaken);
    }

    private void PlayerEnteredMarket()
    {
        if(OnPlayerEnteredMarket != null)
            OnPlayerEnteredMarket();
    }

    /// <summary>
    /// Static so it can be called from the static sell method. Fruit stats are updated before
    /// listeners run.
    /// </summary>
    private static void PlayerFinishedRolling()
    {
        PlayerProfileHandler.GetPlayerProfile_FruitStats().UpdateFruitStats();

        if(OnPlayerFinishedRolling != null)
            OnPlayerFinishedRolling();
    }
#endregion

    private void InitilizePlayerSystems()
    {
        PlayerScoreTracker.StartTracking();
        GameOverTracker.StartTracking();
    }

    /// <summary>
    /// An editor-only marker for the spawn point: a 3-unit forward ray and a sphere of radius 1.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawRay(transform.position, Vector3.forward * 3);
        Gizmos.DrawSphere(transform.position, 1.0f);
    }

    /// <summary>
    /// Runs at Start and on death, and expects currentEquippedFruit to be set. The first check
    /// compares the equipped fruit's name localization key and schedules that unlock 8 seconds
    /// later.
    /// </summary>
    private void CheckAchievement()
    {
        if(currentEquippedFruit.GetDefinition().GetNameLocalizationKey() == "FruitNames/FN_Alien_Abductee")
        {
            AchievementHandler.DelayAchievementUnlock(AchievementTypes.RollCow, 8f);
        }


        // This unlock needs at least 7500 distance travelled while the level generator reports
        // being in the market.
        if(PlayerScoreTracker.GetDistanceTravelled() >= 7500f && LevelGenerator.IsCurrentlyInMarket())
            AchievementHandler.UnlockAchievement(AchievementTypes.DieAtMarket);
    }
}
