/*
 * Removes this object on wake. It destroys the object when the flag is set and deactivates it
 * otherwise.
 */
using UnityEngine;

public class UI_DeveloperOnlyObject : MonoBehaviour
{
    [SerializeField] private bool destroyObject;

    void Awake()
    {
        if (destroyObject)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
