/*
 * Destroys its own GameObject when enabled. RestorePurchases forwards to EasyMobile's purchase
 * restore.
 */
using UnityEngine;
using EasyMobile;

public class RestorePurchasesButton : MonoBehaviour
{
    private void OnEnable()
    {
        Destroy(gameObject);
    }

    public void RestorePurchases()
    {
        InAppPurchasing.RestorePurchases();
    }
}
