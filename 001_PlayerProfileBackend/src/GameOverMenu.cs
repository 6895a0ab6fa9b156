/*
 * Waits for the game-over event, triggers a slow-motion punch and, after a one-second real-time
 * delay, shows a results panel with money and scrap payouts. While the panel is open the player
 * HUD is hidden and sound is muffled. Sell collects the fruit, reports analytics and restores
 * sound and music. It then hides the panel and HUD and opens the challenge update menu, either
 * once a currency particle finishes or at once when none is returned. The HUD root is found in
 * Start through the current HealthDisplay.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class GameOverMenu : MonoBehaviour {

    /// <summary>
    /// Seconds waited in real time by MenuOpenRoutine, so timescale changes do not stretch the
    /// delay.
    /// </summary>
    private const float menuOpenDelay = 1f;

    [SerializeField]
    private GameObject objectToShowOnGameOver;

    private GameObject playerHud;

    [SerializeField]
    private TextMeshProUGUI mulchPayoutText;
    [SerializeField]
    private TextMeshProUGUI marketValueText;

    [SerializeField]
    private MusicReference mountainMusic;

    private void OnEnable(){
        // Subscribed only while enabled; OnDisable removes the same handler.
        GameOverTracker.OnGameOver += OnGameOver;
    }

    private void OnDisable(){
        GameOverTracker.OnGameOver -= OnGameOver;
    }

    private void Awake(){
        objectToShowOnGameOver.SetActive(false);
    }

    private void Start(){

        HealthDisplay hud = HealthDisplay.GetCurrentDisplay();
        if (hud)
        {
            // Stores the top-level object of the HUD hierarchy, so hiding it hides everything
            // under that root. If no display exists, playerHud stays null and ShowHud and HideHud
            // do nothing.
            playerHud = hud.transform.root.gameObject;
        }

    }

    private void OnGameOver(){
        TimescaleManager.SloMoPunch(0f);
        StartCoroutine(MenuOpenRoutine());
    }

    private IEnumerator MenuOpenRoutine(){

        // WaitForSecondsRealtime keeps counting even though the slow-motion punch ran just before.
        yield return new WaitForSecondsRealtime(menuOpenDelay);
        OpenMenu();

    }

    public void Sell(){

        PlayerCharacter.SellAndCollectCurrentFruit();

        AnalyticsHandler.OnDeath_Sell(PlayerCharacter.GetEquippedFruit(), PlayerReviver.TimesRevived());
        AnalyticsHandler.GameOver(PlayerScoreTracker.GetTotalAirTime(), PlayerScoreTracker.GetDistanceWallRidden(), PlayerScoreTracker.GetDistanceTravelled(), PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentCannonLevel(), PlayerScoreTracker.GetScrapCollected());
        
        AudioManager.UnMuffleSound();

        if (mountainMusic != null)
        {
            AudioManager.PlayMusic(mountainMusic);
        }

        // A returned particle system delays the challenge menu until it raises finishedShowing. A
        // null result takes the else branch and opens the menu immediately.
        CurrencyParticleSystem currencyParticleSystem = CurrencyParticleSystemHandler.PlayMoneyParticleWithTopBar(mulchPayoutText.transform.position);

        if(currencyParticleSystem != null)
        {
            currencyParticleSystem.finishedShowing += OpenMenu_ChallengeUpdateMenu;
            // CloseMenu shows the HUD again, so HideHud right after it keeps the HUD hidden during
            // the transition.
            CloseMenu();
            HideHud();
        }
        else
        {
            CloseMenu();
            HideHud();
            OpenMenu_ChallengeUpdateMenu();
        }

    }

    public void OpenMenu(){

        AudioManager.MuffleSound();

        if (mulchPayoutText)
        {
            // The payout line uses the default GetValueOfCurrentFruit call and the market line
            // passes false. Both lines append the same scrap total.
            mulchPayoutText.text = "+ " + StringUtilities.FormatMoneyOutput(FruitValueCalculator.GetValueOfCurrentFruit()) + "    " + "+ " + StringUtilities.FormatScrapOutput(PlayerScoreTracker.GetScrapCollected());
        }
        if (marketValueText)
        {
            marketValueText.text =  "+ " + StringUtilities.FormatMoneyOutput(FruitValueCalculator.GetValueOfCurrentFruit(false)) + "    " + "+ " + StringUtilities.FormatScrapOutput(PlayerScoreTracker.GetScrapCollected());
        }

        objectToShowOnGameOver.SetActive(true);
        HideHud();

    }

    private void ShowHud()
    {
        if (playerHud)
        {
            playerHud.SetActive(true);
        }
    }

    private void HideHud()
    {
        if (playerHud)
        {
            playerHud.SetActive(false);
        }
    }

    public void CloseMenu()
    {

        // Undoes the MuffleSound from OpenMenu.
        AudioManager.UnMuffleSound();

        objectToShowOnGameOver.SetActive(false);
        ShowHud();
    }

    public void OpenMenu_ChallengeUpdateMenu()
    {
        UIHandler.OpenMenu_ChallengeUpdateMenu();
    }

}
