/*
 * Plays one-shot currency particle effects (money, scrap or premium) that travel from a source
 * position to a target position, and can reveal a top bar in one of several currency layouts. Each
 * Play method instantiates a prefab under this object and hands it to Play_Local, which configures
 * and starts it and restarts the single cleanup coroutine. That coroutine destroys this whole
 * GameObject after the most recently started effect has finished, calling finishedShowing first.
 */
using System;
using System.Collections;
using UnityEngine;

public class CurrencyParticleSystem : MonoBehaviour
{
    private Canvas canvas;

    [SerializeField] private ParticleSystem prefab_MoneyPS;
    [SerializeField] private ParticleSystem prefab_ScrapPS;
    [SerializeField] private ParticleSystem prefab_PremiumPS;
    public Action finishedShowing;
    private Coroutine deleteCoroutine;

    // TopBar settings
    [SerializeField] private TopBar topBar;
    [SerializeField] private GameObject soloMoney;
    [SerializeField] private GameObject soloScrap;
    [SerializeField] private GameObject soloPremium;
    [SerializeField] private GameObject duoScrapPremium;

    /// <summary>
    /// Fetches the Canvas on this object on first use and caches it for later calls.
    /// </summary>
    public Canvas GetCanvas()
    {
        if (this.canvas == null)
        {
            this.canvas = GetComponent<Canvas>();
        }


        return this.canvas;
    }

    public void ShowTopBar_SoloMoney()
    {
        soloMoney.SetActive(true);
        ShowTopBar_Local();
    }

    public void ShowTopBar_SoloScrap()
    {
        soloScrap.SetActive(true);
        ShowTopBar_Local();
    }

    public void ShowTopBar_SoloPremium()
    {
        soloPremium.SetActive(true);
        ShowTopBar_Local();
    }

    public void ShowTopBar_DuoScrapPremium()
    {
        duoScrapPremium.SetActive(true);
        ShowTopBar_Local();
    }

    /// <summary>
    /// Shared tail of the ShowTopBar variants, run after the chosen layout object has been
    /// activated.
    /// </summary>
    private void ShowTopBar_Local()
    {
        topBar.gameObject.SetActive(true);
        topBar.OverrideSetup();
    }


    public void PlayMoney(Vector2 sourceWorldPos, Vector2 targetWorldPos, float duration, float rateOverTime)
    {
        ParticleSystem ps = Instantiate<ParticleSystem>(prefab_MoneyPS, transform, false);
        // Play_Local moves this MagnetPoint to targetWorldPos before the effect starts.
        RectTransform psTarget = ps.GetComponent<ParticleAttractTimed>().MagnetPoint as RectTransform;

        Play_Local(ps, psTarget, sourceWorldPos, targetWorldPos, duration, rateOverTime);
    }

    public void PlayScrap(Vector2 sourceWorldPos, Vector2 targetWorldPos, float duration, float rateOverTime)
    {
        ParticleSystem ps = Instantiate<ParticleSystem>(prefab_ScrapPS, transform, false);
        RectTransform psTarget = ps.GetComponent<ParticleAttractTimed>().MagnetPoint as RectTransform;

        Play_Local(ps, psTarget, sourceWorldPos, targetWorldPos, duration, rateOverTime);
    }

    public void PlayPremium(Vector2 sourceWorldPos, Vector2 targetWorldPos, float duration, float rateOverTime)
    {
        ParticleSystem ps = Instantiate<ParticleSystem>(prefab_PremiumPS, transform, false);
        RectTransform psTarget = ps.GetComponent<ParticleAttractTimed>().MagnetPoint as RectTransform;

        Play_Local(ps, psTarget, sourceWorldPos, targetWorldPos, duration, rateOverTime);
    }

    private void Play_Local(ParticleSystem ps, RectTransform psTarget, Vector2 sourceWorldPos, Vector2 targetWorldPos, float duration, float rateOverTime)
    {
        ParticleSystem.MainModule psMainModule = ps.main;
        ParticleSystem.EmissionModule psEmissionModule = ps.emission;
        RectTransform psRect = ps.GetComponent<RectTransform>();

        // duration is the emission period and rateOverTime the particles per second, so 1.5 s at
        // 20 per second emits about 30 particles.
        psMainModule.duration = duration;
        psEmissionModule.rateOverTime = rateOverTime;

        // If the particle system has a RectTransform, use it to set the source position.
        if (psRect != null)
        {
            psRect.position = sourceWorldPos;
        }

        psTarget.position = targetWorldPos;

        ps.Play();

        // Only one cleanup coroutine is kept, so starting another effect cancels the pending one
        // and the object outlives the last effect. Example: a 1 s effect at t=0 and another 1 s
        // effect at t=2 give destruction no earlier than t=5.
        if (deleteCoroutine != null)
        {
            StopCoroutine(this.deleteCoroutine);
        }
        this.deleteCoroutine = StartCoroutine(DeleteAfterFinish(ps));
    }

    private IEnumerator DeleteAfterFinish(ParticleSystem ps)
    {
        // Waits in the same time base the particle system uses, so a paused game with timeScale 0
        // does not stall cleanup of unscaled effects. The extra 2 s beyond the duration leaves
        // time for particles still in flight.
        if (ps.main.useUnscaledTime == true)
        {
            yield return new WaitForSecondsRealtime(ps.main.duration + 2f);
        }
        else
        {
            yield return new WaitForSeconds(ps.main.duration + 2f);
        }
        // Also waits until the system reports it has stopped, covering particles that live past
        // the margin.
        yield return new WaitUntil(() => ps.isPlaying == false);

        if (finishedShowing != null)
        {
            finishedShowing();
        }

        yield return null;

        // Destroys this object together with every effect instantiated under it, not only ps, so
        // finishedShowing is the last notice listeners get.
        Destroy(this.gameObject);
    }
}
