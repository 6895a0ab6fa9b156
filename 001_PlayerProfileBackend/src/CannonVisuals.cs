/*
 * Shows the cannon in the main menu: it spawns the model for the player's current cannon level,
 * switches the cannon menu view on and off, and plays the shoot sequence. Static entry points
 * forward to the single instance registered in Awake, and log a warning when there is none.
 * Entering the menu sets the menu animator flag, hands the cannon camera to MainMenuCameraHandler
 * and hides the canvases under this object; exiting clears the flag and shows them again. An
 * upgrade event from the distance profile respawns the model and plays its level-up animation.
 */
using System.Collections;
using UnityEngine;

public class CannonVisuals : MonoBehaviour
{
    // Singleton Instance:
    private static CannonVisuals instance;

    public delegate void CannonAnimationCallback();

    [SerializeField] private float animationLength = 2.5f;
    [SerializeField] private float shootParticleDelay = 2.1f;
    [SerializeField] private Transform cannonSpawnLocation;
    [SerializeField] private GameObject[] cannonLevelPrefabs;
    private ParticleSpawner particleSpawner;
    private GameObject currentCannonObject;
    private Animator currentCannonAnimator;
    private Animator menuAnimator;
    private Camera cannonCamera;
    private Canvas[] m_Canvases;

    #region Monobehaviour

    private void Awake()
    {
        menuAnimator = GetComponentInChildren<Animator>();
        // The true argument also finds a camera on an inactive child; it is disabled here and
        // later passed to MainMenuCameraHandler.ActivateCamera by the menu and shoot paths.
        cannonCamera = GetComponentInChildren<Camera>(true);
        // Captured once. The menu calls hide and show only these canvases, while the shoot routine
        // searches the whole scene.
        m_Canvases = GetComponentsInChildren<Canvas>();

        if (cannonCamera)
        {
            cannonCamera.enabled = false;
        }
        instance = this;
    }

    private void OnEnable()
    {
        PersistantDistanceProfile.OnCannonUpgraded += CannonUpgraded;
    }

    private void OnDisable()
    {
        PersistantDistanceProfile.OnCannonUpgraded -= CannonUpgraded;
    }

    private void Start()
    {
        SpawnCannonObject();
    }

    #endregion Monobehaviour

    #region Static

    public static void EnterCannonMenu()
    {
        if (InstanceCheck())
        {
            instance.Local_EnterCannonMenu();
        }
    }

    public static void ExitCannonMenu()
    {
        if (InstanceCheck())
        {
            instance.Local_ExitCannonMenu();
        }
    }

    public static void PlayShootAnimation(CannonAnimationCallback onFinishCallback)
    {
        if (InstanceCheck())
        {
            instance.Local_PlayShootAnimation(onFinishCallback);
        }
    }

    private static bool InstanceCheck()
    {
        if (instance)
        {
            return true;
        }
        else
        {
            Debug.LogWarning("No Cannon Visuals");
            return false;
        }
    }

    #endregion Static

    #region Member

    private void Local_EnterCannonMenu()
    {
        menuAnimator.SetBool("InCannonMenu", true);
        MainMenuCameraHandler.ActivateCamera(cannonCamera);

        // Disable Canvas:
        foreach (Canvas canvas in m_Canvases)
        {
            canvas.gameObject.SetActive(false);
        }
    }

    private void Local_ExitCannonMenu()
    {
        menuAnimator.SetBool("InCannonMenu", false);

        // enable Canvas:
        foreach (Canvas canvas in m_Canvases)
        {
            canvas.gameObject.SetActive(true);
        }
    }

    private void Local_PlayShootAnimation(CannonAnimationCallback onFinishCallback)
    {
        StartCoroutine(AnimationRoutine(onFinishCallback));
    }

    #endregion Member

    private IEnumerator AnimationRoutine(CannonAnimationCallback onFinishCallback)
    {
        // Searches the scene's canvases and skips those carrying DontDestroyOnLoad, so persistent
        // UI stays visible during the shot.
        Canvas[] canvases = FindObjectsOfType<Canvas>();
        // Disable Canvas:
        foreach (Canvas canvas in canvases)
        {
            if (canvas.GetComponent<DontDestroyOnLoad>() == null) // don't kill global canvases.
            {
                canvas.gameObject.SetActive(false);
            }
        }

        menuAnimator.SetTrigger("Shoot");
        currentCannonAnimator.SetTrigger("Shoot");
        MainMenuCameraHandler.ActivateCamera(cannonCamera);

        // Realtime waits ignore Time.timeScale. With the defaults, haptics and particles fire at
        // 2.1 s and the callback runs 0.4 s later, at 2.5 s in all.
        yield return new WaitForSecondsRealtime(shootParticleDelay);
        HapticsHandler.Vibrate(HapticsHandler.VibrateType.MediumImpact);
        if (particleSpawner)
        {
            particleSpawner.PlayParticle();
        }
        yield return new WaitForSecondsRealtime(animationLength - shootParticleDelay);

        onFinishCallback.Invoke();
    }

    private void CannonUpgraded()
    {
        SpawnCannonObject();
        currentCannonAnimator.SetTrigger("LevelUp");
    }

    private void SpawnCannonObject()
    {
        // The old model is destroyed before the new one is made, so only one cannon stays under
        // the spawn point after an upgrade.
        if (currentCannonObject != null)
        {
            Destroy(currentCannonObject);
        }

        currentCannonObject = Instantiate(GetCannonPrefab(), cannonSpawnLocation.position, cannonSpawnLocation.rotation, cannonSpawnLocation);
        currentCannonAnimator = currentCannonObject.GetComponent<Animator>();
        particleSpawner = GetComponentInChildren<ParticleSpawner>();
    }

    private GameObject GetCannonPrefab()
    {
        // Example: level 1 picks index 0. With five prefabs, level 7 gives index 6, which the
        // check below clamps to 4, the last prefab.
        int cannonLevel = PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentCannonLevel() - 1; // - 1 for 0 indexed array.
        if (cannonLevel >= cannonLevelPrefabs.Length) // catch for if len is longer than the amount of prefabs.
            cannonLevel = cannonLevelPrefabs.Length - 1;
        return cannonLevelPrefabs[cannonLevel];
    }
}
