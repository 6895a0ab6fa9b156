/*
 * Editor-created asset, listed under the asset menu path below, that stores the prefabs, movement
 * configs, clone count and spawn spacing for the breaking rolling character. CreateCharacter
 * builds the runtime character as a ScriptableObject and initializes it with this asset, which it
 * then reads through the getters.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Character Data Objects/Character Definitions/Multi In One Rolling Character")]
public class MultiInOneRollingCharacterDefinition : CharacterDefinition
{
  [SerializeField]
  private RollingMovement singleCharacterPrefab = null;
  [SerializeField]
  private MovementConfig singleCharacterMovementConfig = null;
  [SerializeField]
  private RollingMovement multiCharacterPrefab = null;
  [SerializeField]
  private MovementConfig multiCharacterMovementConfig = null;
  [SerializeField]
  private int numberOfCharactersToSpawnOnBreak = 0;
  [SerializeField]
  private float distanceToSpawnApart = 1;

  public override Character CreateCharacter()
  {
    var character = ScriptableObject.CreateInstance<MultiInOneRollingCharacter>();
    character.Initialize(this);
    return character;
  }

  public RollingMovement GetSingleCharacterPrefab()
  {
    return this.singleCharacterPrefab;
  }

  public RollingMovement GetMultiCharacterPrefab()
  {
    return this.multiCharacterPrefab;
  }

  public MovementConfig GetSingleCharacterMovementConfig()
  {
    return this.singleCharacterMovementConfig;
  }

  public MovementConfig GetMultiCharacterMovementConfig()
  {
    return this.multiCharacterMovementConfig;
  }

  public int GetNumberOfCharactersOnBreak()
  {
    return this.numberOfCharactersToSpawnOnBreak;
  }

  public float GetDistanceToSpawnApart()
  {
    return this.distanceToSpawnApart;
  }
}
