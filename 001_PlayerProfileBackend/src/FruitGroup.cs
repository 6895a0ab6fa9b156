using UnityEngine;

/// <summary>
/// The Fruitodex page of one fruit type: its fruit in display order, an icon for its button and a
/// hero image for its page.
/// </summary>
[System.Serializable]
public class FruitGroup
{
    [SerializeField] private FruitTypes fruitType;
    [SerializeField] private Sprite icon;
    [SerializeField] private Sprite heroImage;
    [SerializeField] private FruitData[] fruitInGroup = new FruitData[0];

    public FruitTypes GetFruitType()
    {
        return fruitType;
    }

    public Sprite GetIcon()
    {
        return icon;
    }

    public Sprite GetHeroImage()
    {
        return heroImage;
    }

    public FruitData[] GetFruitInGroup()
    {
        return fruitInGroup;
    }
}
