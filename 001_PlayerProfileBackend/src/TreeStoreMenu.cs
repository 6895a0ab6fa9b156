/*
 * Carries the tree slot index and replace flag that Setup stores before the menu opens; -1 means
 * no slot was given. Swiping is disabled while the menu is open and re-enabled on close. The swipe
 * handler is looked up in the scene on opening and cached once found.
 */
using System;
using UnityEngine;
public class TreeStoreMenu : Menu
{
    private int treeSlotIndex = -1;
    private MenuStageTreeStore treeStore;
    private bool m_Replacing;
    private UI_SwipeHandler swipeHandler;
    public void Setup(int index, bool replacing)
    {
        this.treeSlotIndex = index;
        this.m_Replacing = replacing;
    }
    public int GetTreeSlotIndex()
    {
        return this.treeSlotIndex;
    }
    public bool IsReplacing()
    {
        return this.m_Replacing;
    }
    public override void OpenMenu()
    {
        base.OpenMenu();
        if (this.swipeHandler == null)
        {
            this.swipeHandler = UnityEngine.Object.FindObjectOfType<UI_SwipeHandler>();
        }
        if (this.swipeHandler != null)
        {
            this.swipeHandler.DisableSwiping();
        }
    }
    public override void CloseMenu()
    {
        if (this.swipeHandler != null)
        {
            this.swipeHandler.EnableSwiping();
        }
        base.CloseMenu();
    }
}
