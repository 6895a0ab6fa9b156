/*
 * A test harness with a button that buys the lowest currency tier through IAPHandler and refreshes
 * its labels when the callback arrives. The shown balance is a local field that starts at 0, and
 * the price label uses a fixed 17.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using ScriptsForTesting;

namespace ScriptsForTesting
{
    public class IAPHandlerTester : MonoBehaviour
    {

        [SerializeField] TextMeshProUGUI amountText;
        [SerializeField] Button purchaseButton;
        [SerializeField] TextMeshProUGUI purchaseButtonText;
        int amount = 0;

        private void Start()
        {
            UpdateUI();
        }

        void UpdateUI()
        {
            amountText.text = "You have " + StringUtilities.FormatPremiumOutput(amount);
            purchaseButtonText.text = "Buy " + StringUtilities.FormatPremiumOutput(17);
        }

        public void PurchaseButton()
        {
            // IAPHandler calls PurchaseCompleted on success or on failure, including when the
            // product can't be found, so the UI refreshes either way.
            IAPHandler.PurchaseProduct(IAPProductTypes.CurrencyTeir1, PurchaseCompleted);
        }

        void PurchaseCompleted(bool success, EasyMobile.IAPProduct product)
        {
            UpdateUI();
        }
    }
}
