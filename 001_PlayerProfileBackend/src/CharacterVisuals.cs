/*
 * Drives the character's visual feedback each frame: collider squish through an optional
 * ColliderDeformer, the outline shader's color and width, charge particles, speed lines, and a
 * ground or wall trail. It also plays one-shot effects for jumps, impacts, swipes, great jumps and
 * death. Effects are instantiated unparented in Start and moved to the character each frame while
 * they play. A small Rolling/Squished state machine follows RollingMovement.IsCharging to start
 * and stop the charge particles. DamageEffect overrides the outline for damageTime seconds, after
 * which the charge or default outline returns.
 */
using UnityEngine;

public class CharacterVisuals : MonoBehaviour
{
    [SerializeField] private GameObject visualObject;
    [SerializeField] private bool lockVisualRotationToVelocity;
    /// <summary>
    /// Offset from the character's position at which the jump effects are placed.
    /// </summary>
    [SerializeField] private Vector3 bottomOffset = Vector3.down * 0.25f;

    // Squish values:
    [Range(0f, 1f)] public float groundSquish = .15f;
    [Range(0f, 1f)] public float wallSquish = .8f;
    [Range(0f, 1f)] public float chargeSquish = .7f;

    // Effects:
    private CharacterEffectsDefinition effectsDef;
    private ParticleSystem trailEffect;
    private ParticleSystem jumpEffect;
    private ParticleSystem jumpEffectSmall;
    private ParticleSystem chargeParticles;
    private ParticleSystem speedTrail;
    private ParticleSystem impactEffect;
    private ParticleSystem greatJumpEffect;
    private GameObject swipeEffectRoot;
    private ParticleSystem swipeEffectParticles;

    // Shader stuffs:
    private Color defaultOutlineColor = Color.black;
    private Color targetColor = Color.black;
    /// <summary>
    /// Outline color while charging, shown at double the default width.
    /// </summary>
    private Color chargeColor = new Color(1f, .45f, .16f);
    private Color damageColor = new Color(0.88f, 0f, 0f);
    /// <summary>
    /// Seconds a damage outline holds before OutlineColorUpdate may replace it.
    /// </summary>
    private float damageTime = 0.7f;
    private int colorToggle = 1;

    #region Member Variables

    // Visual state:
    private enum VisualState
    {
        Rolling,
        Squished
    }

    // Private:
    private VisualState currentState;
    private RollingMovement targetPlayer;
    private Rigidbody physics;
    private ColliderDeformer deformer;
    private float defaultOutlineWidth;
    private Material outlineMat;
    /// <summary>
    /// Last color written to the material; writes are skipped while the target equals it.
    /// </summary>
    private Color currentColor;
    private float targetWidth;
    private float hitTime;

    #endregion

    #region Monobehaviour

    private void OnEnable()
    {
        targetPlayer = GetComponent<RollingMovement>();
        targetPlayer.OnJumped += OnJump;

        CharacterHealth health = GetComponent<CharacterHealth>();
        health.OnPlayerDeath += PlayDeathEffect;

        CharacterCollisionHandler.AddCollisionHandlerIfThereIsntOne(gameObject);
        CharacterCollisionHandler collisionHandler = GetComponent<CharacterCollisionHandler>();
        collisionHandler.OnCollidedWithLevel += OnPlayerImpact;

        // ColliderDeformer is optional; without it, Update skips every squish and fly step.
        if (GetComponent<ColliderDeformer>() != null)
        {
            deformer = GetComponent<ColliderDeformer>();
        }

        PlayerScoreTracker.OnPlayerPerformedTrick += PlayerPerformedTrick;

        PlayerCharacter.OnPlayerSwiped += PlayerSwipe;

        PlayerCharacter.OnPlayerEnteredMarket += OnMarketEnter;
    }

