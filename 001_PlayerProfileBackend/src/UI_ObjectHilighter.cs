/*
 * Dims the screen around one UI element by creating four solid images under this object that cover
 * everything outside the element's padded bounds, and can move a pointer arrow to the element's
 * bottom edge. Each public Hilight method finds a particular element through the game's menu
 * classes and passes its RectTransform to HilightObject. They are public so a UnityEvent such as
 * OnStart, which Start invokes once, can pick the element to highlight. Every call creates four
 * new shadow objects.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UI_ObjectHilighter : MonoBehaviour
{
    [SerializeField] private Color shadowColor = Color.black;
    [SerializeField] private float padding = 4;
    [SerializeField] private GameObject pointerArrow;
    [SerializeField] private UnityEvent OnStart;

    private void Start()
    {
        if (OnStart != null)
        {
            OnStart.Invoke();
        }
    }

    public void HilightHealthDisplay()
    {
        HealthDisplay targetDisplay = HealthDisplay.GetCurrentDisplay();
        if (!targetDisplay)
        {
            return;
        }
        RectTransform targetRect = targetDisplay.GetComponent<RectTransform>();
        if (!targetRect)
        {
            return;
        }
        HilightObject(targetRect);

    }
    public void HilightUpgradeButton()
    {
        Button tBtn = OrchardMenu.GetCurrentTreeLayoutItem().GetUpgradeButton();
        RectTransform tRect = tBtn.GetComponent<RectTransform>();
        HilightObject(tRect);
    }
    public void HilightInstaGrowButton()
    {
        Button tBtn = OrchardMenu.GetCurrentTreeLayoutItem().GetInstaGrowButton();
        RectTransform tRect = tBtn.GetComponent<RectTransform>();
        HilightObject(tRect);
    }

    public void HilightTreesFrame()
    {
        GameObject frame = OrchardMenu.GetTreesFrame();
        RectTransform tRect = frame.GetComponent<RectTransform>();
        HilightObject(tRect);
    }

    public void HilightMarketStats()
    {
        RectTransform tRect = FruitMarketMenu.GetCurrentStatsFrame();
        if (!tRect)
        {
            return;
        }

        HilightObject(tRect);
    }

    public void HilightMarketSell()
    { 
        Button tBtn = FruitMarketMenu.GetCurrentSellButton();
        if (!tBtn)
        {
            return;
        }
        RectTransform tRect = tBtn.GetComponent<RectTransform>();
        HilightObject(tRect);
    }

    public void HilightPremiumBoost()
    {
        Button tBtn = FruitMarketMenu.GetCurrentPremiumBoostButton();
        if (!tBtn)
        {
            return;
        }
        RectTransform tRect = tBtn.GetComponent<RectTransform>();
        HilightObject(tRect);
    }

    public void HilightObject(RectTransform targetObject)
    {
        Image[] images = new Image[4];

        for (int i = 0; i < images.Length; i++)
        {
            GameObject newObj = new GameObject("Hilight Shadow " + i);
            newObj.transform.SetParent(this.transform);
            images[i] = newObj.AddComponent<Image>();
            // A 1 by 1 size with pivot and anchors at the bottom-left makes localScale the width
            // and height in canvas units and position the bottom-left corner.
            images[i].rectTransform.sizeDelta = new Vector2(1, 1);
            images[i].rectTransform.pivot = Vector2.zero;
            images[i].rectTransform.anchorMin = Vector2.zero;
            images[i].rectTransform.anchorMax = Vector2.zero;
            images[i].color = shadowColor;
        }

        Canvas canvas = GetComponentInParent<Canvas>();

        Canvas targetCanvas = targetObject.GetComponentInParent<Canvas>();

        if (canvas == null || targetCanvas == null)
        {
            Debug.LogError("UI_ObjectHilighter could not find one of its canvases.");
            return;
        }

        Vector3[] corners = new Vector3[4];
        // Unity fills the corners in order bottom-left, top-left, top-right, bottom-right; the
        // padding and shadow maths below depend on that order.
        targetObject.GetWorldCorners(corners);

        // On a Screen Space Camera canvas the world corners are turned into screen pixels through
        // its camera; other modes use the world corners as they are.
        if (targetCanvas.renderMode == RenderMode.ScreenSpaceCamera)
        {
            for (int i = 0; i < corners.Length; i++)
            {
                corners[i] = targetCanvas.worldCamera.WorldToScreenPoint(corners[i]);

            }
        }

        // Each corner is pushed outward by padding pixels, so the shadows leave a clear margin
        // around the element.
        corners[0].x -= padding;
        corners[0].y -= padding;

        corners[1].x -= padding;
        corners[1].y += padding;

        corners[2].x += padding;
        corners[2].y += padding;

        corners[3].x += padding;
        corners[3].y -= padding;

        if (pointerArrow)
        {
            // The arrow goes to the middle of the padded bottom edge: with corners at x 100 and
            // 300 it is placed at x 200.
            pointerArrow.transform.position = new Vector3((corners[0].x + (corners[3].x - corners[0].x) / 2), corners[0].y, 0f);
        }

        // The bottom shadow spans the padded width from the screen bottom up to the padded bottom
        // edge. Sizes are divided by scaleFactor to turn pixels into canvas units: 200 px at a
        // scale factor of 2 gives 100.
        images[0].transform.localScale = new Vector3(Mathf.Ceil(corners[3].x - corners[0].x), Mathf.Ceil(corners[0].y), 1) / canvas.scaleFactor;
        images[0].transform.position = new Vector3(Mathf.Ceil(corners[0].x), 0, 1);

        // The top shadow spans the same width from the padded top edge up to the top of the
        // screen.
        images[1].transform.localScale = new Vector3(Mathf.Ceil(corners[3].x - corners[0].x), Mathf.Ceil(Screen.height - (corners[1].y)), 1)/ canvas.scaleFactor;
        images[1].transform.position = new Vector3(Mathf.Ceil(corners[1].x), Mathf.Ceil(corners[1].y), 1);

        // The left shadow is a full-height strip from the screen's left edge to the padded left
        // edge.
        images[2].transform.localScale = new Vector3(Mathf.Ceil(corners[1].x), Mathf.Ceil(Screen.height), 1)/ canvas.scaleFactor;
        images[2].transform.position = new Vector3(0, 0, 1);

        // The right shadow is a full-height strip from the padded right edge to the screen's right
        // edge.
        images[3].transform.localScale = new Vector3(Mathf.Ceil(Screen.width - corners[2].x), Mathf.Ceil(Screen.height), 1)/ canvas.scaleFactor;
        images[3].transform.position = new Vector3(Mathf.Ceil(corners[3].x), 0, 1);

    }
}
