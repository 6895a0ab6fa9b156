/*
 * Premium store menu. It shows the product buttons when in-app purchasing is ready, and a
 * cannot-connect panel otherwise. Data is refreshed on Start and on every open. Each open also
 * increments a visit counter stored in PlayerPrefs under "IAPStoreVisits", saves it, and reports
 * the new count to analytics. Closing the menu destroys its GameObject.
 */
using UnityEngine;

public class PremiumStoreMenu : Menu
{
    [SerializeField] private GameObject storeRoot;
    [SerializeField] private GameObject cannontConnectRoot;
    [SerializeField] private PremiumStoreButton[] storeButtons;

    private void Start()
    {
        UpdateData();
    }

    public override void OpenMenu()
    {
        base.OpenMenu();
        UpdateData();
        // Defaults to 0 on first visit, so the first report is 1.
        int storeVisits = PlayerPrefs.GetInt("IAPStoreVisits", 0);
        storeVisits++;
        PlayerPrefs.SetInt("IAPStoreVisits", storeVisits);
        PlayerPrefs.Save();
        AnalyticsHandler.IAP_Store_Visited(storeVisits);
    }

    private void UpdateData()
    {
        if (IAPHandler.IsReady())
        {
            storeRoot.gameObject.SetActive(true);
            cannontConnectRoot.gameObject.SetActive(false);
            foreach (PremiumStoreButton storeButton in storeButtons)
            {
                storeButton.UpdateData();
            }
        }
        else
        {
            storeRoot.gameObject.SetActive(false);
            cannontConnectRoot.gameObject.SetActive(true);
        }
    }

    public override void CloseMenu()
    {
        base.CloseMenu();
        // Closing destroys the menu, so it must be created again before it can reopen.
        Destroy(gameObject);
    }
}
