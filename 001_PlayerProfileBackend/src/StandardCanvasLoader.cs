/*
 * Static factory for the standard UI prefabs. On first use it loads every standard canvas
 * definition under Resources/UI and keeps the first one. It warns when there are none, and also
 * when there are several. The ready flag is set only when loading succeeds, so each later request
 * retries the load until a definition is found. Each Create method returns a fresh instance of its
 * prefab, or null when no definition could be loaded.
 */
using UnityEngine;

public class StandardCanvasLoader : MonoBehaviour
{
    static StandardCanvasDefinition standardCanvasDefinition = null;
    static bool initialized = false;

    const string loadPath = "UI";

    public static void Initialize()
    {
        StandardCanvasDefinition[] definitions = Resources.LoadAll<StandardCanvasDefinition>(loadPath);
        if (definitions == null || definitions.Length < 1)
        {
            Debug.LogWarning("No Standard Canvas Definition has been set up in Resources");
            return;
        }

        if (definitions.Length > 1)
        {
            Debug.LogWarning("Multiple Standard Canvas Definitions found, this is not supported");
        }

        standardCanvasDefinition = definitions[0];
        initialized = true;
    }

    /// <summary>
    /// Runs before every create call. It returns false whenever no definition is held, including
    /// after a failed load.
    /// </summary>
    static bool InitCheck()
    {
        if (!initialized)
        {
            Initialize();
        }

        if (standardCanvasDefinition == null)
        {
            Debug.LogWarning("Could not load standard Canvases!");
            return false;
        }

        return true;
    }

    public static ScreenEffector CreateStandardScreenEffector()
    {
        if (InitCheck())
        {
            // A new instance is made on every call. Whether it is reused is up to the caller, such
            // as the screen effector.
            ScreenEffector screenEffector = Instantiate(standardCanvasDefinition.GetScreenEffectorPrefab());
            return screenEffector;
        }

        return null;
    }

    public static WorldUIDisplayer CreateWorldUIDisplayer()
    {
        if (InitCheck())
        {
            WorldUIDisplayer worldUIDisplayer =
                Instantiate(standardCanvasDefinition.GetWorldUIDisplayerPrefab());
            return worldUIDisplayer;
        }

        return null;
    }

    public static CustomRatingPopUp CreateCustomRatingPopUp()
    {
        if (InitCheck())
        {
            CustomRatingPopUp customRatingPopup =
                Instantiate(standardCanvasDefinition.GetCustomRatingPopUpPrefab());
            return customRatingPopup;
        }

        return null;
    }
}
