/*
 * Destroys its GameObject once the delay passed to DestroyTime has elapsed.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour
{
    public void DestroyTime(float time)
    {
        Invoke("DestroyObject", time);
    }

    private void DestroyObject()
    {
        Destroy(gameObject);
    }
}