    private void OnDisable()
    {
        if (targetPlayer)
        {
            targetPlayer.OnJumped -= OnJump;
        }

        CharacterHealth health = GetComponent<CharacterHealth>();
        health.OnPlayerDeath -= PlayDeathEffect;

        CharacterCollisionHandler collisionHandler = GetComponent<CharacterCollisionHandler>();
        collisionHandler.OnCollidedWithLevel -= OnPlayerImpact;

        // The outline is edited on a shared material, which every renderer using that material
        // shows, so its starting color and width are restored on disable.
        if (outlineMat)
        {
            outlineMat.SetColor("_OutlineColor", defaultOutlineColor);
            outlineMat.SetFloat("_OutlineWidth", defaultOutlineWidth);
        }

        PlayerScoreTracker.OnPlayerPerformedTrick -= PlayerPerformedTrick;

        PlayerCharacter.OnPlayerSwiped -= PlayerSwipe;

        PlayerCharacter.OnPlayerEnteredMarket -= OnMarketEnter;

        StopAllEffects();
    }

    private void Awake()
    {
        physics = GetComponent<Rigidbody>();
        effectsDef = PlayerCharacter.GetEffectsDefinition();

        // Starting at minus damageTime means the damage window has already elapsed at time zero: 0
        // - (-0.7) = 0.7, which meets damageTime.
        hitTime = -damageTime;
    }

    private void Start()
    {
        // Instances are not parented to the character; Update repositions those that need to
        // follow it.
        trailEffect = Instantiate(effectsDef.trailEffectPrefab);
        jumpEffect = Instantiate(effectsDef.jumpEffectPrefab);
        jumpEffectSmall = Instantiate(effectsDef.jumpEffectSmallPrefab);
        chargeParticles = Instantiate(effectsDef.chargeParticlesPrefab);
        speedTrail = Instantiate(effectsDef.playerSpeedTrailPrefab);
        impactEffect = Instantiate(effectsDef.playerImpactEffect);
        greatJumpEffect = Instantiate(effectsDef.playerGreatJumpEffect);

        swipeEffectRoot = Instantiate(effectsDef.playerSwipeEffect);
        swipeEffectParticles = swipeEffectRoot.GetComponentInChildren<ParticleSystem>();

        // Get the outline material. just look through and see if I can find a shader that has the right properties. not very effiecent, but fuck it:
        Material[] materials = visualObject.GetComponentInChildren<Renderer>().sharedMaterials;
        // The last material with an _OutlineColor property wins, and its values become the
        // defaults restored later.
        foreach (Material material in materials)
        {
            if (material.HasProperty("_OutlineColor"))
            {
                outlineMat = material;
            }
        }

        defaultOutlineColor = outlineMat.GetColor("_OutlineColor");
        defaultOutlineWidth = outlineMat.GetFloat("_OutlineWidth");

        StartRolling();
        
    }

