/*
 * Animates one dot in a row of orchard slot indicators and tints it by the state of its matching
 * tree. Each dot takes its tree by its sibling index. Update colors it with the full-tree color
 * when that tree reports full. The public setters swap the sprite and ease the layout size toward
 * a target. Filled dots grow 6 units in each dimension, and hollow and plus dots return to base
 * size. Base sizes are captured once, lazily, and a running animation is stopped and its size
 * reset before a new one starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OrchardSlotDot : MonoBehaviour
{
    [SerializeField] private Sprite filled;
    [SerializeField] private Sprite hollow;
    [SerializeField] private Sprite plus;

    private bool init = false;

    private Image image;
    private LayoutElement layoutElement;
    /// <summary>
    /// Used as the per-frame lerp factor, multiplied by unscaled delta time. At 60 fps this gives
    /// about 0.17 of the remaining gap each frame.
    /// </summary>
    private float lerpSpeed = 10f;
    private float bigSize = 6f;
    private float minHeight;
    private float minWidth;

    private Coroutine coroutine = null;

    [SerializeField] private Color normalColor;
    [SerializeField] private Color fullTreeColor;

    /// <summary>
    /// Runs lazily from the first Set call or Update, so the base sizes are read from the
    /// LayoutElement before any enlargement is applied.
    /// </summary>
    private void Init()
    {
        image = GetComponent<Image>();
        layoutElement = GetComponent<LayoutElement>();
        minHeight = layoutElement.minHeight;
        minWidth = layoutElement.minWidth;
        init = true;
    }

    private void ResetSize()
    {
        layoutElement.minHeight = minHeight;
        layoutElement.minWidth = minWidth;
    }

    /// <summary>
    /// Makes each setter start from the base size when it interrupts an animation. A finished
    /// animation clears the coroutine, so a completed enlargement is kept and the next setter eases
    /// back from it.
    /// </summary>
    private void SafetyFirst()
    {
        if (!init)
        {
            Init();
        }
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            ResetSize();
        }
    }

    private void Update()
    {
        if (!init)
        {
            Init();
        }
        UpdateColor();
    }

    private void UpdateColor()
    {
        FruitTree[] trees = PlayerProfileHandler.GetPlayerProfile_TreeSlots();
        // Dots are matched to tree slots by sibling order. Dots beyond the slot count keep their
        // current color.
        int dotIndex = transform.GetSiblingIndex();

        if (dotIndex < trees.Length)
        {
            if (trees[dotIndex] != null && trees[dotIndex].IsTreeFull())
            {
                image.color = fullTreeColor;
            }
            else
            {
                image.color = normalColor;
            }
        }
    }

    public void SetFilled()
    {
        SafetyFirst();
        coroutine = StartCoroutine(SetToTargetCoroutine(filled, minHeight + bigSize, minWidth + bigSize));
    }

    public void SetHollow()
    {
        SafetyFirst();
        coroutine = StartCoroutine(SetToTargetCoroutine(hollow, minHeight, minWidth));
    }

    public void SetPlus()
    {
        SafetyFirst();
        coroutine = StartCoroutine(SetToTargetCoroutine(plus, minHeight, minWidth));
    }

    private IEnumerator SetToTargetCoroutine(Sprite sprite, float targetHeight, float targetWidth)
    {
        image.sprite = sprite;
        // Stops as soon as either dimension is within 1 unit of its target. For example, with a
        // base of 20, growing toward 26 ends once a side passes 25.
        while (Mathf.Abs(targetHeight - layoutElement.minHeight) > 1 &&
               Mathf.Abs(targetWidth - layoutElement.minWidth) > 1)
        {
            layoutElement.minHeight =
                Mathf.Lerp(layoutElement.minHeight, targetHeight, lerpSpeed * Time.unscaledDeltaTime);
            layoutElement.minWidth = Mathf.Lerp(layoutElement.minWidth, targetWidth, lerpSpeed * Time.unscaledDeltaTime);
            yield return null;
        }
        coroutine = null;
    }
}
