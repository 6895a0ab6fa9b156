/*
 * Moves a rolling rigidbody character from player input, handing forces, velocity and mass over to
 * the current mount while one is attached. FixedUpdate refreshes speed, grounded state, mount
 * physics and wall-stick state in that order, then applies the character's own forces only when
 * unmounted. Holding input charges a jump fraction; releasing fires a jump impulse lerped by that
 * fraction and raises OnJumped, and cancelling clears the charge. Charging also adds forward and
 * downward pushes and allows sticking to walls. InitializeMovement must supply the MovementConfig
 * before Start, which reads it.
 */
using UnityEngine;

public class RollingMovement : MonoBehaviour
{
    public delegate void OnJumpAction(float jumpPercentage);
    public event OnJumpAction OnJumped;

    /// <summary>
    /// LaunchSelf ignores calls made within 0.1 s of the last accepted launch.
    /// </summary>
    private const float minTimeBetweenLaunches = 0.1f;

    private Rigidbody physics;
    private GroundStatus ground;
    /// <summary>
    /// True only on the physics step where ground contact begins.
    /// </summary>
    private bool isHittingGroundThisFrame;
    private WallStickStatus wallStick;
    private LayerMask wallStickMask;
    private float physicsCastDistance;
    /// <summary>
    /// Charge fraction from 0 to 1 that lerps between the minimum and maximum jump force.
    /// </summary>
    private float jumpPercentage;
    private float timeOfLastJump;
    private float currentSpeed;
    private bool physicsEnabled = true;
    private bool isCharging;
    private bool isAtSpeedLinesSpeed;
    private float timeOfLastLaunch;
    /// <summary>
    /// Eased toward a target each physics step by the backwards check, so push-back builds up
    /// gradually.
    /// </summary>
    private float currentPushBackForce;

    private MovementConfig movement;
    private CharacterHealth characterHealth;
    /// <summary>
    /// The mount reference routes physics calls; the separate isInMount flag below is only set by
    /// SetMountedStatus and reported by IsInMount.
    /// </summary>
    private MountBase currentMount;
    private bool isInMount;

    /// <summary>
    /// Must run before Start and the first physics step, both of which read the config.
    /// </summary>
    public void InitializeMovement(MovementConfig configData)
    {
        movement = configData;
    }

    private void Awake()
    {
        SphereCollider col = GetComponent<SphereCollider>();
        if (col)
        {
            // Casts reach 0.25 past the sphere's surface, so radius 0.5 gives 0.75. Without a
            // collider the distance stays 0.
            physicsCastDistance = col.radius + 0.25f;
        }
        else
        {
            Debug.LogWarning("No Sphere Collider on " + gameObject.name);
        }

        physics = GetComponent<Rigidbody>();
        characterHealth = GetComponent<CharacterHealth>();

        // The wall-stick raycasts hit only the Ground and Wall layers.
        wallStickMask = LayerMask.GetMask(new string[] { "Ground", "Wall" });

        CharacterCollisionHandler.AddCollisionHandlerIfThereIsntOne(gameObject);
    }

    private void Start()
    {
        physics.maxAngularVelocity = movement.maxAngularVelocity;
    }

    private void Update()
    {
        // Each frame, the character is snapped to the mount pose before the mount runs its own
        // update.
        MountedPositionUpdate();
        if (currentMount)
        {
            currentMount.MountUpdate();
        }
    }

    private void FixedUpdate()
    {
        // With physics off, even the ground check is skipped, so the ground status keeps its last
        // value.
        if (!physicsEnabled)
            return;

        // Speed is measured before the sustain force and swipes read it, and the ground check runs
        // before wall stick and player physics read the ground state.
        SpeedCheck();

        CheckGrounded();

        MountPhysicsUpdate();
        WallStickUpdate();

        if (!currentMount)
        {
            PlayerPhysicsUpdate();
        }
    }

    private void PlayerPhysicsUpdate()
    {
        // Drag is proportional to velocity. For example, velocity (0,0,20) with air resistance 0.1
        // gives a force of (0,0,-2), and charging scales the resistance by its multiplier.
        float airResistance = movement.airResistance;
        if (isCharging)
        {
            airResistance *= movement.chargeAirResistanceMultiplier;
            AddChargeForces();
            // While charging, the step that lands adds an impulse along the current direction of
            // travel.
            if (isHittingGroundThisFrame)
            {
                physics.AddForce(physics.velocity.normalized * movement.chargeGroundHitForce, ForceMode.Impulse);
            }
        }

        physics.AddForce(-physics.velocity * airResistance);

        if (ground.grounded)
        {
            AddSpeedSustainForce();
            AddAdditionalGroundGravity();
        }

        // The backwards push-back runs on every unmounted step, whether grounded or airborne.
        CheckForPlayerMovingBackwards();
    }

