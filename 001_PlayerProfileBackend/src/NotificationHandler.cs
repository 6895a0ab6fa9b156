/*
 * Keeps the first instance as a static singleton; a later copy destroys its whole GameObject, or
 * just the component when gameObject compares null.
 */
using System;
using UnityEngine;
public class NotificationHandler : MonoBehaviour
{
    private static NotificationHandler instance;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (base.gameObject != null)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
        else
        {
            UnityEngine.Object.Destroy(this);
        }
    }
    public static void ShowNotification()
    {
    }
}
