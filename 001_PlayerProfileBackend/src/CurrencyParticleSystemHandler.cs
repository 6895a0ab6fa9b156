/*
 * Spawns currency particle effects that fly from a source to a target world position. The first
 * handler to wake becomes the static instance, and every static Play method goes through it. Each
 * call checks that instance, clones the serialized prefab, and may switch on a top-bar display on
 * the clone. It then calls PlayMoney, PlayScrap or PlayPremium on the clone. Overloads without
 * duration and rate pass DURATION_STANDARD and RATE_STANDARD, and top-bar variants aim at that
 * currency's TopBar world position. Every Play method returns null when no handler exists, so
 * callers must check the result.
 */
using UnityEngine;

public class CurrencyParticleSystemHandler : MonoBehaviour
{
    public const float DEATHDELAY = 2f;

    /// <summary>
    /// Used by every overload that takes no duration or rate, as 0.5 for duration and 25 for the
    /// rateOverTime argument.
    /// </summary>
    public const float DURATION_STANDARD = 0.50f;
    public const float RATE_STANDARD = 25f;

    /// <summary>
    /// Holds the handler the static methods read the prefab from. Only the first handler to wake
    /// sets it.
    /// </summary>
    private static CurrencyParticleSystemHandler instance;
    [SerializeField] private CurrencyParticleSystem prefab;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Removes only this duplicate component, not its GameObject, so the object stays in
            // the scene without a working handler.
            Destroy(this);
            return;
        }
    }

    /// <summary>
    /// Every Play method calls this first. With no instance it logs an error and returns false, and
    /// the caller then returns null instead of throwing.
    /// </summary>
    private static bool InstanceCheck()
    {
        if (instance == null)
        {
            Debug.LogError("Could not open a CurrencyParticleSystemHandler!  We do not have a CurrencyParticleSystemHandler instance.");
            return false;
        }

        return true;
    }

    public static CurrencyParticleSystem PlayMoneyParticle(Vector2 sourceWorldPos, Vector2 targetWorldPos, float duration, float rateOverTime)
    {
        if (!InstanceCheck()) { return null; }

        // Each call clones a fresh copy of the prefab, and the handler keeps no reference to it
        // after returning it.
        CurrencyParticleSystem particle = GameObject.Instantiate(instance.prefab);
        PlayMoneyParticleSystem_Local(particle, sourceWorldPos, targetWorldPos, duration, rateOverTime);

        return particle;
    }
    public static CurrencyParticleSystem PlayMoneyParticle(Vector2 sourceWorldPos, Vector2 targetWorldPos)
    {
        if (!InstanceCheck()) { return null; }

        CurrencyParticleSystem particle = GameObject.Instantiate(instance.prefab);
        PlayMoneyParticleSystem_Local(particle, sourceWorldPos, targetWorldPos, DURATION_STANDARD, RATE_STANDARD);

        return particle;
    }

    /// <summary>
    /// The top-bar display is switched on before the flight starts. The target is read from TopBar
    /// at call time, so it follows wherever the money slot currently sits.
    /// </summary>
    public static CurrencyParticleSystem PlayMoneyParticleWithTopBar(Vector2 sourceWorldPos, float duration, float rateOverTime)
    {
        if (!InstanceCheck()) { return null; }

        CurrencyParticleSystem particle = GameObject.Instantiate(instance.prefab);
        particle.ShowTopBar_SoloMoney();
        PlayMoneyParticleSystem_Local(particle, sourceWorldPos, TopBar.GetMoneyWorldPosition(), duration, rateOverTime);

        return particle;
    }
    public static CurrencyParticleSystem PlayMoneyParticleWithTopBar(Vector2 sourceWorldPos)
    {
        if (!InstanceCheck()) { return null; }

        CurrencyParticleSystem particle = GameObject.Instantiate(instance.prefab);
        particle.ShowTopBar_SoloMoney();
        PlayMoneyParticleSystem_Local(particle, sourceWorldPos, TopBar.GetMoneyWorldPosition(), DURATION_STANDARD, RATE_STANDARD);

        return particle;
    }

    /// <summary>
    /// Only forwards to PlayMoney, so the top-bar and plain money paths play the flight the same
    /// way.
    /// </summary>
    private static void PlayMoneyParticleSystem_Local(CurrencyParticleSystem ps, Vector2 sourceWorldPos, Vector2 targetWorldPos, float duration, float rateOverTime)
    {
        ps.PlayMoney(sourceWorldPos, targetWorldPos, duration, rateOverTime);
    }

    public static CurrencyParticleSystem PlayScrapParticle(Vector2 sourceWorldPos, Vector2 targetWorldPos, float duration, float rateOverTime)
    {
        if (!InstanceCheck()) { return null; }

        CurrencyParticleSystem particle = GameObject.Instantiate(instance.prefab);
        particle.PlayScrap(sourceWorldPos, targetWorldPos, duration, rateOverTime);

        return particle;
    }
    public static CurrencyParticleSystem PlayScrapParticle(Vector2 sourceWorldPos, Vector2 targetWorldPos)
    {
        if (!InstanceCheck()) { return null; }

        CurrencyParticleSystem particle = GameObject.Instantiate(instance.prefab);
        particle.PlayScrap(sourceWorldPos, targetWorldPos, DURATION_STANDARD, RATE_STANDARD);

        return particle;
    }

    /// <summary>
    /// Unlike the money version, the scrap and premium top-bar methods have no duration or rate
    /// overload and always use the standard values.
    /// </summary>
    public static CurrencyParticleSystem PlayScrapParticleWithTopBar(Vector2 sourceWorldPos)
    {
        if (!InstanceCheck()) { return null; }

        CurrencyParticleSystem particle = GameObject.Instantiate(instance.prefab);
        particle.ShowTopBar_SoloScrap();
        PlayScrapParticleSystem_Local(particle, sourceWorldPos, TopBar.GetScrapWorldPosition(), DURATION_STANDARD, RATE_STANDARD);

        return particle;
    }
    /// <summary>
    /// Same flight to the scrap slot as PlayScrapParticleWithTopBar, but it shows the combined
    /// scrap-and-premium bar instead of the scrap-only one.
    /// </summary>
    public static CurrencyParticleSystem PlayScrapParticleWithTopBarWithPremium(Vector2 sourceWorldPos)
    {
        if (!InstanceCheck()) { return null; }

        CurrencyParticleSystem particle = GameObject.Instantiate(instance.prefab);
        particle.ShowTopBar_DuoScrapPremium();
        PlayScrapParticleSystem_Local(particle, sourceWorldPos, TopBar.GetScrapWorldPosition(), DURATION_STANDARD, RATE_STANDARD);

        return particle;
    }

    private static void PlayScrapParticleSystem_Local(CurrencyParticleSystem ps, Vector2 sourceWorldPos, Vector2 targetWorldPos, float duration, float rateOverTime)
    {
        ps.PlayScrap(sourceWorldPos, targetWorldPos, duration, rateOverTime);
    }

    public static CurrencyParticleSystem PlayPremiumParticle(Vector2 sourceWorldPos, Vector2 targetWorldPos, float duration, float rateOverTime)
    {
        if (!InstanceCheck()) { return null; }

        CurrencyParticleSystem particle = GameObject.Instantiate(instance.prefab);
        particle.PlayPremium(sourceWorldPos, targetWorldPos, duration, rateOverTime);

        return particle;
    }
    public static CurrencyParticleSystem PlayPremiumParticle(Vector2 sourceWorldPos, Vector2 targetWorldPos)
    {
        if (!InstanceCheck()) { return null; }

        CurrencyParticleSystem particle = GameObject.Instantiate(instance.prefab);
        particle.PlayPremium(sourceWorldPos, targetWorldPos, DURATION_STANDARD, RATE_STANDARD);

        return particle;
    }

    public static CurrencyParticleSystem PlayPremiumParticleWithTopBar(Vector2 sourceWorldPos)
    {
        if (!InstanceCheck()) { return null; }

        CurrencyParticleSystem particle = GameObject.Instantiate(instance.prefab);
        particle.ShowTopBar_SoloPremium();
        PlayPremiumParticleSystem_Local(particle, sourceWorldPos, TopBar.GetPremiumWorldPosition(), DURATION_STANDARD, RATE_STANDARD);

        return particle;
    }
    /// <summary>
    /// Shows the same combined bar as PlayScrapParticleWithTopBarWithPremium, but flies premium to
    /// the premium slot.
    /// </summary>
    public static CurrencyParticleSystem PlayPremiumParticleWithTopBarWithScrap(Vector2 sourceWorldPos)
    {
        if (!InstanceCheck()) { return null; }

        CurrencyParticleSystem particle = GameObject.Instantiate(instance.prefab);
        particle.ShowTopBar_DuoScrapPremium();
        PlayPremiumParticleSystem_Local(particle, sourceWorldPos, TopBar.GetPremiumWorldPosition(), DURATION_STANDARD, RATE_STANDARD);

        return particle;
    }

    private static void PlayPremiumParticleSystem_Local(CurrencyParticleSystem ps, Vector2 sourceWorldPos, Vector2 targetWorldPos, float duration, float rateOverTime)
    {
        ps.PlayPremium(sourceWorldPos, targetWorldPos, duration, rateOverTime);
    }

    /// <summary>
    /// Fires all three currencies at once from the world origin toward three different targets,
    /// using 3 seconds and rate 100 instead of the standard values.
    /// </summary>
    private void Test()
    {
        PlayMoneyParticle(Vector2.zero, new Vector2(-100, 300), 3f, 100f);
        PlayScrapParticle(Vector2.zero, new Vector2(100, 300), 3f, 100f);
        PlayPremiumParticle(Vector2.zero, new Vector2(0, -300), 3f, 100f);
    }
}
