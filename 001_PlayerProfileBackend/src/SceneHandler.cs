/*
 * Runs scene loads on a lazily created, persistent helper object and reports their start and end
 * through two static actions. A load waits one real-time second and loads the scene in the
 * background until it is ready, then lets it activate. In the two gameplay scenes it also waits
 * for level generation. It unloads unused assets before signalling completion. The remaining
 * static queries report on the active scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;

public class SceneHandler : MonoBehaviour
{
    private static SceneHandler instance;
    private Coroutine loadingCo;
    private AsyncOperation loadingOperation;

    public static System.Action beginningSceneLoad;
    public static System.Action completedSceneLoad;

    public class Scenes
    {
        public const string MAINMENU = "MainMenu";
        public const string GAME = "Endless_Test_Level";
        public const string TUTORIAL = "Endless_Tutorial_Level";
        public const string INITIALIZATION = "InitializationScene";
    }

    /// <summary>
    /// Creates the helper on first use with a DontDestroyOnLoad component, so it survives the scene
    /// changes it drives; every public entry point reaches this first.
    /// </summary>
    private static bool Init()
    {
        if(instance == null)
        {
            GameObject handlerObject = new GameObject();
            handlerObject.name = "Scene Handler";
            handlerObject.AddComponent<DontDestroyOnLoad>();
            instance = handlerObject.AddComponent<SceneHandler>();
        }

        return instance != null;
    }

    public static void ReloadScene()
    {
        LoadScene(SceneManager.GetActiveScene().name);
    }

    public static void LoadScene(string sceneName)
    {
        Init();

        // A new request cancels any load still running, so completedSceneLoad may never fire for
        // the cancelled one. Its scene is let through, since a load held back blocks later loads.
        if(instance.loadingCo != null)
        {
            instance.StopCoroutine(instance.loadingCo);
            if(instance.loadingOperation != null)
                instance.loadingOperation.allowSceneActivation = true;
        }

        instance.loadingCo = instance.StartCoroutine(instance.LoadScene_Local(sceneName));
    }

    private IEnumerator LoadScene_Local(string sceneName)
    {
        if(beginningSceneLoad != null)
        {
            beginningSceneLoad();
        }

        // WaitForSecondsRealtime keeps this pause at one second even when Time.timeScale is 0 or
        // scaled.
        yield return new WaitForSecondsRealtime(1.0f);

        AsyncOperation progress = loadingOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
        progress.allowSceneActivation = false;
        // While activation is disallowed, Unity's load progress stops at 0.9, so this wait ends
        // when the scene is fully loaded but not yet shown.
        yield return new WaitUntil(() => progress.progress >= 0.9f);
        progress.allowSceneActivation = true;

        if (sceneName == Scenes.GAME || sceneName == Scenes.TUTORIAL)
        {
            // In the game and tutorial scenes, completion also waits until LevelGenerator reports
            // the level loaded.
            yield return new WaitUntil(LevelGenerator.IsLevelLoaded);
        }

        AsyncOperation unload = Resources.UnloadUnusedAssets();
        yield return new WaitUntil(() => unload.isDone);

        if(completedSceneLoad != null)
        {
            completedSceneLoad();
        }
    }

    public static bool IsGameplayScene()
    {
        Init();

        string activeScene = SceneManager.GetActiveScene().name;
        return (activeScene == Scenes.GAME || activeScene == Scenes.TUTORIAL);
    }

    public static bool IsValidSceneForOutOfGameRewarder()
    {
        Init();

        string activeScene = SceneManager.GetActiveScene().name;
        return (activeScene == Scenes.MAINMENU || activeScene == Scenes.GAME || activeScene == Scenes.TUTORIAL);
    }
}
