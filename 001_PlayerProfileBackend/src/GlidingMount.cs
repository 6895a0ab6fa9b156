/*
 * Glider the player rides after touching its trigger. Attaching moves the player's momentum into
 * the glider's rigidbody, zeroes the player's, and subscribes to level collisions. Each physics
 * step burns fuel and applies forward, lift and drag forces plus swipe steering with a springy
 * roll. The glider breaks on ground contact or empty fuel. Detaching returns the glider's velocity
 * to the player and unsubscribes. The glider is then destroyed at once, or thrown clear and
 * destroyed three seconds later.
 */
using UnityEngine;

public class GlidingMount : MountBase
{
    [SerializeField] private float entranceSpeedMultiplier = 1.2f;
    [SerializeField] private float entranceYForce = 5;

    [SerializeField, Range(0, 1)] private float glidePercentage = 0.7f;
    [SerializeField] private float forwardAcceration = 10;
    [SerializeField] private float timeToRide = 4;
    [SerializeField] private float airResistance = 1.5f;
    [SerializeField] private Vector3 chargingForce;
    [SerializeField] private float minimumTimeOnGlider = 1;

    [SerializeField] private float swipeForceMultiplier = 100f;
    [SerializeField] private float rotationSpringyness = 2;
    [SerializeField] private float rotationSwipeMultiplier = 2;
    [SerializeField] private float rotationalDamping = 0.5f;

    [SerializeField] private SoundEffect gliderEnter;
    [SerializeField] private SoundEffect gliderExit;
    [SerializeField] private SoundEffect gliderFly;
    [SerializeField] private SoundEffect gliderBreak;

    [SerializeField] private SoundEffect breakWarning;

    private RollingMovement currentPlayer;
    private float timeAttached = 0;
    private float currentZRotation = 0;
    private float rotationalVelocity = 0;
    private float fuelPercentage = 1;
    /// <summary>
    /// Cleared on every detach that has a rider, so each glider carries the player only once.
    /// </summary>
    private bool canAttach = true;
    private bool isLowFuelWarning;
    private float fuelAudioWarningPoint = 0.4f;
    private CharacterCollisionHandler collisionHandler;

    public override void AttachSelf(RollingMovement rollingMovement)
    {
        AudioManager.PlaySound(gliderEnter, gameObject.transform);
        AudioManager.PlaySound(gliderFly, gameObject.transform);

        base.AttachSelf(rollingMovement);

        FollowPlayerCamera.ShakePlayerCamera(0.5f);

        TimescaleManager.SloMoPunch(0.01f);
        collisionHandler = rollingMovement.GetComponent<CharacterCollisionHandler>();
        // Unsubscribed again in DetachSelf.
        collisionHandler.OnCollidedWithLevel += OnCollidedWithLevel;

        transform.rotation = Quaternion.LookRotation(Vector3.forward);
        currentPlayer = rollingMovement;
        rollingMovement.AttachMount(this);
        physics.isKinematic = false;
        timeAttached = Time.time;

        Rigidbody rb = rollingMovement.GetComponent<Rigidbody>();
        // Example: player velocity (0, -2, 10) with multiplier 1.2 and entranceYForce 5 gives an
        // impulse of (0, 5, 12); the player is then stopped so only the glider moves.
        Vector3 forceToAdd = rb.velocity * entranceSpeedMultiplier;
        forceToAdd.y = entranceYForce;
        physics.AddForce(forceToAdd, ForceMode.Impulse);
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
    }
    private void OnCollidedWithLevel(Collision collision)
    {
        // Level hits during the first minimumTimeOnGlider seconds after attaching are ignored;
        // later ones break the glider.
        if(Time.time - timeAttached > minimumTimeOnGlider)
        {
            DetachSelf(true);
        }
    }
    public override void DetachSelf(bool destroyMount)
    {
        base.DetachSelf(destroyMount);
        if (currentPlayer)
        {
            AudioManager.StopSound(gliderFly, gameObject.transform);

            if (collisionHandler)
            {
                collisionHandler.OnCollidedWithLevel -= OnCollidedWithLevel;
                collisionHandler = null;
            }

            if (currentPlayer)
            {
                Rigidbody rb = currentPlayer.GetComponent<Rigidbody>();
                // The player leaves with the glider's current velocity, so a bail-out keeps the
                // flight's momentum.
                rb.velocity = physics.velocity;

                currentPlayer.DetachMount();
                currentPlayer = null;
            }

            canAttach = false;
            CheckAchievement();
            if (destroyMount)
            {
                AudioManager.StopSound(breakWarning, gameObject.transform);
                AudioManager.PlaySound(gliderBreak, gameObject.transform);

                SelfDestruct();
            }
            else
            {
                AudioManager.PlaySound(gliderExit, gameObject.transform);
                // A bail-out leaves the glider flying: it is pushed forward and left, spun
                // randomly, and destroyed after three seconds.
                Invoke("SelfDestruct", 3);
                physics.AddForce((Vector3.forward * 20) + (Vector3.left * 20), ForceMode.Impulse);
                physics.AddTorque(Random.onUnitSphere * 500);
            }
        }
    }
    public override void PlayerActionRelease()
    {
        if (currentPlayer.IsCharging())
        {
            DetachSelf(false);
        }
        base.PlayerActionRelease();
    }

