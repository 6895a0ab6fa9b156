/*
 * Asset describing one tree store tier: its scrap unlock price, display colours, header pattern
 * offset and the trees it offers, all exposed through read-only getters.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Definition Objects/Tree Store Tier Definition")]
public class TreeStoreTierDefinition : ScriptableObject
{
    [SerializeField] private int scrapUnlockPrice;
    [SerializeField] private Color foreground;
    [SerializeField] private Color background;
    [SerializeField] private Color fontColor;
    [SerializeField] private Vector2 headerPatternOffset;
    [SerializeField] private List<FruitTreeDefinition> trees;

    public int GetUnlockPrice() { return scrapUnlockPrice; }
    public Color GetForegroundColor() { return foreground; }
    public Color GetBackgroundColor() { return background; }
    public Color GetFontColor() { return fontColor; }
    public Vector2 GetHeaderPatternOffset() { return headerPatternOffset; }
    public List<FruitTreeDefinition> GetTrees()
    {
        // Returns a new list so callers cannot change the asset's own list; the tree definitions
        // themselves are shared.
        return new List<FruitTreeDefinition>(trees);
    }
}
