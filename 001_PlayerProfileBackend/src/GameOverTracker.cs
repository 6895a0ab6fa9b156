/*
 * Turns a player death into a game-over event. StartTracking creates one tracker object, which
 * while enabled listens for PlayerCharacter's death event and raises the static OnGameOver event
 * in turn, doing nothing when no handler is subscribed.
 */
using UnityEngine;

public class GameOverTracker : MonoBehaviour
{
    public delegate void GameOverAction();
    public static event GameOverAction OnGameOver;

    private static GameOverTracker instance;

    public static void StartTracking()
    {
        // A second call only logs; the existing tracker stays the only one.
        if (instance)
        {
            Debug.LogError("Already Tracking");
            return;
        }

        GameObject inst = new GameObject("Game Over Tracker (instance)");
        instance = inst.AddComponent<GameOverTracker>();
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps the static death event from calling a
    /// disabled or destroyed tracker.
    /// </summary>
    private void OnEnable()
    {
        PlayerCharacter.OnPlayerDeath += OnPlayerDied;
    }

    private void OnDisable()
    {
        PlayerCharacter.OnPlayerDeath -= OnPlayerDied;
    }

    private void OnPlayerDied()
    {
        if (OnGameOver != null)
        {
            OnGameOver.Invoke();
        }
    }
}