    public override void MountUpdate()
    {
        base.MountUpdate();

        if (currentPlayer)
        {
            WorldUIDisplayer.DisplayFillWheel(fuelPercentage);

            if (!isLowFuelWarning && fuelPercentage < fuelAudioWarningPoint)
            {
                AudioManager.PlaySound(breakWarning, gameObject.transform);
                // The flag stays set, so the warning plays at most once per glider.
                isLowFuelWarning = !isLowFuelWarning;
            }
        }
    }
    public override void MountPhysicsUpdate()
    {
        // Fuel runs from 1 to 0 over timeToRide seconds; with 4 it drops 0.25 per second.
        fuelPercentage -= ((1.0f / timeToRide) * Time.deltaTime);

        if (fuelPercentage > 0)
        {
            if (GroundCheck() && Time.time - timeAttached > minimumTimeOnGlider)
            {
                FollowPlayerCamera.ShakePlayerCamera(0.6f);

                TimescaleManager.SloMoPunch(0.01f);
                DetachSelf(true);
                return;
            }

            Vector3 forwardForce = Vector3.forward * forwardAcceration; // Move Forward
            // Lift cancels glidePercentage of gravity. With default gravity of -9.81 and 0.7, lift
            // is about 6.87 upward, leaving about 2.94 of net downward pull.
            Vector3 glidingForce = Physics.gravity * -glidePercentage;
            // Drag opposes velocity, so forward speed levels off where thrust equals drag: 10 /
            // 1.5 is about 6.7 with the defaults.
            Vector3 resistenceForce = physics.velocity * -airResistance;

            physics.AddForce(forwardForce + glidingForce + resistenceForce);

            if (currentPlayer.IsCharging())
            {
                physics.AddForce(chargingForce);
            }

            UpdateRotation();
            UpdateForces();
        }
        else
        {
            DetachSelf(true);
        }
    }
    private void UpdateRotation()
    {
        // A damped spring pulls the roll back to zero, applied per step without time scaling.
        // Example: roll 10 at rest gets velocity -20 with springiness 2, and a 0.02 step moves the
        // roll to 9.6.
        rotationalVelocity += ((-currentZRotation * rotationSpringyness) - (rotationalVelocity * rotationalDamping));
        currentZRotation += rotationalVelocity * Time.fixedDeltaTime;
        Quaternion newRotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, currentZRotation);

        physics.MoveRotation(newRotation);
    }
    private void UpdateForces()
    {
        // A horizontal swipe pushes sideways; vertical input is clamped to [-1, 0], so swipes only
        // push downward.
        Vector3 newForce = new Vector3(playerInput.x, Mathf.Clamp(playerInput.y, -1, 0), 0);
        newForce *= swipeForceMultiplier * Time.deltaTime;
        // Caps the vertical swipe force just under the gravity left after lift: 9.81 × 0.3 − 0.2
        // is about 2.74 with the defaults.
        if (newForce.y > (Physics.gravity * -1).y - ((Physics.gravity * -1).y * glidePercentage))
        {
            newForce.y = (Physics.gravity * -1).y - ((Physics.gravity * -1).y * glidePercentage) - 0.2f;
        }

        physics.AddForce(newForce);

        currentZRotation -= playerInput.x * rotationSwipeMultiplier;
    }

    private bool GroundCheck()
    {
        GroundStatus ground = PhysicsUtilities.CheckGroundedAtPosition(transform.position, 1.0f);

        return ground.grounded;
    }
    private void OnTriggerEnter(Collider other)
    {
        // Needs a player-layer collider with a RollingMovement, while no player rides and the
        // glider has never been left.
        if(canAttach && !currentPlayer && BinaryUtility.IsLayerOn(GameObjectUtilities.GetPlayerMask(), other.gameObject.layer))
        {
            RollingMovement rollingMovement = other.gameObject.GetComponent<RollingMovement>();

            if(rollingMovement)
            {
                AttachSelf(rollingMovement);
            }
        }
    }

    private void CheckAchievement()
    {
        MountInfo glider = PlayerProfileHandler.GetMountUnlockProfile().GetEquippedMount(MountTypes.Glider);
        // Runs on every detach, break or bail-out alike, so ending a ride on the glider equipped
        // with this key unlocks the achievement.
        if (glider.nameLocalizationKey == "MN_CropDuster")
        {
            AchievementHandler.UnlockAchievement(AchievementTypes.BailOutAirborne);
        }
    }
}