    private void Update()
    {
        if (deformer != null)
        {
            if (!targetPlayer.GetGroundStatus().grounded && targetPlayer.IsCharging() && !targetPlayer.GetWallStickData().isWallRiding
                && !targetPlayer.HasVehicleReference())
            {
                // Angle between world forward and velocity, in radians, scaled by -1.3. Straight
                // up gives 90 degrees, about -2.04, and the lerp toward 1 by a deltaTime of 0.016
                // moves that to about -1.99.
                float lerpAngle = -(Vector3.Angle(Vector3.forward, targetPlayer.GetVelocity().normalized) * Mathf.Deg2Rad) * 1.3f;
                lerpAngle = Mathf.Lerp(lerpAngle, 1.0f, Time.deltaTime);
                deformer.SetFlyStatus(true, lerpAngle);
            }
            else
            {
                deformer.SetFlyStatus(false, 0);
            }

            // Squish priority is ground contact first, using the charge squish while charging,
            // then wall contact. Airborne without charging clears the squish; airborne while
            // charging leaves the last squish, and only the fly status changes.
            if (targetPlayer.GetGroundStatus().grounded)
            {
                if (!targetPlayer.IsCharging())
                {
                    deformer.SendColl(groundSquish, targetPlayer.GetGroundStatus().groundHitPoint, targetPlayer.GetGroundStatus().groundNormal);
                }
                else
                {
                    deformer.SendColl(chargeSquish, targetPlayer.GetGroundStatus().groundHitPoint, targetPlayer.GetGroundStatus().groundNormal);
                }
            }
            else if (targetPlayer.GetWallStickData().isWallRiding)
            {
                deformer.SendColl(wallSquish, targetPlayer.GetWallStickData().hitPoint, targetPlayer.GetWallStickData().wallNormal);
            }
            else if (!targetPlayer.GetGroundStatus().grounded && !targetPlayer.IsCharging())
            {
                deformer.ClearSquish();
            }
        }

        OutlineColorUpdate();

        if (lockVisualRotationToVelocity)
        {
            // A zero velocity is skipped because LookRotation has no direction to face.
            if (targetPlayer.GetVelocity() != Vector3.zero)
            {
                visualObject.transform.rotation = Quaternion.LookRotation(targetPlayer.GetVelocity());
            }
        }

        if (currentState == VisualState.Rolling)
            RollingUpdate();
        else
            SquishedUpdate();

        // Each effect is moved only while playing, so a finished effect stays where it ended.
        if (jumpEffect.isPlaying)
            jumpEffect.transform.position = transform.position + bottomOffset;

        if (jumpEffectSmall.isPlaying)
            jumpEffectSmall.transform.position = transform.position + bottomOffset;

        if (chargeParticles.isPlaying)
            chargeParticles.transform.position = transform.position;

        if (speedTrail.isPlaying)
            speedTrail.transform.position = transform.position;

        if (greatJumpEffect.isPlaying)
            greatJumpEffect.transform.position = transform.position;

        if (swipeEffectParticles.isPlaying)
            swipeEffectRoot.transform.position = transform.position;

        // Play and Stop are called only on a change, so a playing speed trail is not restarted
        // every frame.
        if (targetPlayer.IsAtSpeedLinesSpeed())
        {
            if (!speedTrail.isPlaying)
            {
                speedTrail.Play();
            }
        }
        else
        {
            if (speedTrail.isPlaying)
            {
                speedTrail.Stop();
            }
        }

        // Set Trail Status:
        if (targetPlayer.GetGroundStatus().grounded)
        {
            // The trail sits at the contact point, nudged half a unit along world forward. Its
            // emission is updated from speed each frame on ground or wall.
            trailEffect.transform.position = targetPlayer.GetGroundStatus().groundHitPoint + (Vector3.forward * 0.5f);
            SetTrailEmissionBasedOnSpeed();

            if (!trailEffect.isPlaying)
            {
                trailEffect.Play();
            }
        }
        else if (targetPlayer.GetWallStickData().isWallRiding)
        {
            trailEffect.transform.position = targetPlayer.GetWallStickData().hitPoint + (Vector3.forward * 0.5f);
            SetTrailEmissionBasedOnSpeed();

            if (!trailEffect.isPlaying)
            {
                trailEffect.Play();
            }
        }
        else
        {
            if (trailEffect.isPlaying)
            {
                trailEffect.Stop();
            }
        }
    }

    private void OutlineColorUpdate()
    {
       
        // The damage target is kept until damageTime has passed since the last hit. For example, a
        // hit at 10.0 s holds it until 10.7 s, then the charge or default outline takes over.
        if (Time.time - hitTime >= damageTime)
        {
            if(targetPlayer.IsCharging())
            {
                targetColor = chargeColor;
                targetWidth = defaultOutlineWidth * 2f;
            }
            else
            {
                targetColor = defaultOutlineColor;
                targetWidth = defaultOutlineWidth;
            }
            
        }

        // Width is written only together with a color change.
        if (targetColor != currentColor)
        {
            outlineMat.SetColor("_OutlineColor", targetColor);
            outlineMat.SetFloat("_OutlineWidth", targetWidth);

            currentColor = targetColor;
        }
    }

