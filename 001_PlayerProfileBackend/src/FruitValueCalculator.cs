using UnityEngine;

/// <summary>
/// Turns the equipped fruit's value and the run's distance and trick points into currency.
/// </summary>
public static class FruitValueCalculator
{
    #region Variables

    private const float valuePerMeter = 0.001f;
    private const float deadValuePerMeter = 0.0005f;
    private const float fallbackFruitValue = 10.0f;
    private const float trickPointToCurrencyConstant = 0.0001f;

    #endregion

    #region Helper Methods

    /// <summary>
    /// Returns only the distance share of a living payout. With fruit value 10 and 500 m, this is
    /// 10 * 500 * 0.001 = 5.
    /// </summary>
    public static double GetValueOfCurrentFruitDistance()
    {
        // Default to a fallback fruit value just in case we didn't find an equipped fruit for some reason.
        double fruitValue = fallbackFruitValue;
        Fruit equippedFruit = PlayerCharacter.GetEquippedFruit();
        if (equippedFruit != null)
        {
            fruitValue = PlayerCharacter.GetEquippedFruit().GetValue(true);
        }

        return fruitValue * (PlayerScoreTracker.GetDistanceTravelled() * valuePerMeter);
    }

    /// <summary>
    /// Returns only the trick share. With fruit value 10 and 2000 points, this is 10 * 2000 *
    /// 0.0001 = 2.
    /// </summary>
    public static double GetValueOfCurrentFruitTrickPoints()
    {
        // Default to a fallback fruit value just in case we didn't find an equipped fruit for some reason.
        double fruitValue = fallbackFruitValue;
        Fruit equippedFruit = PlayerCharacter.GetEquippedFruit();
        if (equippedFruit != null)
        {
            fruitValue = PlayerCharacter.GetEquippedFruit().GetValue(true);
        }

        return fruitValue * (PlayerScoreTracker.GetTrickPoints() * trickPointToCurrencyConstant);
    }

    public static double GetValueOfCurrentFruit()
    {
        return GetValueOfCurrentFruit(PlayerCharacter.IsPlayerDead());
    }

    /// <summary>
    /// A living payout is the fruit value plus its distance and trick shares: 10 + 5 + 2 = 17 for
    /// the figures above. A dead payout ignores tricks and uses the smaller per-metre rate:
    /// 10*0.0005 + 10*500*0.0005 = 2.505.
    /// </summary>
    public static double GetValueOfCurrentFruit(bool deathStatusOverride)
    {
        double currencyEarned = 0.0f;

        // Default to a fallback fruit value just in case we didn't find an equipped fruit for some reason.
        double fruitValue = fallbackFruitValue;

        Fruit equippedFruit = PlayerCharacter.GetEquippedFruit();
        if (equippedFruit != null)
        {
            fruitValue = PlayerCharacter.GetEquippedFruit().GetValue(true);
        }
        else
        {
            Debug.LogWarning("No Equipped Fruit, using fallback value of " + fallbackFruitValue);
        }

        if (deathStatusOverride)
        {
            currencyEarned = (fruitValue * deadValuePerMeter) + (fruitValue * (PlayerScoreTracker.GetDistanceTravelled() * deadValuePerMeter));
        }
        else
        {
            currencyEarned = fruitValue + (fruitValue * (PlayerScoreTracker.GetDistanceTravelled() * valuePerMeter)) + (fruitValue * (PlayerScoreTracker.GetTrickPoints() * trickPointToCurrencyConstant));
        }

        return currencyEarned;
    }

    #endregion
}
