/*
 * Asset holding the prefabs the standard canvas loader instantiates: screen effector, world UI
 * displayer and custom rating popup. Each getter logs a warning when its prefab is unassigned and
 * returns the field regardless, so callers can receive null.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Definition Objects/Standard Canvas Definition")]
public class StandardCanvasDefinition : ScriptableObject
{
    [SerializeField] private ScreenEffector screenEffectorPrefab;
    [SerializeField] private WorldUIDisplayer worldUIDisplayerPrefab;
    [SerializeField] private CustomRatingPopUp customRatingPopupPrefab;

    public ScreenEffector GetScreenEffectorPrefab()
    {
        if (screenEffectorPrefab == null)
        {
            Debug.LogWarning("Standard Screen Effector not assigned.");
        }
        return screenEffectorPrefab;
    }

    public WorldUIDisplayer GetWorldUIDisplayerPrefab()
    {
        if (worldUIDisplayerPrefab == null)
        {
            Debug.LogWarning("Standard World UI Displayer not assigned.");
        }
        return worldUIDisplayerPrefab;
    }

    public CustomRatingPopUp GetCustomRatingPopUpPrefab()
    {
        if (customRatingPopupPrefab == null)
        {
            Debug.LogWarning("Custom Rating Popup not assigned");
        }
        return customRatingPopupPrefab;
    }
}
