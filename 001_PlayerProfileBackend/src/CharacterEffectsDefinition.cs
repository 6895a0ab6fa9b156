/*
 * Asset holding the character's particle prefabs and trail tuning. CharacterVisuals instantiates
 * the prefabs in Start and reads the trail values to scale emission.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Character Data Objects/Character Effects Definition")]
public class CharacterEffectsDefinition : ScriptableObject
{
    [SerializeField] public ParticleSystem trailEffectPrefab;
    [SerializeField] public ParticleSystem jumpEffectPrefab;
    [SerializeField] public ParticleSystem jumpEffectSmallPrefab;
    [SerializeField] public ParticleSystem chargeParticlesPrefab;
    [SerializeField] public ParticleSystem playerSpeedTrailPrefab;
    [SerializeField] public ParticleSystem playerImpactEffect;
    [SerializeField] public ParticleSystem playerGreatJumpEffect;
    [SerializeField] public ParticleSystem deathEffect;
    [SerializeField] public GameObject playerSwipeEffect;

    [SerializeField] public float sizeLerpSpeed = 5.0f;

    [Header("Trail stats")]
    [SerializeField] public float maxTrailEmission = 40.0f;
    [SerializeField] public float maxReferenceSpeed = 30.0f;
}
