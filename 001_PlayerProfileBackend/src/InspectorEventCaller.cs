using UnityEngine;
using UnityEngine.Events;


/// <summary>
/// Allows us to link to OnClick events without needing to write scripts for each event
/// Example:
/// Target InspectorEventCaller's InvokeOnClick to load GameObject's activeState.
/// Target GameObject's SetActive().
/// Select the "Dynamic" option of scripting section to expose GameObject's activeState to the inspector.
/// </summary>
public class InspectorEventCaller : MonoBehaviour
{
    #region Serialized Fields
    [SerializeField] 
    private SoundEffect soundEffectToPlay;
    
    [SerializeField]
    private MountainRaycasterEvent OnClick = new MountainRaycasterEvent();
    #endregion

    //Functions
    #region Public Functions
    /// <summary>
    /// This function is inherently triggered. Use it as if it is an UnityEvent.
    /// InvokeOnClick will call your events in the inspector window from InspectorEventAttacher and your scripts wherever this script is located.
    /// </summary>
    /// <param name="hit">Backtracks the location your player hit on the game world.</param>
    public void InvokeOnClick(RaycastHit hit)
    {
        // The null check only guards a field cleared at runtime, since the initializer always
        // creates the event; when it is null, no sound plays either.
        if (OnClick != null)
        {
            OnClick.Invoke(hit);
            // Play sound effect if it exists.
            if (soundEffectToPlay != null)
            {
                // The sound plays after every listener has run, so a listener that throws also
                // skips the sound.
                AudioManager.PlaySound(soundEffectToPlay);
            }
        }
    }
    #endregion

    //Nested Classes
    #region Nested Classes
    /// <summary>
    /// The UnityEvent that mimics all function of UnityEvent variable types
    /// </summary>
    [System.Serializable]
    public class MountainRaycasterEvent : UnityEvent<RaycastHit> { }
    #endregion
}
