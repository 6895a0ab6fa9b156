using System;
using UnityEngine;

/// <summary>
/// One fruit the player owns: its definition, the date it was made and its money value. Callers
/// set the value once it is made (tree value or orchard average times the definition's value
/// multiplier).
/// </summary>
[Serializable]
public class Fruit
{
    [SerializeField] private FruitDefinition definition;
    [SerializeField] private string creationDateTime;
    [SerializeField] private double value;

    /// <summary>
    /// Blank fruit, filled by LoadFromChunk.
    /// </summary>
    public Fruit()
    {
        creationDateTime = string.Empty;
    }

    public Fruit(FruitDefinition definition, string dateTime)
    {
        this.definition = definition;
        creationDateTime = dateTime;
    }

    public FruitDefinition GetDefinition()
    {
        return definition;
    }

    public void SetValue(double value)
    {
        this.value = value;
    }

    /// <summary>
    /// Returns the stored value, boosted or not.
    /// </summary>
    public double GetValue(bool boosted = true)
    {
        return value;
    }

    /// <summary>
    /// Composting pays the fruit's shown value.
    /// </summary>
    public double GetCompostValue()
    {
        return GetValue(true);
    }

    /// <summary>
    /// The fruit's name in the current language.
    /// </summary>
    public string GetFruitName()
    {
        return definition.GetDisplayName();
    }

    #region Saving/Loading

    public SaveChunk GetSavableChunk()
    {
        SaveChunk saveChunk = new SaveChunk();

        // The definition is saved by its asset name; an empty creation date is not written.
        saveChunk.UpdateData("definition", definition);
        saveChunk.UpdateData("creationDateTime", creationDateTime);
        saveChunk.UpdateData("value", value);

        return saveChunk;
    }

    /// <summary>
    /// Fails when the saved definition no longer resolves to an asset, so the fruit is skipped.
    /// </summary>
    public bool LoadFromChunk(SaveChunk saveChunk)
    {
        if (!saveChunk.GetData("definition", ref definition))
        {
            return false;
        }

        saveChunk.GetData("creationDateTime", ref creationDateTime);
        saveChunk.GetData("value", ref value);

        return true;
    }

    #endregion Saving/Loading
}