    #region Physics Enabled

    public void DisablePhysics()
    {
        // Kinematic mode stops the body reacting to forces, and the flag stops FixedUpdate's own
        // work.
        physics.isKinematic = true;
        physicsEnabled = false;
    }

    public void EnablePhysics()
    {
        physics.isKinematic = false;
        physicsEnabled = true;
    }

    public void ZeroOutVelocity()
    {
        physics.velocity = Vector3.zero;
        physics.angularVelocity = Vector3.zero;
    }

    #endregion

    #region Physics Actions

    public void ApplyFrictionImpluse(float velocityMultiplier)
    {
        // The impulse is divided by mass, so only at mass 1 does a multiplier of 0.5 remove half
        // the velocity.
        physics.AddForce(physics.velocity * -velocityMultiplier, ForceMode.Impulse);
    }

    public void ApplyImpluse(Vector3 impluse)
    {
        if (!currentMount)
        {
            physics.AddForce(impluse, ForceMode.Impulse);
        }
        else
        {
            currentMount.ApplyImpulse(impluse);
        }
    }

    public void LaunchSelf(Vector3 upVector, float upwardStrength, float forwardStrength)
    {
        if (Time.time - timeOfLastLaunch > minTimeBetweenLaunches)
        {
            // The extra upward term uses the absolute vertical speed. At mass 1 a fall at -5 is
            // cancelled, but a rise at +5 doubles.
            ApplyImpluse(upVector * upwardStrength + Vector3.forward * forwardStrength + Vector3.up * Mathf.Abs(GetVelocity().y));
            timeOfLastLaunch = Time.time;
        }
    }

    public void HardSetVelocity(Vector3 velocity)
    {
        if (!currentMount)
        {
            physics.velocity = velocity;
        }
        else
        {
            currentMount.HardSetVelocity(velocity);
        }
    }

    public void ApplyGradualForce(Vector3 force)
    {
        if (!currentMount)
        {
            physics.AddForce(force);
        }
        else
        {
            currentMount.ApplyGradualForce(force);
        }
    }

    #endregion

    #region External Player Actions

    public void PlayerSwipe(Vector2 swipeInput, float gestureTime)
    {
        // Swipes are ignored while mounted, while charging, or for zero input.
        if (!currentMount && !isCharging && swipeInput.sqrMagnitude > 0)
        {
            float torqueMultiplier = movement.swipeTorqueMultiplier;
            float forceMultiplier = movement.swipeForceMultiplier;

            // Gestures held longer than 0.25 s use a fifth of the torque and force.
            if (gestureTime > 0.25f)
            {
                torqueMultiplier *= 0.2f;
                forceMultiplier *= 0.2f;
            }

            if (!ground.grounded)
            {
                forceMultiplier += movement.additionalInAirSwipeForce;
            }

            physics.AddTorque(new Vector3(swipeInput.y, 0, -swipeInput.x) * torqueMultiplier * Time.deltaTime);

            Vector3 sidewaysAdjustment = new Vector3(swipeInput.x, 0, swipeInput.y) * forceMultiplier * Time.deltaTime;
            // Above max speed, the part of the swipe along the velocity is cut by the dot product.
            // A swipe straight along the motion adds nothing, while a perpendicular one keeps its
            // full force, so it steers without speeding up.
            if (currentSpeed > movement.maxSpeed)
            {
                sidewaysAdjustment *= 1 - Mathf.Clamp01(Vector3.Dot(sidewaysAdjustment.normalized, physics.velocity.normalized));
            }

            physics.AddForce(sidewaysAdjustment);
        }
    }

    public void PlayerActionHold()
    {
        ChargeJump();
    }

    public void PlayerActionRelease()
    {
        // The mount gets the release first, then the jump is still applied to the character's own
        // rigidbody.
        if (currentMount)
        {
            currentMount.PlayerActionRelease();
        }
        Jump();
    }

    public void PlayerActionCancel()
    {
        if (currentMount)
        {
            currentMount.PlayerActionCancel();
        }
        ResetJumpCharge();
    }

    #endregion

    #region Player Actions

