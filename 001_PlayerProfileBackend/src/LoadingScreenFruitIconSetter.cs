using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Attaches to the Loading Screen object to set the proper fruit image to the element.
/// Follows the player's currently assigned object.
/// </summary>
public class LoadingScreenFruitIconSetter : MonoBehaviour
{
    [SerializeField]
    private Image targetImage;
    [SerializeField]
    private GameObject fallBackImage;

    //Init
    private void Start()
    {
        SetIcon();
    }

    /// <summary>
    /// Accesses the
    /// FruitDefinitionReferenceHolder's
    /// PlayerProfile dependencies to
    /// set the relevant image of the players currently selected Fruit.
    /// </summary>
    public void SetIcon()
    {
        Fruit currentlyEquippedFruit = PlayerCharacter.GetEquippedFruit();
        // With no equipped fruit the image is hidden and its sprite cleared, and the fallback
        // object shown instead.
        if (currentlyEquippedFruit != null)
        {
            targetImage.sprite = currentlyEquippedFruit.GetDefinition().GetSprite();
            targetImage.enabled = true;
            fallBackImage.SetActive(false);
        }
        else
        {
            targetImage.sprite = null;
            targetImage.enabled = false;
            fallBackImage.SetActive(true);
        }
    }
}
