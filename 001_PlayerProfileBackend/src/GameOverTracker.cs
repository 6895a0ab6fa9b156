using UnityEngine;

/// <summary>
/// Turns the player death event into a global game over event. It is created by StartTracking.
/// </summary>
public class GameOverTracker : MonoBehaviour
{
    public delegate void GameOverAction();
    public static event GameOverAction OnGameOver;

    private static GameOverTracker instance;

    public static void StartTracking()
    {
        // Only logs on a second call; a new tracker is still created and replaces the stored
        // instance.
        if (instance)
        {
            Debug.LogError("Already Tracking");
        }

        GameObject inst = new GameObject("Game Over Tracker (instance)");
        instance = inst.AddComponent<GameOverTracker>();
    }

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
