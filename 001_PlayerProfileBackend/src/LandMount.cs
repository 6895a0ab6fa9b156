/*
 * Cart the player drives after touching its trigger. Attaching moves part of the player's speed
 * into the cart and turns on obstacle resistance in the player's collision handler. Each physics
 * step probes the ground, drives the tire effects and burns fuel. It breaks the cart on a wall
 * ahead or ground overhead. When grounded, it applies thrust, drag and sideways tire grip while
 * steering turns the cart toward the swipe. Detaching pops the player upward and either destroys
 * the cart or lets it coast until a timed destruction that re-boarding cancels.
 */
using UnityEngine;

public class LandMount : MountBase
{
    /// <summary>
    /// Fraction of the ride left, drained at 1 / timeToRideCart per second, so 10 seconds with the
    /// default.
    /// </summary>
    public float fuelPercentage = 1;
    [SerializeField] private float exitForce = 5;
    [SerializeField] private float airResistance = 0.25f;
    [SerializeField] private float tireResistance = 1f;
    [SerializeField] private float acceleration = 20;
    [SerializeField] private float entranceForceMultiplier = 0.2f;
    [SerializeField] private float timeToRideCart = 10;
    [SerializeField] private float turnSpeed = 5;
    [SerializeField] private ParticleSystem[] tireEffects;

    [SerializeField] private float timeToKillAfterAbandonment = 3;

    [SerializeField] private SoundEffect carEnter;
    [SerializeField] private SoundEffect carRoll;
    [SerializeField] private SoundEffect carExit;
    [SerializeField] private SoundEffect carBreak;
    [SerializeField] private SoundEffect breakWarning;

    private const float minTimeBetweenExitAndReEntry = 0.5f;
    private float timeMountExited = 0;
    private RollingMovement currentPlayer;
    private GroundStatus ground;
    private float objectHeight;
    private float fuelAudioWarningPoint = 0.4f;
    private bool isLowFuelWarning;
    private LayerMask wallMask;
    private float objectLength;
    private CharacterCollisionHandler collisionHandler;

    protected override void Awake()
    {
        base.Awake();
        Collider collider = GetComponent<Collider>();
        // Bounds are cached once for ray lengths: height for the ground probe and overhead check,
        // length for the wall check.
        objectHeight = collider.bounds.size.y;
        objectLength = collider.bounds.size.z;

        wallMask = LayerMask.GetMask("Wall");

        // Centre of mass is lowered half a unit, which makes the cart harder to roll over.
        physics.centerOfMass = Vector3.down * 0.5f;
    }
    public override void AttachSelf(RollingMovement rollingMovement)
    {
        // Ignores attach attempts within 0.5 seconds of the last exit, measured from
        // timeMountExited.
        if (Time.time - timeMountExited < minTimeBetweenExitAndReEntry)
        {
            return;
        }

        AudioManager.PlaySound(carEnter, gameObject.transform);
        AudioManager.PlaySound(carRoll, gameObject.transform);

        base.AttachSelf(rollingMovement);

        // Stops the timed destruction queued when the cart was abandoned, so a re-boarded cart
        // survives.
        CancelInvoke("SelfDestruct");

        FollowPlayerCamera.ShakePlayerCamera(0.5f);

        TimescaleManager.SloMoPunch(0.01f);

        transform.rotation = Quaternion.LookRotation(Vector3.forward);
        currentPlayer = rollingMovement;
        rollingMovement.AttachMount(this);
        physics.isKinematic = false;

        collisionHandler = currentPlayer.GetComponent<CharacterCollisionHandler>();
        if (collisionHandler)
        {
            collisionHandler.TurnOnResistObstacles();
        }

        Rigidbody rb = rollingMovement.GetComponent<Rigidbody>();
        // Multiplying by mass turns the impulse into a speed change: a player moving at 15 adds 15
        // × 0.2 = 3 along the cart's forward.
        physics.AddForce(transform.forward * rb.velocity.magnitude * entranceForceMultiplier * physics.mass, ForceMode.Impulse);
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
    }
    public override void DetachSelf(bool destroyMount)
    {
        base.DetachSelf(destroyMount);
        if (currentPlayer)
        {
            AudioManager.StopSound(carRoll, gameObject.transform);
            currentPlayer.DetachMount();
            currentPlayer.GetComponent<Rigidbody>().AddForce(Vector3.up * exitForce, ForceMode.Impulse);
            timeMountExited = Time.time;

            currentPlayer = null;

            if (collisionHandler)
            {
                collisionHandler.TurnOffResistObstacles();
                collisionHandler = null;
            }

            if (destroyMount)
            {
                AudioManager.StopSound(breakWarning, gameObject.transform);
                AudioManager.PlaySound(carBreak, gameObject.transform);
                SelfDestruct();
            }
            else
            {
                AudioManager.PlaySound(carExit, gameObject.transform);
                // Abandoned carts destroy themselves after timeToKillAfterAbandonment seconds
                // unless re-boarded first.
                Invoke("SelfDestruct", timeToKillAfterAbandonment);
                // A forward push of exitForce in velocity terms, then an impulse equal to the
                // velocity vector, which adds the velocity divided by the mass.
                physics.AddForce(transform.forward * exitForce * physics.mass, ForceMode.Impulse);
                physics.AddForce(physics.velocity, ForceMode.Impulse);
            }
        }
    }

