/*
 * Plays a sound and a selection vibration whenever this element is submitted or clicked, as long
 * as a sound is assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Associate sounds to components in the scene
public class SoundEffectsUI : MonoBehaviour, ISubmitHandler, IPointerClickHandler
{
    [SerializeField] private SoundEffect submitSound;

    private Button m_Button;

    private void Awake()
    {
        // The value is null when no Button sits on this object.
        m_Button = GetComponent<Button>();
    }

    private void ButtonSubmitted()
    {
        if (submitSound)
        {
            // Without a Button every click plays; with one, it plays only while the Button is
            // interactable.
            if (m_Button == null || m_Button.IsInteractable())
            {
                AudioManager.PlaySound(submitSound);
                HapticsHandler.Vibrate(HapticsHandler.VibrateType.Selection);
            }
        }
    }

    public void OnSubmit(BaseEventData eventData)
    {
        ButtonSubmitted();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        ButtonSubmitted();
    }
}
