/*
 * Drives a single confirm/cancel prompt, which is either a plain prompt with an icon or a purchase
 * prompt with a title and cost. It fills localized parameters, stores the caller's callbacks, and
 * routes the Android back button to cancel. Pressing either button runs its callback and then
 * destroys the prompt.
 */
using UnityEngine;
using I2.Loc;
using TMPro;

public class TwoStepSystem : MonoBehaviour
{
    [SerializeField] private Localize description;
    [SerializeField] private LocalizationParamsManager descriptionParams;
    private bool isPurchase;

    private event TwoStepSystemHandler.Confirm OnConfirm;
    private event TwoStepSystemHandler.Cancel OnCancel;

    [SerializeField] private RectTransform confirmIcon;
    [SerializeField] private Localize confirmTitle;
    [SerializeField] private TextMeshProUGUI confirmCostText;

    /// <summary>
    /// Purchase layout: it hides the icon and shows the localized title and the cost text. The cost
    /// is shown as given, with no formatting.
    /// </summary>
    public void Configure(string descriptionKey, string[] optionalParams, string confirmTitleKey, string confirmCost, TwoStepSystemHandler.Confirm onConfirm, TwoStepSystemHandler.Cancel onCancel)
    {
        isPurchase = true;

        description.SetTerm(descriptionKey);
        if (optionalParams != null && optionalParams.Length > 0)
        {
            for (int i = 0; i < optionalParams.Length; i++)
            {
                // Parameters map to PARAM1, PARAM2, and so on, in order: {"5","Apple"} sets PARAM1
                // to "5" and PARAM2 to "Apple".
                descriptionParams.SetParameterValue("PARAM" + (i + 1), optionalParams[i]);
            }
        }

        confirmIcon.gameObject.SetActive(!isPurchase);
        confirmTitle.gameObject.SetActive(isPurchase);
        confirmTitle.SetTerm(confirmTitleKey);
        confirmCostText.gameObject.SetActive(isPurchase);
        confirmCostText.text = confirmCost;

        // Callbacks are added with +=, so configuring the same prompt twice runs both sets of
        // callbacks.
        OnConfirm += onConfirm;
        OnCancel += onCancel;
        AndroidBackButtonHandler.AddListener(CancelButtonPressed);
    }

    /// <summary>
    /// Plain layout: it shows the icon and hides the title and cost.
    /// </summary>
    public void Configure(string descriptionKey, string[] optionalParams, TwoStepSystemHandler.Confirm onConfirm, TwoStepSystemHandler.Cancel onCancel)
    {
        isPurchase = false;
        confirmIcon.gameObject.SetActive(!isPurchase);

        description.SetTerm(descriptionKey);
        if (optionalParams != null && optionalParams.Length > 0)
        {
            for (int i = 0; i < optionalParams.Length; i++)
            {
                descriptionParams.SetParameterValue("PARAM" + (i + 1), optionalParams[i]);
            }
        }

        confirmTitle.gameObject.SetActive(isPurchase);
        confirmCostText.gameObject.SetActive(isPurchase);

        OnConfirm += onConfirm;
        OnCancel += onCancel;
        AndroidBackButtonHandler.AddListener(CancelButtonPressed);
    }

    public void Destroy()
    {
        // Destroys the whole prompt GameObject, not just this component.
        Destroy(gameObject);
    }

    public void ConfirmButtonPressed()
    {
        if (OnConfirm != null)
        {
            OnConfirm();
        }

        // The back-button listener is removed before destruction, so a later back press does not
        // reach this prompt.
        AndroidBackButtonHandler.RemoveListener(CancelButtonPressed);
        Destroy();
    }

    /// <summary>
    /// The Android back button also calls this method, through the listener added in Configure.
    /// </summary>
    public void CancelButtonPressed()
    {
        if (OnCancel != null)
        {
            OnCancel();
        }

        AndroidBackButtonHandler.RemoveListener(CancelButtonPressed);
        Destroy();
    }

    public Vector2 GetConfirmButtonPosition()
    {
        // Returns the world position of the icon's parent rather than of the icon itself.
        return confirmIcon.parent.transform.position;
    }
}