    private void PlayerSwipe(Vector2 swipeDelta, float gestureTime)
    {
        if (swipeDelta.sqrMagnitude > 0)
        {
            swipeEffectRoot.transform.position = transform.position;
            // The swipe's x and y become world x and z. A zero swipe is skipped above because
            // LookRotation needs a direction.
            swipeEffectRoot.transform.rotation = Quaternion.LookRotation(new Vector3(swipeDelta.x, 0, swipeDelta.y), Vector3.up + Vector3.back);
            swipeEffectParticles.Play();
        }
    }

    public void DamageEffect()
    {
        // Public entry for damage; OutlineColorUpdate holds the damage color for damageTime.
        hitTime = Time.time;

        targetColor = damageColor;

        targetWidth = defaultOutlineWidth * 2f;
    }

    private void OnMarketEnter()
    {
        // Market entry restores the default outline on the shared material.
        if (outlineMat)
        {
            outlineMat.SetColor("_OutlineColor", defaultOutlineColor);
            outlineMat.SetFloat("_OutlineWidth", defaultOutlineWidth);
        }
    }

    private void OnPlayerImpact(Collision collision)
    {
        // Relative velocity along the first contact normal. The camera jiggles on every level
        // collision, but the impact effect needs a value above 7.
        float impactForce = Vector3.Dot(collision.contacts[0].normal, collision.relativeVelocity);

        FollowPlayerCamera.JigglePlayerCamera(collision.contacts[0].normal * impactForce);

        if (impactForce > 7f)
        {
            impactEffect.transform.position = collision.contacts[0].point;
            impactEffect.transform.rotation = Quaternion.LookRotation(collision.contacts[0].normal);
            impactEffect.Play();
        }
    }
    #endregion

    #region Member

    private void SetTrailEmissionBasedOnSpeed()
    {
        // Example: at 15 units/s with maxReferenceSpeed 30 the ratio is 0.5, giving an emission of
        // 20 with maxTrailEmission 40. At 45 units/s the ratio clamps to 1, giving 40.
        float percentOfMax = Mathf.Clamp01(physics.velocity.magnitude / effectsDef.maxReferenceSpeed);
        var trailEmission = trailEffect.emission;
        trailEmission.rateOverTimeMultiplier = percentOfMax * effectsDef.maxTrailEmission;
    }

    private void StartRolling()
    {
        currentState = VisualState.Rolling;

        // Returning to rolling resets the visual child's local pose.
        visualObject.transform.localRotation = Quaternion.identity;
        visualObject.transform.localPosition = Vector3.zero;

        chargeParticles.Stop();
    }

    private void RollingUpdate()
    {
        if (targetPlayer.IsCharging())
        {
            StartSquished();
        }
    }

    private void StartSquished()
    {
        chargeParticles.Play();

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
        Vector3 normal = Vector3.up;
        if (targetPlayer.GetGroundStatus().grounded)
        {
            normal = targetPlayer.GetGroundStatus().groundNormal;
        }

        ParticleSystem effect = jumpEffect;
        // Jumps below half strength use the small effect. The effect faces the ground normal when
        // grounded, and world up otherwise.
        if(jumpPercentage < 0.5f)
        {
            effect = jumpEffectSmall;
        }

        if (effect)
        {
            effect.transform.rotation = Quaternion.LookRotation(normal);
            effect.Play();
        }

    }

    private void PlayDeathEffect()
    {
        // Spawned at the character with a random rotation and not parented, so StopAllEffects does
        // not reach it.
        Instantiate(effectsDef.deathEffect, transform.position, Random.rotation);
    }

    private void PlayerPerformedTrick(PlayerTrickTypes trickType, float pointsEarned, int currentCombo)
    {
        if (trickType == PlayerTrickTypes.GreatJump)
        {
            greatJumpEffect.transform.position = transform.position;
            greatJumpEffect.Play();
        }
    }

    private void StopAllEffects()
    {
        // Only these four are stopped; the speed trail, impact, great-jump and swipe effects keep
        // their state.
        if (jumpEffect) jumpEffect.Stop();
        if (trailEffect) trailEffect.Stop();
        if (jumpEffectSmall) jumpEffectSmall.Stop();
        if (chargeParticles) chargeParticles.Stop();
    }

    #endregion
}
