/*
 * Asset describing a group character: which prefabs to spawn, how many, how far apart, and one
 * shared movement config. CreateCharacter builds a MultiRollingCharacter already initialized with
 * this asset.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Character Data Objects/Character Definitions/Multi Rolling Character")]
public class MultiRollingCharacterDefinition : CharacterDefinition
{
    [SerializeField] private RollingMovement[] rollingCharacterPrefabs = default;

    [SerializeField] private MovementConfig movementConfig = default;

    /// <summary>
    /// Defaults to 3 members spread 2 units apart.
    /// </summary>
    [SerializeField] private int numberOfCharactersToSpawn = 3;

    [SerializeField] private float distanceToSpawnApart = 2f;

    public override Character CreateCharacter()
    {
        MultiRollingCharacter playerCharacter = ScriptableObject.CreateInstance<MultiRollingCharacter>();
        playerCharacter.Initialize(this);
        return playerCharacter;
    }

    /// <summary>
    /// Indexes past the end wrap around; with 2 prefabs, index 2 gives prefab 0 and index 3 gives
    /// prefab 1.
    /// </summary>
    public RollingMovement GetRollingCharacterPrefab(int index)
    {
        if(index >= rollingCharacterPrefabs.Length)
        {
            index = index % rollingCharacterPrefabs.Length;
        }
        return rollingCharacterPrefabs[index];
    }

    public MovementConfig GetMovementConfig()
    {
        return movementConfig;
    }

    public int GetNumberOfCharacters()
    {
        return numberOfCharactersToSpawn;
    }

    public float GetDistanceToSpawnApart()
    {
        return distanceToSpawnApart;
    }


}
