/*
 * Pulses a RectTransform's size between a fraction of its starting size and its full size, with a
 * ping-pong over time. The target is the override if one is set, otherwise this object's own
 * RectTransform.
 */
using UnityEngine;

public class AnimateSizeDelta : MonoBehaviour {

    [SerializeField]
    private RectTransform targetOverride;
    [SerializeField]
    private bool ignoreTimescale;

    private Vector2 baseSizeDelta;

    [SerializeField]
    [Range(0,1)]
    private float minSizeDeltaRatio = 0.5f;
    [SerializeField]
    [Range(0, 1)]
    float speed = 1;

    private RectTransform target
    {
        get
        {
            if(targetOverride != null){
                return targetOverride;
            }

            return transform as RectTransform;
        }
    }

    private void Start() {
        // The base size is captured once here. Each frame Update overwrites sizeDelta from this
        // base, so size changes made by other code later are not used.
        baseSizeDelta = target.sizeDelta;
    }

    private void Update() {
        if (ignoreTimescale)
        {
            // Factor = ratio + (1 - ratio) * PingPong. With ratio 0.5 the factor runs from 0.5 to
            // 1, so a 200x100 base swings between 100x50 and 200x100. At speed 1 one round trip
            // takes two seconds. Unscaled time keeps the animation running when the timescale is
            // 0.
            target.sizeDelta = baseSizeDelta * (minSizeDeltaRatio + (1 - minSizeDeltaRatio) * Mathf.PingPong(Time.unscaledTime * speed, 1));
        }
        else
        {
            // Same formula on scaled time, so the animation stops while Time.timeScale is 0.
            target.sizeDelta = baseSizeDelta * (minSizeDeltaRatio + (1 - minSizeDeltaRatio) * Mathf.PingPong(Time.time * speed, 1));
        }
    }

}