    private void ChargeJump()
    {
        isCharging = true;
        // For example, with a full charge time of 2 s, holding for 1 s gives 0.5; the value stops
        // at 1.
        jumpPercentage += (1f / movement.fullJumpChargeTime) * Time.deltaTime;
        jumpPercentage = Mathf.Clamp01(jumpPercentage);
    }

    private void ResetJumpCharge()
    {
        jumpPercentage = 0;
        isCharging = false;
    }

    private void Jump()
    {
        // Jumps inside the minimum interval are skipped, but the charge is still reset below.
        if (Time.time - timeOfLastJump > movement.minTimeBetweenJumps)
        {
            Vector3 forceToApply = Vector3.Lerp(movement.minJumpForce, movement.maxJumpForce, jumpPercentage);
            physics.AddForce(forceToApply, ForceMode.Impulse);
            timeOfLastJump = Time.time;

            if (OnJumped != null)
            {
                OnJumped.Invoke(jumpPercentage);
            }
        }

        ResetJumpCharge();
    }

    #endregion

    #region Ground Check

    private void CheckGrounded()
    {
        bool wasGroundedBeforeCheck = ground.grounded;
        ground = PhysicsUtilities.CheckGroundedAtPosition(transform.position, physicsCastDistance);

        // True only on the transition from airborne to grounded.
        if (ground.grounded && !wasGroundedBeforeCheck)
        {
            isHittingGroundThisFrame = true;
        }
        else
        {
            isHittingGroundThisFrame = false;
        }
    }

    #endregion

    #region Mounted

    private void MountedPositionUpdate()
    {
        if (currentMount)
        {
            // Both the transform and the rigidbody pose are set, so the two agree on the mount's
            // position.
            transform.position = currentMount.GetMountPosition();
            physics.rotation = currentMount.transform.rotation;
            physics.position = currentMount.GetMountPosition();
        }
    }

    private void MountPhysicsUpdate()
    {
        if (currentMount)
        {
            // Zeroing velocity each step keeps the body from drifting away from the mount pose.
            physics.velocity = Vector3.zero;
            currentMount.MountPhysicsUpdate();
        }
    }

    #endregion

    #region Wall Stick

    private void WallStickUpdate()
    {
        WallStickStatus prevStatus = wallStick;

        // Wall stick is rebuilt each step and defaults to not riding, so landing, mounting or
        // releasing the charge ends it.
        WallStickStatus newStatus = new WallStickStatus();

        //Check Wallstick
        if (!ground.grounded && !currentMount && isCharging)
        {
            newStatus = WallStickCheck();
        }

        //Apply Wallstick Forces
        if (newStatus.isWallRiding)
        {
            Debug.DrawRay(newStatus.hitPoint, newStatus.wallNormal * 5, Color.green);
            FollowPlayerCamera.SetMinimumShakeForFrame(0.05f);
            // Pushes against gravity in proportion to wallStickGlide while riding.
            physics.AddForce(Physics.gravity * -movement.wallStickGlide);
        }
        else if (prevStatus.isWallRiding)
        {
            // On the first step after a ride ends, the last wall normal gives a push-off impulse.
            physics.AddForce(prevStatus.wallNormal * movement.wallPushOffForce, ForceMode.Impulse);
        }

        wallStick = newStatus;
    }

    #endregion

    #region Backwards Check

    private void CheckForPlayerMovingBackwards()
    {
        // Moving back faster than 3 per second ramps the force toward 500 at 100 per second, from
        // 1 to 500 in about 5 s. Otherwise it eases back to 1, which is still applied as a small
        // forward push.
        if (GetVelocity().z < -3)
        {
            currentPushBackForce = Mathf.MoveTowards(currentPushBackForce, 500, 100 * Time.fixedDeltaTime);
            currentPushBackForce = Mathf.Clamp(currentPushBackForce, 0, 500);
            ApplyGradualForce(Vector3.forward * currentPushBackForce);
        }
        else
        {
            currentPushBackForce = Mathf.MoveTowards(currentPushBackForce, 1, 100 * Time.fixedDeltaTime);
            ApplyGradualForce(Vector3.forward * currentPushBackForce);
        }

    }
    #endregion

    public void AttachMount(MountBase mount)
    {
        currentMount = mount;
    }

    public void DetachMount()
    {
        if (currentMount)
        {
            // The character takes over the mount's rigidbody velocity, so motion carries on after
            // detaching.
            physics.velocity = currentMount.GetComponent<Rigidbody>().velocity;
            currentMount = null;
        }
    }

