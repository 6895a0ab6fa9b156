/*
 * Asset for a single rolling character: one prefab and its movement config. CreateCharacter
 * returns a StandardRollingCharacter already initialized with this asset.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Character Data Objects/Character Definitions/Standard Rolling Character")]
public class StandardRollingCharacterDefinition : CharacterDefinition
{
    [SerializeField] private RollingMovement rollingCharacterPrefab = default;

    [SerializeField] private MovementConfig movementConfig = default;

    public override Character CreateCharacter()
    {
        StandardRollingCharacter playerCharacter = ScriptableObject.CreateInstance<StandardRollingCharacter>();
        playerCharacter.Initialize(this);
        return playerCharacter;
    }

    /// <summary>
    /// The same prefab is returned every time; the character reads it for both the instance and its
    /// rotation.
    /// </summary>
    public RollingMovement GetRollingCharacterPrefab()
    {
       return rollingCharacterPrefab;
    }

    public MovementConfig GetMovementConfig()
    {
        return movementConfig;
    }
}
