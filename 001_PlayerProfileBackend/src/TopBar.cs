using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The currency bar (money, scrap, premium) that reward particles fly to. Bars register while
/// enabled; the static getters report the newest bar that is up, and OverrideSetup puts a bar
/// just shown (for example the one inside a CurrencyParticleSystem) in front of the others.
/// </summary>
public class TopBar : MonoBehaviour
{
    private static List<TopBar> activeBars = new List<TopBar>();

    [SerializeField] private RectTransform moneyIcon;
    [SerializeField] private RectTransform scrapIcon;
    [SerializeField] private RectTransform premiumIcon;

    private void OnEnable()
    {
        MakeCurrent();
    }

    private void OnDisable()
    {
        activeBars.Remove(this);
    }

    public void OverrideSetup()
    {
        MakeCurrent();
    }

    private void MakeCurrent()
    {
        activeBars.Remove(this);
        activeBars.Add(this);
    }

    /// <summary>
    /// Newest bar that is still up; destroyed or hidden bars are skipped.
    /// </summary>
    private static TopBar GetCurrent()
    {
        for (int i = activeBars.Count - 1; i >= 0; i--)
        {
            if (activeBars[i] == null)
            {
                activeBars.RemoveAt(i);
            }
            else if (activeBars[i].isActiveAndEnabled)
            {
                return activeBars[i];
            }
        }

        return null;
    }

    public static bool IsAvailable()
    {
        return GetCurrent() != null;
    }

    /// <summary>
    /// With no bar up the position is the world origin.
    /// </summary>
    public static Vector2 GetMoneyWorldPosition()
    {
        TopBar current = GetCurrent();
        return current != null ? (Vector2)current.moneyIcon.position : Vector2.zero;
    }

    public static Vector2 GetScrapWorldPosition()
    {
        TopBar current = GetCurrent();
        return current != null ? (Vector2)current.scrapIcon.position : Vector2.zero;
    }

    public static Vector2 GetPremiumWorldPosition()
    {
        TopBar current = GetCurrent();
        return current != null ? (Vector2)current.premiumIcon.position : Vector2.zero;
    }
}
