using UnityEngine;

/// <summary>
/// One Fruitodex entry. discoveryName must equal the FruitDefinition asset name, the key the
/// orchard records a discovery under; localizationKey is the full name term.
/// </summary>
[System.Serializable]
public class FruitData
{
    public string discoveryName;
    public Sprite fruitSprite;
    public string localizationKey;
}