    private void CheckForBreak()
    {
        Debug.DrawRay(transform.position, transform.forward * objectLength, Color.red);
        Debug.DrawRay(transform.position, transform.up * objectHeight, Color.red);
        // The wall ray reaches half a unit past the cart's length. The overhead ray of the cart's
        // height against the ground mask catches ground above, such as when the cart is upside
        // down.
        if (Physics.Raycast(transform.position, transform.forward, objectLength + 0.5f, wallMask))
        {
            JuiceEffects.TriggerBasicHitEffects();
            DetachSelf(true);
        }
        else if (Physics.Raycast(transform.position, transform.up, objectHeight, PhysicsUtilities.GetGroundCheckMask()))
        {
            JuiceEffects.TriggerBasicHitEffects();
            DetachSelf(true);
        }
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
                isLowFuelWarning = !isLowFuelWarning;
            }
        }
    }
    public override void MountPhysicsUpdate()
    {
        GroundCheck();
        UpdateTireEffects();
        // Ground and tire effects are updated before the fuel test, so they still run on the step
        // that ends the ride.
        fuelPercentage -= ((1.0f / timeToRideCart) * Time.deltaTime);
        if (fuelPercentage > 0)
        {
            CheckForBreak();
            // CheckForBreak may have detached the player, in which case no driving forces are
            // applied this step.
            if (!currentPlayer)
            {
                return;
            }

            Vector3 groundUp = Vector3.up;
            if (ground.grounded)
            {
                groundUp = ground.groundNormal;
            }

            Vector3 newForward = transform.forward;

            // 0 when moving straight along the cart's forward, 1 when moving purely sideways.
            float percentMovingSideways = Mathf.Abs(Vector3.Dot(physics.velocity.normalized, transform.right));

            Vector3 tireResistanceForce = -physics.velocity.normalized * percentMovingSideways * tireResistance;

            Debug.DrawRay(transform.position, tireResistanceForce, Color.green);
            Debug.DrawRay(transform.position, physics.velocity, Color.cyan);

            if (playerInput.sqrMagnitude > 0)
            {
                newForward = Vector3.forward + (Vector3.right * playerInput.x);
            }

            Vector3 newRight = Vector3.Cross(newForward, Vector3.up);
            newForward = Vector3.Cross(groundUp, newRight);

            if (ground.grounded)
            {
                // Grounded drive force: thrust, drag, a push of 1 along the cart's down, grip, and
                // extra thrust scaled by sideways motion, so fully sideways motion doubles thrust
                // from 20 to 40.
                physics.AddForce(transform.forward * acceleration - physics.velocity * airResistance + transform.up * -1f + tireResistanceForce + transform.forward * acceleration * percentMovingSideways);
            }

            if (playerInput.sqrMagnitude > 0)
            {
                // Swipe x is clamped to ±0.5 and y to [0, 1] in world space. Input (1, 1) aims
                // about 27° right, and with turnSpeed 5, a 0.02 step and an input magnitude of
                // about 1.41, each step covers about 14% of the turn.
                Vector3 steerDirection = new Vector3(Mathf.Clamp(playerInput.x, -0.5f, 0.5f), 0, Mathf.Clamp01(playerInput.y));
                Quaternion newQuat = Quaternion.LookRotation(steerDirection, transform.up);
                Quaternion newLerpQuat = Quaternion.Lerp(transform.rotation, newQuat, turnSpeed * Time.fixedDeltaTime * playerInput.magnitude);

                physics.MoveRotation(newLerpQuat);
            }
        }
        else
        {
            DetachSelf(true);
        }
    }
    private void UpdateTireEffects()
    {
        if (ground.grounded && tireEffects != null && tireEffects.Length > 0)
        {
            for (int i = 0; i < tireEffects.Length; i++)
            {
                if (!tireEffects[i].isPlaying)
                {
                    tireEffects[i].Play();
                }
            }
        }
        else
        {
            for (int i = 0; i < tireEffects.Length; i++)
            {
                if (tireEffects[i].isPlaying)
                {
                    tireEffects[i].Stop();
                }
            }
        }
    }
    private void GroundCheck()
    {
        // Grounded means ground within half the cart's height below its position.
        ground = PhysicsUtilities.CheckGroundedAtPosition(transform.position, objectHeight / 2);
        Debug.DrawRay(transform.position, Vector3.down * (objectHeight / 2), Color.red);
    }

    public override void PlayerActionRelease()
    {
        if (currentPlayer.IsCharging())
        {
            DetachSelf(false);
        }
        base.PlayerActionRelease();
    }
    public override void ApplyImpulse(Vector3 impluse)
    {
        // Scaling by mass makes the argument a velocity change, whatever the cart's mass.
        physics.AddForce(impluse * physics.mass, ForceMode.Impulse);
    }
    private void OnTriggerEnter(Collider other)
    {
        // There is no one-use flag here: an unridden cart can be boarded again, subject to the
        // re-entry guard.
        if (!currentPlayer && BinaryUtility.IsLayerOn(GameObjectUtilities.GetPlayerMask(), other.gameObject.layer))
        {
            RollingMovement rollingMovement = other.gameObject.GetComponent<RollingMovement>();

            if (rollingMovement)
            {
                AttachSelf(rollingMovement);
            }
        }
    }
}
