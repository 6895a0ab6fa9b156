/*
 * Holds the scene's one prompt prefab as a static instance and offers static calls that spawn and
 * configure a new TwoStepSystem. The plain and purchase calls share one flow: check that the
 * instance exists, instantiate the prefab, then call the matching Configure overload.
 */
using UnityEngine;
using I2.Loc;

/* Purpose: Launch a two step system that waits for confirmation or cancellation before kicking
 * off actions (for example, payment/purchase) based on passed in values.
 */
public class TwoStepSystemHandler : MonoBehaviour
{
    /// <summary>
    /// The first handler to wake becomes the instance. Later ones remove only their own component,
    /// not their GameObject.
    /// </summary>
    private static TwoStepSystemHandler instance;

    [SerializeField] private TwoStepSystem twoStepPrefab;

    public delegate void Confirm();
    public delegate void Cancel();

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    private static bool InstanceCheck()
    {
        if (instance == null)
        {
            // When no handler exists, the prompt calls log this error and return null.
            Debug.LogError("Could not open a TwoStepSystem!  We do not have a TwoStepHandler instance.");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Each call instantiates a new prompt, so several can be open at once. Callers must handle a
    /// null return, and onCancel may be left out.
    /// </summary>
    public static TwoStepSystem OpenTwoStepPrompt_Basic(string descriptionKey, string[] optionalParams, Confirm onConfirm, Cancel onCancel = null)
    {
        if (InstanceCheck() == false)
        {
            return null;
        }

        TwoStepSystem spawnedSystem = Instantiate(instance.twoStepPrefab);
        spawnedSystem.Configure(descriptionKey, optionalParams, onConfirm, onCancel);
        return spawnedSystem;
    }

    /// <summary>
    /// The cost string is passed to the prompt's cost text unchanged.
    /// </summary>
    public static TwoStepSystem OpenTwoStepPrompt_Purchase(string descriptionKey, string[] optionalParams, string confirmTitleKey, string confirmCost, Confirm onConfirm, Cancel onCancel = null)
    {
        if (InstanceCheck() == false)
        {
            return null;
        }

        TwoStepSystem spawnedSystem = Instantiate(instance.twoStepPrefab);
        spawnedSystem.Configure(descriptionKey, optionalParams, confirmTitleKey, confirmCost, onConfirm, onCancel);
        return spawnedSystem;
    }

    void DebugConfirmPressed()
    {
        Debug.Log("Confirm button pressed.");
        Invoke("Test", 3f);
    }

    void DebugCancelPressed()
    {
        Debug.Log("Cancel button pressed.");
        Invoke("Test", 3f);
    }
}