    public void SetMountedStatus(bool mountedStatus)
    {
        isInMount = mountedStatus;
    }

    public WallStickStatus GetWallStickData()
    {
        return wallStick;
    }

    private void SpeedCheck()
    {
        if (!currentMount)
        {
            currentSpeed = physics.velocity.magnitude;
            isAtSpeedLinesSpeed = currentSpeed > movement.speedLinesSpeed;
        }
        else
        {
            currentSpeed = currentMount.GetVelocity().magnitude;
            isAtSpeedLinesSpeed = currentSpeed > movement.speedLinesSpeed;
        }
    }

    private void AddSpeedSustainForce()
    {
        // The sustain push applies only between speed-lines speed and max speed.
        if (isAtSpeedLinesSpeed && currentSpeed < movement.maxSpeed)
        {
            Vector3 currentVelocity = physics.velocity;
            // The two cross products give the direction of travel within the ground plane. For
            // example, n = (0,1,0) and v = (0,-1,10) give v × n = (-10,0,0), then n × that =
            // (0,0,10), which normalizes to forward.
            Vector3 currentVelocityXAxis = Vector3.Cross(currentVelocity, ground.groundNormal);
            Vector3 sustainForceVector = Vector3.Cross(ground.groundNormal, currentVelocityXAxis).normalized;
            physics.AddForce(sustainForceVector * movement.additionalSpeedSustainAcceleration);
        }
    }

    private void AddAdditionalGroundGravity()
    {
        Vector3 gravity = Vector3.down;
        if (ground.grounded)
        {
            gravity = ground.groundNormal * -1;
        }
        // Applying the force one unit above the centre adds a torque whenever it is not parallel
        // to world up.
        physics.AddForceAtPosition(gravity * movement.additionalGroundedGravity, transform.position + Vector3.up);
    }

    private void AddChargeForces()
    {
        // The charge pushes into the ground when grounded, into the wall when riding, otherwise
        // straight down.
        Vector3 gravity = Vector3.down;
        if (ground.grounded)
        {
            gravity = ground.groundNormal * -1;
        }
        else if (wallStick.isWallRiding)
        {
            gravity = wallStick.wallNormal * -1;
        }

        Vector3 forwardVector = Vector3.forward;
        if (GetVelocity() != Vector3.zero)
        {
            forwardVector = GetVelocity().normalized;
            // The direction shrinks as it points upward: straight up gives 0, while horizontal or
            // downward keeps its full length because the dot is clamped at 0.
            float adjustment = 1 - Mathf.Clamp01(Vector3.Dot(forwardVector, Vector3.up));
            forwardVector *= adjustment;
        }

        physics.AddForce(forwardVector * movement.chargeForwardForce + gravity * movement.chargeDownwardForce);
    }

    private WallStickStatus WallStickCheck()
    {
        WallStickStatus status = new WallStickStatus();
        RaycastHit hit;

        // The left ray is cast only if the right one misses, so the hit data comes from whichever
        // succeeded.
        if (Physics.Raycast(transform.position, Vector3.right, out hit, physicsCastDistance, wallStickMask) || Physics.Raycast(transform.position, Vector3.left, out hit, physicsCastDistance, wallStickMask))
        {
            status.isWallRiding = true;
            status.wallNormal = hit.normal;
            status.hitPoint = hit.point;
        }
        else
        {
            status.isWallRiding = false;
        }

        return status;
    }

    public bool IsAtSpeedLinesSpeed()
    {
        return isAtSpeedLinesSpeed;
    }

    public float GetNormalizedSpeed()
    {
        // A value of 1 means at or above speed-lines speed.
        return Mathf.Clamp01(GetVelocity().magnitude / movement.speedLinesSpeed);
    }

    public GroundStatus GetGroundStatus()
    {
        return ground;
    }

    public bool HasVehicleReference()
    {
        // This checks the mount reference, not the isInMount flag.
        return currentMount != null;
    }

    public bool IsInMount()
    {
        return isInMount;
    }

    public Vector3 GetVelocity()
    {
        if (!currentMount)
        {
            return physics.velocity;
        }
        else
        {
            return currentMount.GetVelocity();
        }
    }

    public float GetMass()
    {
        if (!currentMount)
        {
            return physics.mass;
        }
        else
        {
            return currentMount.GetMass();
        }
    }

    public bool IsCharging()
    {
        return isCharging;
    }

    public CharacterHealthInfo GetHealthInfo()
    {
        return characterHealth.GetCharacterHealthInfo();
    }
}
