using UnityEngine;

public class SimpleRotate : MonoBehaviour {
    /// <summary>
    /// Change in rotation
    /// </summary>
    [SerializeField] Vector3 rotSpeed = Vector3.zero;

    /// <summary>
    /// True will cause the rotation to use unscaled time.
    /// </summary>
    [SerializeField] bool unscaledTime = false;

    // Update is called once per frame
    void Update () {
        // Unscaled time keeps the rotation going while the game is paused or slowed through the
        // timescale.
        float deltaTime = Time.deltaTime;
        if(unscaledTime) {
            deltaTime = Time.unscaledDeltaTime;
        }

        // rotSpeed is in degrees per second on each axis.
        transform.Rotate(rotSpeed.x * deltaTime, rotSpeed.y * deltaTime, rotSpeed.z * deltaTime);
    }
}
