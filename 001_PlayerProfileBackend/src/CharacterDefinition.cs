/*
 * Abstract asset base that each kind of character extends. It holds the effects, audio and
 * screen-feedback settings every character shares, and declares CreateCharacter as the factory for
 * the matching Character.
 */
using UnityEngine;

public abstract class CharacterDefinition : ScriptableObject
{
    [SerializeField]
    private CharacterEffectsDefinition effectsDefinition = default;

    [SerializeField]
    private CharacterAudioDefinition audioDefinition = default;

    /// <summary>
    /// Both screen multipliers default to 1f and are read back through the getters below.
    /// </summary>
    [SerializeField]
    private float screenShakeIntensityMultiplier = 1f;

    [SerializeField]
    private float screenJiggleIntensityMultiplier = 1f;

    /// <summary>
    /// Each subclass creates its own Character type and initializes it with this definition.
    /// </summary>
    public abstract Character CreateCharacter();

    public CharacterEffectsDefinition GetEffectsDefinition()
    {
        return effectsDefinition;
    }

    public CharacterAudioDefinition GetAudioDefinition()
    {
        return audioDefinition;
    }

    public float GetScreenShakeIntensityMultiplier()
    {
        return screenShakeIntensityMultiplier;
    }

    public float GetScreenJiggleIntensityMultiplier()
    {
        return screenJiggleIntensityMultiplier;
    }
}
