/*
 * Holds a notification's body text and its single affirmative button. Awake wires the button's
 * click to a handler, and the two setters replace the body text and the button label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class NotificationUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI mainBody;
    [SerializeField] private Button affirmativeButton;
    [SerializeField] private TextMeshProUGUI affirmativeButtonText;
    private void Awake()
    {
        this.affirmativeButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.AffirmativeButtonOnClick));
    }
    private void AffirmativeButtonOnClick()
    {
    }
    public void SetMainBodyText(string message)
    {
        this.mainBody.text = message;
    }
    public void ConfigureAffirmativeButton(string buttonText)
    {
        this.affirmativeButtonText.text = buttonText;
    }
}
