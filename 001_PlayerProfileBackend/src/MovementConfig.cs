/*
 * Keeps movement tuning numbers in a ScriptableObject asset that can be created from the editor's
 * Create menu, so several objects can share one set of values and designers can edit them. It has
 * no methods, only public serialized fields and two constants.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Character Data Objects/Movement Config")]
public class MovementConfig : ScriptableObject
{
    /// <summary>
    /// Being const, SWIPE_TIME and SWIPE_INFLUENCE_DECAY are fixed at compile time and not
    /// serialized, so every asset has the same values.
    /// </summary>
    public const float SWIPE_TIME = .25f;
    public const float SWIPE_INFLUENCE_DECAY = .2f;

    [SerializeField] public float swipeTorqueMultiplier;
    [SerializeField] public float swipeForceMultiplier;
    [SerializeField] public float additionalInAirSwipeForce;

    [SerializeField] public Vector3 minJumpForce;
    [SerializeField] public Vector3 maxJumpForce;
    [SerializeField] public float fullJumpChargeTime;
    [SerializeField] public float chargeAirResistanceMultiplier;
    [SerializeField] public float chargeDownwardForce;
    [SerializeField] public float chargeForwardForce;
    [SerializeField] public float chargeGroundHitForce;

    /// <summary>
    /// Range only limits the inspector slider to 0..1; a value assigned from code is not clamped.
    /// </summary>
    [SerializeField] [Range(0f, 1f)] public float wallStickGlide;
    [SerializeField] public float wallPushOffForce;

    [SerializeField] public float maxAngularVelocity;
    [SerializeField] public float maxSpeed;
    [SerializeField] public float additionalSpeedSustainAcceleration;
    [SerializeField] public float speedLinesSpeed;

    [SerializeField] public float airResistance;
    [SerializeField] public float additionalGroundedGravity;
    [SerializeField] public float minTimeBetweenJumps;
}
