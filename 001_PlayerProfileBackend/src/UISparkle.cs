/*
 * Counts unscaled time, so it keeps going while the game is paused. Every four seconds it notifies
 * its subscribers and restarts the count, without destroying itself.
 */
using System;
using UnityEngine;

public class UISparkle : MonoBehaviour
{
    System.Action OnDeath;

    float maxLifeTime = 4f;

    float lifeTime = 0f;

    void Update()
    {
        lifeTime += Time.unscaledDeltaTime;

        if (lifeTime > maxLifeTime)
        {
            if (OnDeath != null)
            {
                OnDeath();
            }
            // Resetting instead of destroying turns the death into a repeating signal, about every
            // four seconds.
            lifeTime = 0f;
        }
    }

    public void SubscribeToOnDeath(System.Action subscriber)
    {
        OnDeath += subscriber;
    }

    public void UnsubscribeToOnDeath(System.Action subscriber)
    {
        // The null check skips removal when there are no subscribers.
        if (OnDeath != null)
        {
            OnDeath -= subscriber;
        }
    }
}
