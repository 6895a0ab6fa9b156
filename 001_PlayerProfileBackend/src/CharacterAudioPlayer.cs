/*
 * Plays the rolling character's sounds through AudioManager. It polls RollingMovement and
 * CharacterHealth each frame and also handles events for jumps, damage, death, level collisions,
 * tricks and market entry. Update first runs the roll/charge state machine, then checks the health
 * alert, the ground and air loops and the wall-ride loop. The boolean flags record which loop is
 * running, so a loop starts or stops only when the state changes rather than every frame. An
 * excited voice line can be added at chosen moments, limited by a random chance and a cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterAudioPlayer : MonoBehaviour
{
    private RollingMovement targetPlayer;
    private CharacterAudioDefinition audioDefinition;
    private CharacterHealth health;
    private PlayerCharacter character;
    /// <summary>
    /// Rolling while not charging; Squished while charging, which is when the charge sound plays.
    /// </summary>
    private VisualState currentState;
    /// <summary>
    /// The last trick reported. It is reset to None on landing, so the multiplier sound needs a
    /// different trick type within one airborne stretch.
    /// </summary>
    private PlayerTrickTypes previousTrickType;
    private bool isRolling;
    private bool inAir;
    private bool isWallRiding;
    private bool isLowHealthActive;
    private bool canFruitBeExcited;
    private FMOD.Studio.ParameterInstance playerSpeedParameter;
    private FMOD.Studio.EventInstance playerSpeedEvent;

    enum VisualState
    {
        Rolling,
        Squished
    }

    /// <summary>
    /// Fraction of health at or below which the alert plays; 0.2 means 20 percent.
    /// </summary>
    private float healthPercentageAlertTrigger = 0.2f;
    private float voiceExcitementCooldown = 5f;
    private float voiceExcitementChance = 0.2f;
    private string playerSpeedName = "playerSpeed";

    private void Awake()
    {
        isRolling = false;
        isWallRiding = false;
        isLowHealthActive = false;
        canFruitBeExcited = true;

        audioDefinition = PlayerCharacter.GetAudioDefinition();
        CharacterCollisionHandler collisionHandler = GetComponent<CharacterCollisionHandler>();
    }

    private void Start()
    {
        StartRolling();
        string rollEvent = audioDefinition.roll.GetEventName();
        // A separate FMOD instance of the roll event, with its speed parameter fetched by name. It
        // is released on disable.
        playerSpeedEvent = FMODUnity.RuntimeManager.CreateInstance(rollEvent);
        playerSpeedEvent.getParameter(playerSpeedName, out playerSpeedParameter);
    }

    private void OnEnable()
    {
        CharacterCollisionHandler.AddCollisionHandlerIfThereIsntOne(gameObject);

        targetPlayer = GetComponent<RollingMovement>();
        targetPlayer.OnJumped += OnJump;

        // Market subscription is made only when a player exists at enable time; it is always
        // removed on disable.
        if (PlayerCharacter.IsThereAPlayer())
        {
            PlayerCharacter.OnPlayerEnteredMarket += OnEnterMarket;
        }

        health = GetComponent<CharacterHealth>();
        health.OnPlayerDeath += PlayDeathSound;
        health.OnPlayerDamaged += OnPlayerImpact;

        CharacterCollisionHandler collisionHandler = GetComponent<CharacterCollisionHandler>();
        collisionHandler.OnCollidedWithLevel += OnPlayerLand;

        PlayerScoreTracker.OnPlayerPerformedTrick += OnTrickComplete;
    }

    private void OnDisable()
    {
        if (targetPlayer)
        {
            targetPlayer.OnJumped -= OnJump;
        }

        PlayerCharacter.OnPlayerEnteredMarket -= OnEnterMarket;

        health.OnPlayerDeath -= PlayDeathSound;
        health.OnPlayerDamaged -= OnPlayerImpact;

        CharacterCollisionHandler collisionHandler = GetComponent<CharacterCollisionHandler>();
        collisionHandler.OnCollidedWithLevel -= OnPlayerLand;

        PlayerScoreTracker.OnPlayerPerformedTrick -= OnTrickComplete;

        // Releases the roll instance created in Start, then stops every sound effect so no loop
        // keeps playing after the character is disabled.
        playerSpeedEvent.release();
        AudioManager.StopAllSoundEffects();
    }

    private void Update()
    {
        if (currentState == VisualState.Rolling)
            RollingUpdate();
        else
            SquishedUpdate();

        HealthUpdate();
        GroundedUpdate();
        WallRidingUpdate();
    }

    private void HealthUpdate()
    {
        float healthPerc = health.GetCurrentHealthPercentage();

        // isLowHealthActive is cleared only in Awake, so the alert plays at most once in the
        // lifetime of this component.
        if (!isLowHealthActive && healthPerc <= healthPercentageAlertTrigger)
        {
            AudioManager.PlaySound(audioDefinition.lowHealthAlert, gameObject.transform);
            isLowHealthActive = !isLowHealthActive;
        }
    }

    private void GroundedUpdate()
    {
        // While a vehicle is referenced all movement loops are stopped each frame and the
        // grounded/air flags are cleared, so the right loop starts again after the ride.
        if (!targetPlayer.HasVehicleReference())
        {
            // On reaching the ground, the wall-ride and air loops stop, the roll loop starts once,
            // and the trick memory is reset.
            if (targetPlayer.GetGroundStatus().grounded && !isRolling)
            {
                AudioManager.StopSound(audioDefinition.wallRide);
                AudioManager.StopSound(audioDefinition.inAir, gameObject.transform);
                AudioManager.PlaySound(audioDefinition.roll, gameObject.transform);

                inAir = false;
                isRolling = true;
                previousTrickType = PlayerTrickTypes.None;
            }
            else if (!targetPlayer.GetGroundStatus().grounded && !inAir)
            {
                // Leaving the ground swaps the roll loop for the air loop; inAir keeps this from
                // repeating each frame.
                AudioManager.StopSound(audioDefinition.roll, gameObject.transform);
                AudioManager.PlaySound(audioDefinition.inAir, gameObject.transform);
                inAir = true;
                isRolling = false;
            }
        }
        else
        {
            AudioManager.StopSound(audioDefinition.inAir, gameObject.transform);
            AudioManager.StopSound(audioDefinition.roll, gameObject.transform);
            AudioManager.StopSound(audioDefinition.wallRide);
            inAir = false;
            isRolling = false;

            // Called every frame while a vehicle is referenced, so the chance and the cooldown
            // limit how often the voice plays.
            CheckIfFruitExcited();
        }
    }

    private void WallRidingUpdate()
    {
        // While not wall riding, the wall-ride stop is issued every frame, not only on the
        // transition.
        if (!targetPlayer.GetWallStickData().isWallRiding)
        {
            AudioManager.StopSound(audioDefinition.wallRide);
            isWallRiding = false;
        }
        else if (targetPlayer.GetWallStickData().isWallRiding && !isWallRiding)
        {
            // Starting a wall ride ends the air loop. Clearing inAir makes GroundedUpdate start
            // that loop again if the player is still airborne after the ride.
            if(inAir)
            {
                AudioManager.StopSound(audioDefinition.inAir, gameObject.transform);
                inAir = false;
            }
            
            AudioManager.PlaySound(audioDefinition.wallRide);
            isWallRiding = true;

            CheckIfFruitExcited();
        }
    }

    private void StartRolling()
    {
        currentState = VisualState.Rolling;
        AudioManager.StopSound(audioDefinition.charge);
    }

    private void RollingUpdate()
    {
        // Feeds RollingMovement's normalized speed into the roll event's parameter each frame in
        // the rolling state.
        AudioManager.Set_SoundParameterValue(audioDefinition.roll.GetEventName(), audioDefinition.roll.GetParameterName(), 
            targetPlayer.GetNormalizedSpeed());

        if (targetPlayer.IsCharging())
        {
            StartSquished();
        }
    }

    private void StartSquished()
    {
        AudioManager.PlaySound(audioDefinition.charge);
        currentState = VisualState.Squished;
    }

    private void SquishedUpdate()
    {
        if (!targetPlayer.IsCharging())
        {
            StartRolling();
        }
    }

    private void OnJump(float jumpPercentage)
    {
        // Tiers by jump strength: 0.96 plays the high jump, 0.6 the medium, 0.3 the low, and 0.1
        // or less plays nothing.
        if (jumpPercentage > 0.95f)
        {
            AudioManager.PlaySound(audioDefinition.jumpHigh);
        }
        else if (jumpPercentage > 0.5f)
        {
            AudioManager.PlaySound(audioDefinition.jumpMed);
        }
        else if (jumpPercentage > 0.1f)
        {
            AudioManager.PlaySound(audioDefinition.jumpLow);
        }
    }

    private void OnEnterMarket()
    {
        AudioManager.StopAllSoundEffects();
    }

    private void PlayDeathSound()
    {
        AudioManager.StopSound(audioDefinition.lowHealthAlert, gameObject.transform);
        AudioManager.StopSound(audioDefinition.roll, gameObject.transform);

        // Latched, so the low-health alert is not played again after death.
        isLowHealthActive = true;

        AudioManager.PlaySound(audioDefinition.death);

        // After one second of scaled time every sound effect is stopped, so the death sound plays
        // first.
        StartCoroutine(TurnOffAllSounds(1f));
    }

    private void OnPlayerImpact(float damage)
    {
        // A hit that leaves health at zero or below plays no damage sound.
        if (PlayerCharacter.GetCharacterHealthInfo().currentHealth > 0f)
        {
            AudioManager.PlaySound(audioDefinition.damaged);
        }
    }

    private void OnTrickComplete(PlayerTrickTypes trickType, float pointsEarned, int currentCombo)
    {
        // Example: a combo of 2 with a trick type that differs from the last plays the multiplier
        // sound. Repeating the same type, or a combo of 1, plays nothing.
        if (trickType != previousTrickType && currentCombo >= 2)
        {
            AudioManager.PlaySound(audioDefinition.trickMultiplier);
            CheckIfFruitExcited();
        }

        previousTrickType = trickType;
    }

    private void OnPlayerLand(Collision collision)
    {
        // Impact strength is the relative velocity along the first contact's normal; only values
        // above 7 play the landing sound.
        float impactForce = Vector3.Dot(collision.contacts[0].normal, collision.relativeVelocity);
        if (impactForce > 7f)
        {
            AudioManager.PlaySound(audioDefinition.land, targetPlayer.transform);
        }
    }

    private void CheckIfFruitExcited()
    {
        // The flag must be free and the random roll must pass. A success locks the voice for
        // voiceExcitementCooldown seconds of scaled time.
        if (canFruitBeExcited)
        {
            if (AudioManager.CanPlayRandomSound(voiceExcitementChance))
            {
                AudioManager.PlaySound(audioDefinition.voiceExcited);
                canFruitBeExcited = false;

                StartCoroutine(VoiceExcitementCooldown());
            }
        }
    }

    IEnumerator VoiceExcitementCooldown()
    {
        yield return new WaitForSeconds(voiceExcitementCooldown);
        canFruitBeExcited = true;
    }

    IEnumerator TurnOffAllSounds(float timeToWait)
    {
        yield return new WaitForSeconds(timeToWait);
        AudioManager.StopAllSoundEffects();
    }
}
