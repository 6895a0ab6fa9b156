/*
 * Singleton component that owns Time.timeScale. Every static call goes through InstanceCheck,
 * which creates the manager object on demand. Slow motion sets a target scale that Update eases
 * back to 1 using real elapsed time. Pausing forces the engine scale to 0 but keeps that target
 * for when play resumes.
 */
using UnityEngine;

public class TimescaleManager : MonoBehaviour
{
    private const string defaultGameObjectName = "TimescaleManager";
    private const float timeScaleReturnSpeed = 8.5f;
    private const float minTimeBetweenSloMoEvents = 0.5f;

    private static TimescaleManager instance;

    private bool paused = false;
    private float lastTimeOfUpdate = 0;
    private float timeOfLastSloMoEvent = 0.0f;
    private float timeScale = 1;
    /// <summary>
    /// Measured from realtimeSinceStartup, so the ease back to normal speed is not itself slowed by
    /// the slow motion.
    /// </summary>
    private float realtimeDeltaTime = 0.01f;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            Time.timeScale = timeScale;
            lastTimeOfUpdate = Time.realtimeSinceStartup;
        }
        else
        {
            // Only the component is destroyed; its GameObject stays in place.
            Destroy(this);
        }
    }

    private void OnDestroy()
    {
        Time.timeScale = 1;
    }

    private void Update()
    {
        realtimeDeltaTime = Time.realtimeSinceStartup - lastTimeOfUpdate;
        lastTimeOfUpdate = Time.realtimeSinceStartup;

        if (paused)
        {
            //appending this timer allows for a smoother anitmation after unpausing as some animations may rely on the evented timers
            Shader.SetGlobalFloat("_UnscaledTime", (Time.unscaledTime - Time.time));
        }

        if (paused && Time.timeScale > 0)
        {
            Time.timeScale = 0;
        }
        else if (!paused)
        {
            Time.timeScale = timeScale;

            if (timeScale < 1)
            {
                // At 8.5 per real second, a punch to 0.01 reaches 1 after about 0.12 seconds.
                timeScale = Mathf.MoveTowards(timeScale, 1, timeScaleReturnSpeed * realtimeDeltaTime);
            }
        }
    }

    public static bool IsPaused()
    {
        if (InstanceCheck())
        {
            return instance.paused;
        }

        return false;
    }
    public static void Pause()
    {
        if (InstanceCheck())
        {
            instance.paused = true;
            AudioManager.StopAllSoundEffects();
            AudioManager.MuffleSound();
        }
    }
    public static void UnPause()
    {
        if (InstanceCheck())
        {
            instance.paused = false;
            AudioManager.UnMuffleSound();
        }
    }

    public static void SloMoPunch(float sloMoTimeScale)
    {
        if (InstanceCheck())
        {
            float currentTime = Time.time;
            // Punches within 0.5 seconds of scaled time after the last accepted one are ignored;
            // scaled time crawls during slow motion, so this window lasts longer in real time.
            if (currentTime - instance.timeOfLastSloMoEvent > minTimeBetweenSloMoEvents)
            {
                instance.timeScale = sloMoTimeScale;
                instance.timeOfLastSloMoEvent = currentTime;
            }
        }
    }
    public static void SetFrameTimescale(float newTimeScale)
    {
        if (InstanceCheck())
        {
            // Values below 1 ease back to 1; values at or above 1 stay until changed.
            instance.timeScale = newTimeScale;
        }
    }

    public static bool InstanceCheck()
    {
        if (!instance)
        {
            GameObject managerObject = new GameObject();
            managerObject.name = defaultGameObjectName;
            // AddComponent runs Awake immediately, which sets instance before the check below.
            managerObject.AddComponent<TimescaleManager>();
        }
        else
        {
            return true;
        }

        if (instance)
        {
            return true;
        }
        else
        {
            Debug.LogError("Failed to Create Instance");
            return false;
        }
    }
}
