/*
 * Sets an offer's header text from the localization term "Store/" followed by its product.
 */
using UnityEngine;
using I2.Loc;

public class OfferUIHeader : MonoBehaviour
{
    [SerializeField] private Localize headerText;

    public void FillContent(LimitedTimeOfferInfo offerInfo)
    {
        headerText.SetTerm("Store/" + offerInfo.product);
    }
}
