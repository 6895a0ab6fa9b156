/*
 * Asset listing, in spawn order, the prefab and movement config for each life of a
 * TwoInOneRollingCharacter. CreateCharacter returns one already initialized with this asset.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Character Data Objects/Character Definitions/2 in 1 Character")]
public class TwoInOneRollingCharacterDefinition : CharacterDefinition
{
    /// <summary>
    /// Pairs one prefab with the movement config used when that entry is spawned.
    /// </summary>
    [System.Serializable]
    public class CharacterSpawn
    {
        public RollingMovement characterPrefab = default;
        public MovementConfig movementConfig = default;
    }

    [SerializeField, Tooltip("Characters will spawn from the first index to the last when they die")]
    private CharacterSpawn[] characters = default;

    public override Character CreateCharacter()
    {
        TwoInOneRollingCharacter playerCharacter = ScriptableObject.CreateInstance<TwoInOneRollingCharacter>();
        playerCharacter.Initialize(this);
        return playerCharacter;
    }

    /// <summary>
    /// The character compares its spawn index against this to decide whether a death spawns the
    /// next entry or ends the character.
    /// </summary>
    public int GetNumberOfCharacters()
    {
        return characters.Length;
    }

    /// <summary>
    /// The index is not range-checked; an index past the array throws IndexOutOfRangeException.
    /// </summary>
    public RollingMovement GetCharacterPrefab(int characterIndex)
    {
        return characters[characterIndex].characterPrefab;
    }

    public MovementConfig GetCharacterMovementConfig(int characterIndex)
    {
        return characters[characterIndex].movementConfig;
    }
}
