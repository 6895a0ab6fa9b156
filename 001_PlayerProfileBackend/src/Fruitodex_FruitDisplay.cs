/*
 * Fills one fruit entry. A discovered fruit shows its sprite untinted with its localized name. An
 * undiscovered one shows a black-tinted sprite with the unknown-fruit term. The optional extra
 * notifier is shown only for undiscovered fruit.
 */
using UnityEngine;

public class Fruitodex_FruitDisplay : MonoBehaviour
{
    [SerializeField] private UnityEngine.UI.Image fruitDisplay;
    [SerializeField] private I2.Loc.Localize nameDisplay;
    [SerializeField] private GameObject additionalUndiscoveredNotifier;

    public void UpdateDisplay(string localizationTerm, Sprite icon, bool discovered)
    {
        this.fruitDisplay.sprite = icon;

        if(discovered == true)
        {
            this.fruitDisplay.color = Color.white;
            this.nameDisplay.SetTerm(localizationTerm);

            if(additionalUndiscoveredNotifier) this.additionalUndiscoveredNotifier.SetActive(false);
        }
        else
        {
            // The black tint turns the sprite into a silhouette.
            this.fruitDisplay.color = Color.black;
            this.nameDisplay.SetTerm("FruitTypes/UnknownType");

            if(additionalUndiscoveredNotifier) this.additionalUndiscoveredNotifier.SetActive(true);
        }
    }
}
