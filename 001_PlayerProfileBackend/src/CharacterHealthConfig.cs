/*
 * Health tuning read by CharacterHealth: base max health and decay time, adjusted per equipped
 * fruit, plus impact damage scale and cap.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Character Data Objects/Health Config")]
public class CharacterHealthConfig : ScriptableObject
{
    [SerializeField]
    public float maxHealth = 10f;

    [SerializeField, Tooltip("Health will decay at a rate of max health every x seconds")]
    public float healthLossTime = 30f;

    [SerializeField]
    public float velocityToDamageMultiplier = .25f;

    [SerializeField]
    public float maxImpactDamage = 5f;
}
