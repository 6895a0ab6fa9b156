/*
 * Lists the player's stashed fruit. Opening resets the scroll position, enables the mountain
 * camera if one exists and builds one layout item per profile fruit; closing disables that camera
 * and destroys the items.
 */
using System.Collections.Generic;

using UnityEngine;

public class MenuStageInventory : MenuStage
{
    [SerializeField] protected RectTransform layout;
    [SerializeField] protected FruitLayoutItem fruitLayoutItem;
    [SerializeField] private GameObject noStashMessage;

    private bool doSoftEndScroll = false;
    private int direction = 1;

    private float softScroll;

    private Camera cam;

    protected List<FruitLayoutItem> fruitLayoutItems = new List<FruitLayoutItem>();

    public override void OpenMenuStage()
    {
        base.OpenMenuStage();

        layout.anchoredPosition = Vector2.zero;
        
        cam = MountainCamera.GetCamera();
        if (cam != null)
        {
            cam.enabled = true;
        }

        DrawFruitLayoutItems();
    }

    public override void CloseMenuStage()
    {
        if (cam != null)
        {
            cam.enabled = false;
        }
        
        DestroyFruitLayoutItems();
        
        base.CloseMenuStage();
    }

    public void DrawFruitLayoutItems()
    {
        // Existing items are destroyed first, so calling this again rebuilds the list from the
        // profile instead of appending to it.
        if (fruitLayoutItems.Count > 0)
        {
            DestroyFruitLayoutItems();
        }

        for (int i = 0; i < PlayerProfileHandler.GetPlayerProfile_Fruit().Count; i++)
        {
            FruitLayoutItem layoutItem = Instantiate(fruitLayoutItem, layout, false);
            layoutItem.SetFruit(PlayerProfileHandler.GetPlayerProfile_Fruit()[i]);
            fruitLayoutItems.Add(layoutItem);
        }

        // With no fruit in the profile, the empty-stash message is shown instead.
        if (fruitLayoutItems.Count == 0)
        {
            noStashMessage.SetActive(true);
        }
        else
        {
            noStashMessage.SetActive(false);
        }
    }

    private void DestroyFruitLayoutItems()
    {
        foreach (FruitLayoutItem item in fruitLayoutItems)
        {
            Destroy(item.gameObject);
        }

        // Each item's whole GameObject is destroyed, and the list is replaced so no references to
        // destroyed items remain.
        fruitLayoutItems = new List<FruitLayoutItem>();
    }
}
