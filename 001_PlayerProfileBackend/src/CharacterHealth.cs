/*
 * Tracks a character's health. Awake sizes max health and decay time from the health config,
 * adjusted for the equipped fruit. Update drains health while WillDecay allows, and wall hits from
 * the collision handler's level event turn impact speed into capped damage. Every loss goes
 * through Update or DoDamage and then DeathCheck, which raises OnPlayerDeath once and destroys the
 * object. Start subscribes to the handler on the same object, and OnDestroy unsubscribes from it.
 */
using UnityEngine;

public class CharacterHealth : MonoBehaviour
{
    public delegate void PlayerDeathAction();
    public event PlayerDeathAction OnPlayerDeath;

    public delegate void PlayerTakeDamageAction(float damageTaken);
    public event PlayerTakeDamageAction OnPlayerDamaged;

    CharacterHealthConfig healthConfig;

    float maxHealth = 1;
    float healthLossTime = 1;
    bool isDecaying = true;

    const float hurtfulDotProductThreshold = .7f;
    
    float currentHealth;
    bool isDead;

    CharacterCollisionHandler collisionHandler;
    RollingMovement movement;
    CharacterVisuals charVisuals;

    LayerMask hurtLayerMask;
    
    void Awake()
    {
        healthConfig = PlayerCharacter.GetCharacterHealthConfig();

        FruitTypes equippedFood = PlayerCharacter.GetEquippedFruit().GetDefinition().GetFruitType();
        maxHealth = FruitLevelRewards.GetModifiedHealth(equippedFood, healthConfig.maxHealth);
        healthLossTime = FruitLevelRewards.GetModifiedDecayTime(equippedFood, healthConfig.healthLossTime);

        currentHealth = maxHealth;

        movement = GetComponent<RollingMovement>();
        charVisuals = GetComponent<CharacterVisuals>();

        hurtLayerMask = LayerMask.GetMask("Wall");
    }
    
    void Start()
    {
        collisionHandler = GetComponent<CharacterCollisionHandler>();
        if (collisionHandler)
        {
            collisionHandler.OnCollidedWithLevel += CharacterCollisionEnter;
        }
    }
    
    void Update()
    {
        if (WillDecay())
        { 
            // This drains maxHealth over healthLossTime seconds, so with 10 and 30 health falls by
            // about 0.333 per second.
            currentHealth -= (maxHealth / healthLossTime) * Time.deltaTime;
        }

        DeathCheck();
    }

    void DeathCheck()
    {
        if (currentHealth <= 0 && !isDead)
        {
            isDead = true;
            Death();
        }
    }
    
    void OnDestroy()
    {
        if (collisionHandler)
        {
            collisionHandler.OnCollidedWithLevel -= CharacterCollisionEnter;
        }
    }
    
    public float GetCurrentHealthPercentage()
    {
        return currentHealth / maxHealth;
    }
    
    public CharacterHealthInfo GetCharacterHealthInfo()
    {
        return new CharacterHealthInfo(maxHealth, currentHealth, isDecaying); 
    }
    
    /// <summary>
    /// Decay needs player input on this character and a positive loss time. When a RollingMovement
    /// is present, it also needs the character grounded and not in a mount. Any failed check clears
    /// isDecaying, which GetCharacterHealthInfo reports.
    /// </summary>
    bool WillDecay()
    {
        if (PlayerCharacter.HasPlayerGivenInputOnCurrentCharacter() && healthLossTime > 0)
        {
            if (movement == null || 
                movement.GetGroundStatus().grounded)
            {
                if (movement == null || !movement.IsInMount())
                {
                    isDecaying = true;
                    return true;
                }
            }
        }

        isDecaying = false;
        return false;
    }

    public void DoDamage(float damage)
    {
        ScreenEffector.HitFlash();
        currentHealth -= damage;
        if (OnPlayerDamaged != null)
        {
            OnPlayerDamaged(damage);
        }
        DeathCheck();
    }
    
    void DamagingHit(Vector3 impactVelocity)
    {
        JuiceEffects.TriggerBasicHitEffects();
        charVisuals.DamageEffect();

        // Damage scales with impact speed and is capped: with multiplier 0.25 and cap 5, a 12
        // unit/s hit deals 3 and a 40 unit/s hit deals 5.
        float damageTaken = impactVelocity.magnitude * healthConfig.velocityToDamageMultiplier;

        if (damageTaken > healthConfig.maxImpactDamage)
        {
            damageTaken = healthConfig.maxImpactDamage;
        }
        
        DoDamage(damageTaken);
    }
    
    void Death()
    {
        if (OnPlayerDeath != null)
        {
            OnPlayerDeath();
        }

        // The death event fires before destruction; DeathCheck lets it fire only once.
        Destroy(gameObject);
    }

    public void Kill()
    {
        // Health only ever falls from its starting maximum, so dealing maxHealth always brings it
        // to zero or below and DeathCheck triggers death.
        DoDamage(maxHealth);
    }
    
    void CharacterCollisionEnter(Collision other)
    {
        // Every level collision shakes the camera in proportion to relative speed: 500 units/s
        // gives intensity 0.5, and 1000 or more clamps to 1.
        FollowPlayerCamera.ShakePlayerCamera(Mathf.Clamp01(other.relativeVelocity.magnitude * 0.001f));

        if (BinaryUtility.IsLayerOn(hurtLayerMask, other.gameObject.layer))
        {
            foreach (ContactPoint contact in other.contacts)
            {
                // Only Wall-layer contacts whose normal lies within about 45 degrees of world back
                // do harm, and the break limits damage to one hit per collision.
                if (Vector3.Dot(contact.normal.normalized, Vector3.back) > hurtfulDotProductThreshold)
                {
                    DamagingHit(other.relativeVelocity);
                    break;
                }
            }
        }
    }
}
