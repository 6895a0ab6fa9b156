/*
 * Asset, created from the asset menu, that holds one sound effect per character event; every field
 * starts unset until assigned in the inspector.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Character Data Objects/Character Audio Definition")]
public class CharacterAudioDefinition : ScriptableObject
{
    public SoundEffect roll = default;
    public SoundEffect wallRide = default;
    public SoundEffect land = default;
    public SoundEffect damaged = default;
    public SoundEffect charge = default;
    public SoundEffect death = default;
    public SoundEffect inAir = default;
    public SoundEffect trickMultiplier = default;
    public SoundEffect lowHealthAlert = default;
    public SoundEffect voiceExcited = default;
    /// <summary>
    /// There are three jump sounds, one for each of the high, medium and low jump strengths.
    /// </summary>
    public SoundEffect jumpHigh = default, jumpMed = default, jumpLow = default;
    public SoundEffect fruitPicked = default;
    public SoundEffect trickComplete = default;
}
