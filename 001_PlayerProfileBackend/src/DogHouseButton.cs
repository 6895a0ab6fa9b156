/*
 * Swaps the button's normal and pressed sprites between standard and gold depending on whether the
 * dog bonus is active. It refreshes on enable and on each OnOfferClaimed raised while enabled. It
 * unsubscribes on disable, so a disabled button misses changes until it is enabled again.
 */
using UnityEngine;
using UnityEngine.UI;

public class DogHouseButton : MonoBehaviour
{
    [SerializeField] private Sprite standardButton;
    [SerializeField] private Sprite standardPressed;
    [SerializeField] private Sprite goldButton;
    [SerializeField] private Sprite goldPressed;

    private void OnEnable()
    {
        UpdateSprites();
        PlayerProfileHandler.GetLimitedTimeOfferProfile().OnOfferClaimed += UpdateSprites;
    }
    private void OnDisable()
    {
        PlayerProfileHandler.GetLimitedTimeOfferProfile().OnOfferClaimed -= UpdateSprites;
    }

    private void UpdateSprites()
    {
        Button buttonComponent = GetComponent<Button>();
        Image imageComponent = GetComponent<Image>();
        // A new SpriteState leaves the highlighted, selected and disabled sprites unset, so
        // assigning it also clears any of those set in the Inspector.
        SpriteState spriteState = new SpriteState();

        if (!PlayerProfileHandler.GetDogBonusProfile().IsDogBonusActive())
        {
            imageComponent.sprite = standardButton;

            spriteState.pressedSprite = standardPressed;
            buttonComponent.spriteState = spriteState;
        }
        else
        {
            imageComponent.sprite = goldButton;

            spriteState.pressedSprite = goldPressed;
            buttonComponent.spriteState = spriteState;
        }
    }
}
