/*
 * Places up to four sparkles in the corners of a UI element's rect. It spawns them one second
 * apart in real time, in this order: upper-left, bottom-right, upper-right, bottom-left. Each
 * sparkle's repeating death signal calls its own Make method again, and because the sparkle
 * already exists, that call only moves it to a new random spot in the same corner. The shared
 * prefab comes from UISparkleSystemHandler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UISparkleSystem : MonoBehaviour
{
    UISparkle upperLeft;

    UISparkle upperRight;

    UISparkle bottomLeft;

    UISparkle bottomRight;

    RectTransform rt;
    Rect rect;

    // Start is called before the first frame update
    void Start()
    {
        rt = GetComponent<RectTransform>();

        if (rt == null)
        {
            Debug.LogError("Could not find a RectTransform to add sparkles to!");
            return;
        }

        // Each bound is scaled toward zero. For a centred 200×100 rect, the bounds become xMin
        // -90, xMax 90, yMin -32.5 and yMax 37.5.
        rect = new Rect(rt.rect);

        rect.yMax *= 0.75f;
        rect.yMin *= 0.65f;
        rect.xMax *= 0.9f;
        rect.xMin *= 0.9f;

        StartCoroutine(SpawnSparkles());
    }

    /// <summary>
    /// WaitForSecondsRealtime keeps the stagger working while the timescale is zero or slowed.
    /// </summary>
    IEnumerator SpawnSparkles()
    {
        // Without a sparkle prefab there is nothing to place.
        if (UISparkleSystemHandler.GetSparklePrefab() == null) yield break;
        MakeUpperLeft();
        yield return new WaitForSecondsRealtime(1f);
        MakeBottomRight();
        yield return new WaitForSecondsRealtime(1f);
        MakeUpperRight();
        yield return new WaitForSecondsRealtime(1f);
        MakeBottomLeft();
    }

    /// <summary>
    /// The first call creates the sparkle and subscribes this method to its death signal. Later
    /// calls only move it. With the sample bounds, x falls between -18 and -90 and y between 7.5
    /// and 37.5.
    /// </summary>
    private void MakeUpperLeft()
    {
        if (upperLeft == null && UISparkleSystemHandler.GetSparklePrefab() != null)
        {
            upperLeft = Instantiate(UISparkleSystemHandler.GetSparklePrefab(), rt);
            upperLeft.SubscribeToOnDeath(MakeUpperLeft);
        }

        upperLeft.GetComponent<RectTransform>().localPosition = new Vector2(UnityEngine.Random.Range(rect.xMin * 0.2f, rect.xMin), UnityEngine.Random.Range(rect.yMax * 0.2f, rect.yMax)); ;
    }

    /// <summary>
    /// Uses the same pattern for the bottom-right corner, with x between 0.2·xMax and xMax and y
    /// between 0.2·yMin and yMin.
    /// </summary>
    private void MakeBottomRight()
    {
        if (bottomRight == null && UISparkleSystemHandler.GetSparklePrefab() != null)
        {
            bottomRight = Instantiate(UISparkleSystemHandler.GetSparklePrefab(), rt);
            bottomRight.SubscribeToOnDeath(MakeBottomRight);
        }

        bottomRight.GetComponent<RectTransform>().localPosition = new Vector2(UnityEngine.Random.Range(rect.xMax * 0.2f, rect.xMax), UnityEngine.Random.Range(rect.yMin * 0.2f, rect.yMin));
    }

    /// <summary>
    /// Uses the same pattern for the upper-right corner.
    /// </summary>
    private void MakeUpperRight()
    {
        if (upperRight == null && UISparkleSystemHandler.GetSparklePrefab() != null)
        {
            upperRight = Instantiate(UISparkleSystemHandler.GetSparklePrefab(), rt);
            upperRight.SubscribeToOnDeath(MakeUpperRight);
        }

        upperRight.GetComponent<RectTransform>().localPosition = new Vector2(UnityEngine.Random.Range(rect.xMax * 0.2f, rect.xMax), UnityEngine.Random.Range(rect.yMax * 0.2f, rect.yMax));
    }

    /// <summary>
    /// Uses the same pattern for the bottom-left corner.
    /// </summary>
    private void MakeBottomLeft()
    {
        if (bottomLeft == null && UISparkleSystemHandler.GetSparklePrefab() != null)
        {
            bottomLeft = Instantiate(UISparkleSystemHandler.GetSparklePrefab(), rt);
            bottomLeft.SubscribeToOnDeath(MakeBottomLeft);
        }

        bottomLeft.GetComponent<RectTransform>().localPosition = new Vector2(UnityEngine.Random.Range(rect.xMin * 0.2f, rect.xMin), UnityEngine.Random.Range(rect.yMin * 0.2f, rect.yMin));
    }
}
