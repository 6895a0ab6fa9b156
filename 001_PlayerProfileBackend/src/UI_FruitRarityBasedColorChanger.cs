/*
 * Recolors a reward panel by fruit rarity. Rarity is used as an index into the color definitions,
 * so their order must follow the rarity values. On first use, the background image's material is
 * copied, and the copy is kept so shader color changes stay local to this component. One copied
 * title material is shared by all of its title texts. Both copies are destroyed when the component
 * is destroyed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(menuName = "FruitRarityColorDefinition")]
public class FruitRarityColorDefinition : ScriptableObject
{
    /// <summary>
    /// Sets the background material's background color and the title underlay color.
    /// </summary>
    public Color backGroundColor;
    /// <summary>
    /// Sets the background material's foreground color.
    /// </summary>
    public Color foreGroundColor;
    public Color fruitFrameColor;
    /// <summary>
    /// Applied to every sunbeam image.
    /// </summary>
    public Color SunBeamColor;
}

public class UI_FruitRarityBasedColorChanger : MonoBehaviour
{
    [SerializeField] private FruitRarityColorDefinition[] colorDefinitions;
    [SerializeField] private Image background;
    [SerializeField] private Image fruitFrame;
    [SerializeField] private Image[] sunbeams;
    [SerializeField] private TextMeshProUGUI[] titleTexts;

    private Material backgroundMaterial;
    private Material titleMaterial;

    public void SetColors(FruitRarity rarity)
    {
        // Throws when rarity's index is outside the definitions array.
        FruitRarityColorDefinition colorDef = colorDefinitions[(int)rarity];

        if (backgroundMaterial == null)
        {
            // Copied only once. Later calls reuse the copy, so the background image's original
            // material stays untouched.
            backgroundMaterial = new Material(background.material);
            background.material = backgroundMaterial;
        }

        backgroundMaterial.SetColor("_ForegroundColor", colorDef.foreGroundColor);
        backgroundMaterial.SetColor("_BackgroundColor", colorDef.backGroundColor);
        if (fruitFrame)
        {
            fruitFrame.color = colorDef.fruitFrameColor;
        }

        for (int i = 0; i < sunbeams.Length; i++)
        {
            sunbeams[i].color = colorDef.SunBeamColor;
        }

        if (titleTexts != null && titleTexts.Length > 0)
        {
            if (titleMaterial == null)
            {
                // Copied from the first title's material. It is then assigned to every title, so
                // all titles share one font material and one underlay color.
                titleMaterial = new Material(titleTexts[0].fontSharedMaterial);
            }

            foreach (TextMeshProUGUI titleText in titleTexts)
            {
                titleText.fontSharedMaterial = titleMaterial;
                titleMaterial.SetColor("_UnderlayColor", colorDef.backGroundColor);
            }
        }
    }

    private void OnDestroy()
    {
        DeleteInstancedMaterials();
    }

    /// <summary>
    /// Only the copies this component made are destroyed. Shared source materials are left alone.
    /// </summary>
    private void DeleteInstancedMaterials()
    {
        if (backgroundMaterial)
        {
            Destroy(backgroundMaterial);
        }
        if (titleMaterial)
        {
            Destroy(titleMaterial);
        }
    }
}
