/*
 * A card for an empty tree slot that slides sideways toward a target adjusted by MoveLeft and
 * MoveRight. It passes each move on to a linked 3D tree item so the two stay in step. GoToStore
 * opens the tree store for the slot index given through SetTreeSlotIndex. The linked 3D object is
 * destroyed together with this card.
 */
using UnityEngine;

public class BuyTreeLayoutItem : MonoBehaviour, ILayoutItemMoveable
{
    RectTransform rt;
    Vector2 moveTarget = Vector2.zero;

    int treeSlotIndex = 0;
    float speed = 10;
    bool moveLayout;
    UnityEngine.UI.CanvasScaler scaler;
    float moveAmount;

    TreeLayoutItem3D layoutItem3D;
	// Use this for initialization
	void Start () {
        rt = GetComponent<RectTransform>();
        moveTarget = rt.anchoredPosition;
        scaler = GetComponentInParent<UnityEngine.UI.CanvasScaler>();
        // One slot step equals the canvas reference width, taken from the CanvasScaler on a
        // parent.
        moveAmount = scaler.referenceResolution.x;
	}

    private void OnDestroy()
    {
        if (layoutItem3D != null)
        {
            // The card owns its 3D counterpart, so removing the card also removes the 3D tree.
            Destroy(layoutItem3D.gameObject);
        }
    }

    // Update is called once per frame
    void Update () {
		if (moveLayout)
        {
            // The card eases toward moveTarget without regard to time scale, then snaps once it is
            // within 0.01.
            rt.anchoredPosition = Vector2.Lerp(rt.anchoredPosition, moveTarget, speed * Time.unscaledDeltaTime);
            if (Vector2.Distance(moveTarget, rt.anchoredPosition) < 0.01f)
            {
                rt.anchoredPosition = moveTarget;
                moveLayout = false;
            }
        }
	}

    #region ILayoutItemMoveable

    public void MoveLeft(int slots)
    {
        moveTarget += new Vector2(-moveAmount * slots, 0);
        moveLayout = true;
        if (layoutItem3D != null)
        {
            // A move is forwarded only if SetLayoutItem3D has already linked an item; moves made
            // before linking are not replayed to it.
            layoutItem3D.MoveLeft(slots);
        }
    }

    public void MoveRight(int slots)
    {
        moveTarget += new Vector2(moveAmount * slots, 0);
        moveLayout = true;
        if(layoutItem3D != null)
        {
            layoutItem3D.MoveRight(slots);
        }
    }

    #endregion


    public void GoToStore()
    {
        // The slot index is 0 unless SetTreeSlotIndex was called first.
        UIHandler.OpenMenu_TreeStoreMenu(treeSlotIndex, false);
    }

    public void SetTreeSlotIndex(int index)
    {
        treeSlotIndex = index;
    }

    public void SetLayoutItem3D(TreeLayoutItem3D tree)
    {
        layoutItem3D = tree;
    }
}
