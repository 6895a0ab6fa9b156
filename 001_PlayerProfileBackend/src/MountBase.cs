using System.Collections;
using UnityEngine;

/// <summary>
/// The most basic template for mounts. All mounts should be based off this
/// </summary>
public abstract class MountBase : MonoBehaviour
{
    /// <summary>
    /// Generic mount event delegate
    /// </summary>
    public delegate void MountAction();

    /// <summary>
    /// Static events fire for every mount, so subscribers hear about any mount, not one instance.
    /// </summary>
    public static event MountAction OnAnyMountEntered;

    public static event MountAction OnAnyMountExited;

    public event MountAction OnMounted;

    /// <summary>
    /// Particle system to spawn when mount breaks, all mounts should
    /// be destroyable
    /// </summary>
    [SerializeField]
    private ParticleSystem breakParticlesPrefab;

    /// <summary>
    /// Joystick input
    /// </summary>
    protected Vector2 playerInput;

    /// <summary>
    /// Joystick anchor position normalized to the current screen resolution
    /// </summary>
    private Vector2 joystickAnchorPosition;

    /// <summary>
    /// The radius the joystick is allowed to exist within
    /// </summary>
    private const float joystickRadius = 0.2f;

    /// <summary>
    /// The position the player is parented to when mounted
    /// </summary>
    [SerializeField]
    protected Transform playerMountPosition;

    /// <summary>
    /// The physics object of mount and player
    /// </summary>
    protected Rigidbody physics;

    /// <summary>
    /// All movement and charge mechanics go here
    /// </summary>
    public abstract void MountPhysicsUpdate();

    /// <summary>
    /// Rate at which input falls back to zero while
    /// the screen is not touched
    /// </summary>
    [SerializeField]
    private float joystickFalloff = 3f;

    /// <summary>
    /// Called when the player mounts, raises the mount events and
    /// resets the joystick anchor
    /// </summary>
    /// <param name="rollingMovement">The players movement class</param>
    public virtual void AttachSelf(RollingMovement rollingMovement)
    {
        if (OnMounted != null)
        {
            OnMounted();
        }

        if (OnAnyMountEntered != null)
        {
            OnAnyMountEntered();
        }

        // Anchoring at the current touch means input starts at zero instead of jumping to wherever
        // the finger already is.
        joystickAnchorPosition = GetScreenNormailizedTouchPosition();

        //Remove pick up animation script if player mounts
        if (gameObject.GetComponent<PickUpAnimator>() != null)
            Destroy(gameObject.GetComponent<PickUpAnimator>());

        StartCoroutine(DisableShine());
    }

    /// <summary>
    /// Runs LerpShine every 0.1 seconds for 3 seconds, roughly 30 calls, then stops it.
    /// </summary>
    private IEnumerator DisableShine()
    {
        InvokeRepeating("LerpShine", 0, 0.1f);
        yield return new WaitForSeconds(3.0f);
        CancelInvoke("LerpShine");
    }

    private void LerpShine()
    {
        // Reading r.material makes a per-renderer material instance, so only this mount's shine
        // fades.
        foreach (Renderer r in gameObject.GetComponentsInChildren<Renderer>())
        {
            if (r.material.HasProperty("_ShinePower"))
            {
                // Uses Time.deltaTime although it runs on a 0.1 second repeat, so each step's size
                // follows the frame time at the moment of the call.
                float newPower = Mathf.Lerp(r.material.GetFloat("_ShinePower"), 0.0f, Time.deltaTime * 7f);
                r.material.SetFloat("_ShinePower", newPower);
            }
        }
    }

    /// <summary>
    /// Called when the player leaves the mount
    /// </summary>
    public virtual void DetachSelf(bool destroyMount)
    {
        if (OnAnyMountExited != null)
            OnAnyMountExited();
    }

    /// <summary>
    /// Spawn a destroyed prefab, all mounts should be able to self destruct
    /// </summary>
    protected void SelfDestruct()
    {
        // Needs breakParticlesPrefab assigned in the inspector.
        Instantiate(breakParticlesPrefab, transform.position, transform.rotation);
        Destroy(gameObject);
    }

