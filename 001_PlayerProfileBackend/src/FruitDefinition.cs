using UnityEngine;
using I2.Loc;

/// <summary>
/// Design data for one kind of fruit. The asset's name is its save address and its Fruitodex
/// discovery key, so it must match the discoveryName of its FruitData entry.
/// </summary>
[CreateAssetMenu(menuName = "Definition Objects/Fruit Definition")]
public class FruitDefinition : ScriptableObject
{
    [SerializeField] private FruitTypes fruitType;
    [SerializeField] private FruitRarity fruitRarity;
    [SerializeField] private string nameLocalizationKey = "FN_";
    [SerializeField] private Sprite sprite;
    [SerializeField] private FruitPreviewCharacter fruitPreviewCharacterPrefab;
    [SerializeField] private CharacterDefinition characterDefinition;
    [SerializeField] private CharacterHealthConfig characterHealthConfig;
    /// <summary>
    /// Scales the tree value (or orchard average) into this fruit's value, e.g. 20 × 1.5 = 30.
    /// </summary>
    [SerializeField] private double valueMultiplier = 1.0f;

    #region Getters

    public FruitTypes GetFruitType()
    {
        return fruitType;
    }

    public FruitRarity GetFruitRarity()
    {
        return fruitRarity;
    }

    /// <summary>
    /// Like the tree names, the "FruitNames/" category is put before the serialized key, so the
    /// asset's key leaves it out (e.g. "FN_Alien_Abductee").
    /// </summary>
    public string GetNameLocalizationKey()
    {
        return "FruitNames/" + nameLocalizationKey;
    }

    public string GetDisplayName()
    {
        return LocalizationManager.GetTranslation(GetNameLocalizationKey());
    }

    public Sprite GetSprite()
    {
        return sprite;
    }

    /// <summary>
    /// May be null; the preview handler then shows a cube.
    /// </summary>
    public FruitPreviewCharacter GetFruitPreviewCharacterPrefab()
    {
        return fruitPreviewCharacterPrefab;
    }

    public CharacterDefinition GetCharacterDefinition()
    {
        return characterDefinition;
    }

    public CharacterHealthConfig GetCharacterHealthConfig()
    {
        return characterHealthConfig;
    }

    public double GetValueMultiplier()
    {
        return valueMultiplier;
    }

    #endregion
}
