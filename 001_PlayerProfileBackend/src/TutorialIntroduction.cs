/*
 * Runs the introductory tutorial: it completes when the player enters the market, and it opens one
 * chosen stage the first time the active scene becomes the tutorial level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialIntroduction : Tutorial
{
    /// <summary>
    /// Index into Stages of the stage opened on reaching the tutorial level, so it must be a valid
    /// index.
    /// </summary>
    [SerializeField] private int stageToOpenOnEnteringTutorialLevel;

    void OnEnable()
    {
        // This is subscribed on enable rather than in Begin, so entering the market completes the
        // tutorial whenever this component is enabled.
        PlayerCharacter.OnPlayerEnteredMarket += TutorialComplete;
    }

    void OnDisable()
    {
        PlayerCharacter.OnPlayerEnteredMarket -= TutorialComplete;
    }

    public override void Begin()
    {
        base.Begin();

        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
    }

    public override void TutorialComplete()
    {
        base.TutorialComplete();
    }

    public void RestrictMarketSpawning()
    {
        LevelGenerator.RestrictMarketSpawning();
    }

    public void LiftMarketSpawningRestriction()
    {
        LevelGenerator.LiftMarketSpawningRestriction();
    }

    /// <summary>
    /// Runs on every scene change until the tutorial level becomes active, then unsubscribes so the
    /// stage opens only once.
    /// </summary>
    private void SceneManager_activeSceneChanged(Scene previousScene, Scene newScene)
    {
        if (newScene.name.Equals("Endless_Tutorial_Level"))
        {

            Stages[stageToOpenOnEnteringTutorialLevel].OpenStage();

            SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
        }
    }
}