    /// <summary>
    /// Updates mount input
    /// </summary>
    public virtual void MountUpdate()
    {
        // Positions are in 0 to 1 screen units, so the joystick radius is a fraction of screen
        // width and height separately.
        Vector2 touchPosition = GetScreenNormailizedTouchPosition();

        if (InputHandler.IsFirstTouch())
        {
            ResetJoystickAnchor(touchPosition);
        }
        else if (InputHandler.IsTouching())
        {
            Vector2 toTouchPosition = touchPosition - joystickAnchorPosition;
            var toTouchPositionMagnitude = toTouchPosition.magnitude;

            // When the finger goes past the radius the anchor is dragged after it, keeping it
            // exactly joystickRadius away. Example: anchor (0.5, 0.5), touch (0.9, 0.5) moves the
            // anchor to (0.7, 0.5).
            if (toTouchPositionMagnitude > joystickRadius)
            {
                joystickAnchorPosition = touchPosition - toTouchPosition.normalized * joystickRadius;
            }

            // Uses the distance measured before the anchor moved, so magnitude can exceed 1 on the
            // frame the finger passes the radius; later frames stay within 1.
            playerInput = toTouchPosition / joystickRadius;
        }
        else
        {
            // With no touch input decays toward zero; at falloff 3 and 60 fps about 5% is removed
            // per frame.
            playerInput = Vector2.Lerp(playerInput, Vector2.zero, Time.deltaTime * joystickFalloff);
        }

        Debug.DrawRay(new Vector3(joystickAnchorPosition.x * Screen.width, joystickAnchorPosition.y * Screen.height, 0), new Vector3(playerInput.x * Screen.width, playerInput.y * Screen.height, 0f), Color.magenta);
    }

    /// <summary>
    /// Called when the player releases the screen and actions were performed
    /// </summary>
    public virtual void PlayerActionRelease()
    {
    }

    /// <summary>
    /// Called when the player releases but did not have enough health to start an action
    /// </summary>
    public virtual void PlayerActionCancel()
    {
    }

    /// <summary>
    /// Reinitilizes joystick dynamic position
    /// </summary>
    /// <param name="touchPosition">Normalized touch position</param>
    private void ResetJoystickAnchor(Vector2 touchPosition)
    {
        joystickAnchorPosition = touchPosition;
    }

    /// <summary>
    /// Returns the current touch position normalized from (0 -> 1)
    /// </summary>
    /// <returns>Normalized touch position</returns>
    private Vector2 GetScreenNormailizedTouchPosition()
    {
        // Divides by Screen.width and Screen.height, so a nonzero result always lies in 0 to 1 for
        // on-screen touches.
        Vector2 touchPostion = InputHandler.GetTouchPosition();
        touchPostion.x /= Screen.width;
        touchPostion.y /= Screen.height;

        return touchPostion;
    }

    /// <summary>
    /// Applies an instantaneous impulse to the mount
    /// </summary>
    /// <param name="impluse">The instantaneous change in velocity</param>
    public virtual void ApplyImpulse(Vector3 impluse)
    {
        physics.AddForce(impluse, ForceMode.Impulse);
    }

    /// <summary>
    /// Applys a continuous force to the mount
    /// (think flame thrower)
    /// </summary>
    /// <param name="force">Force to be applied</param>
    public virtual void ApplyGradualForce(Vector3 force)
    {
        physics.AddForce(force);
    }

    /// <summary>
    /// Sets the velocity to a specific value
    /// </summary>
    /// <param name="velocity">New velocity</param>
    public virtual void HardSetVelocity(Vector3 velocity)
    {
        physics.velocity = velocity;
    }

    /// <summary>
    /// Returns the mounts current velocity
    /// </summary>
    /// <returns>The Velocity</returns>
    public Vector3 GetVelocity()
    {
        return physics.velocity;
    }

    /// <summary>
    /// Returns the current mass of the character/mount
    /// </summary>
    /// <returns>The mass</returns>
    public float GetMass()
    {
        return physics.mass;
    }

    /// <summary>
    /// Returns the world position of the player mount destination
    /// </summary>
    /// <returns>The world position vec3</returns>
    public Vector3 GetMountPosition()
    {
        return playerMountPosition.position;
    }

    /// <summary>
    /// Requires a Rigidbody on the same object. The mount starts kinematic so it does not move
    /// until something changes that.
    /// </summary>
    protected virtual void Awake()
    {
        physics = GetComponent<Rigidbody>();
        physics.isKinematic = true;
    }
}
