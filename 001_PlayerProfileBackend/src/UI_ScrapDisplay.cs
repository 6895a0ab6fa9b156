/*
 * Shows the scrap collected as a pop-up that appears when PlayerScoreTracker reports scrap. The
 * count then steps up each time a particle from a ParticleAttractTimed among the parent's children
 * reaches its destination. Each arrival punches the text's scale, updates the figure and restarts
 * a 2 s timer that hides the pop-up.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_ScrapDisplay : MonoBehaviour
{

    [SerializeField] private GameObject displayRoot;
    [SerializeField] private TextMeshProUGUI scrapDisplay;

    ParticleAttractTimed particleAttractTimed;
    ParticleSystem particleSys;
    int scrapCountOnLastUpdate;

    private void OnEnable()
    {
        PlayerScoreTracker.OnScrapCollected += ScrapCollectedIncreased;
    }
    private void OnDisable()
    {
        PlayerScoreTracker.OnScrapCollected -= ScrapCollectedIncreased;
    }

    void Start()
    {
        Hide();

        scrapCountOnLastUpdate = PlayerScoreTracker.GetScrapCollected();
        scrapDisplay.text = StringUtilities.FormatScrapOutput(scrapCountOnLastUpdate);
        // Inactive children are searched too. If none is found, the figure stays at the value read
        // here.
        particleAttractTimed = transform.parent.GetComponentInChildren<ParticleAttractTimed>(true);
        if (particleAttractTimed != null)
        {
            particleAttractTimed.OnParticleReachesDestination += UpdateCoinUI;
            particleSys = particleAttractTimed.GetComponent<ParticleSystem>();
        }
    }


    void UpdateCoinUI()
    {
        // Drops the pending Hide, so the 2 s timer restarts from this arrival.
        CancelInvoke();
        displayRoot.SetActive(true);
        iTween.Stop(scrapDisplay.gameObject);
        scrapDisplay.transform.localScale = Vector3.one;
        iTween.PunchScale(scrapDisplay.gameObject, Vector3.one * 0.5f, 0.2f);

        int displayNumber = 0;
        if (particleSys != null && particleSys.particleCount > 1)
        {
            // The remaining gap is split evenly over the live particles: shown 10, collected 30
            // and 5 particles give 10 + 20 / 5 = 14. Integer division drops any remainder.
            displayNumber = Mathf.FloorToInt((PlayerScoreTracker.GetScrapCollected() - scrapCountOnLastUpdate) / particleSys.particleCount);
            displayNumber += scrapCountOnLastUpdate;
        }
        else
        {
            // With no particle system, or with one particle or none alive, the figure jumps
            // straight to the full total.
            displayNumber = PlayerScoreTracker.GetScrapCollected();
        }
        scrapDisplay.text = StringUtilities.FormatScrapOutput(displayNumber);
        scrapCountOnLastUpdate = displayNumber;
        this.Invoke("Hide", 2f);
    }

    void Hide()
    {
        displayRoot.SetActive(false);
    }

    void ScrapCollectedIncreased()
    {
        displayRoot.SetActive(true);
    }
}
