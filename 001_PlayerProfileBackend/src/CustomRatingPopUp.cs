/*
 * A two-button rating prompt that reports the player's choice through one callback and then
 * destroys itself; while the prompt is enabled, the Android back button acts as dismiss.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomRatingPopUp : MonoBehaviour
{
    #region Serialized Variables
    [SerializeField]
    private Button continueButton;
    [SerializeField]
    private Button dismissButton;
    #endregion // Serialized Variables

    public delegate void RatingAction(bool continuedToRating);
    /// <summary>
    /// Set by ListenForPopUpAddressed after the prompt is created; if it is never set, the choice
    /// is only logged as a warning.
    /// </summary>
    RatingAction callback;

    private void Awake()
    {
        continueButton.onClick.AddListener(Rate);
        dismissButton.onClick.AddListener(Dismiss);
    }
    /// <summary>
    /// The back-button listener is tied to enable and disable, so it is removed again when the
    /// prompt is destroyed.
    /// </summary>
    private void OnEnable()
    {
        AndroidBackButtonHandler.AddListener(Dismiss);
    }
    private void OnDisable()
    {
        AndroidBackButtonHandler.RemoveListener(Dismiss);
    }
    public void ListenForPopUpAddressed(RatingAction _callback)
    {
        callback = _callback;
    }
    /// <summary>
    /// Reports true before opening the store page; Dismiss reports false. Both paths destroy the
    /// prompt.
    /// </summary>
    private void Rate()
    {
        if (callback != null)
        {
            callback(true);
        }
        else
        {
            Debug.LogWarning("No Callback Assigned");
        }
        Application.OpenURL("market://details?id=com.zalmevel.farmpunks");
        Destroy(gameObject);
    }
    private void Dismiss()
    {
        if (callback != null)
        {
            callback(false);
        }
        else 
        {
            Debug.LogWarning("No Callback Assigned");
        }
        Destroy(gameObject);
    }
    
}
