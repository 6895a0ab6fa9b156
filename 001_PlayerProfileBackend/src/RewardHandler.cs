using System.Collections.Generic;
using UnityEngine;

public static class RewardHandler
{
    #region Money Reward

    /// <summary>
    /// Gets the expected amount of currency that fruit is worth.
    /// </summary>
    /// <returns></returns>
    public static double GetMoneyReward()
    {
        // Money rewards always equal the orchard average, so they change as trees are added or
        // removed.
        return RewardHandler.GetOrchardAverageValue();
    }

    /// <summary>
    /// Takes an average of all the value of trees across the player's orchard.  This indicates the amount they're most likely going to recieve per fruit. use this at your
    /// discretion.
    /// </summary>
    /// <returns></returns>
    public static double GetOrchardAverageValue()
    {
        double averageValue = 0;
        List<FruitTree> fruitTrees = new List<FruitTree>();
        // Empty slots are excluded by GetTreesList, so the average is over the trees only; with
        // trees worth 40 and 60 it is 50.
        if (PlayerProfileHandler.GetPlayerProfile_Trees() != null && PlayerProfileHandler.GetPlayerProfile_Trees().Count > 0)
        {
            fruitTrees = PlayerProfileHandler.GetPlayerProfile_Trees();
            for (int i = 0; i < fruitTrees.Count; i++)
            {
                averageValue += fruitTrees[i].GetValue();
            }
            averageValue /= fruitTrees.Count;
            return averageValue;
        }
        else
        {
            Debug.LogWarning("No trees in Orchard!");
            // With no trees, this fixed fallback is used instead of dividing by zero.
            return 50; //fallback value
        }
    }

    /// <summary>
    /// Gives the player money equal to their orchard average value.  This is the amount they are expected to recieve from any given source; for these sources. use
    /// GetMoneyReward first in order to avoid misleading messages in your UI.
    /// </summary>
    /// <returns></returns>
    public static bool GiveMoneyReward()
    {
        double moneyReward = GetMoneyReward();
        // A zero reward is reported as failure so the caller can skip showing it.
        if (moneyReward == 0)
        {
            return false;
        }
        PlayerProfileHandler.ChangePlayerProfile_Money(moneyReward);
        return true;
    }
    #endregion

    #region Scrap Reward

    /// <summary>
    /// Gets the expected amount of scrap that is awarded to the player.
    /// </summary>
    /// <returns></returns>
    public static int GetScrapReward()
    {
        return 50;
    }

    /// <summary>
    /// Gives the player scrap equal to Reward Handler's scrap reward.  This is used in cases where the player just gets a set amount of scrap; in addition, use GetScrapReward first in order to indicate the amount every time the player gets a reward.
    /// </summary>
    /// <returns></returns>
    public static bool GiveScrapReward()
    {
        int scrapReward = GetScrapReward();
        if (scrapReward == 0)
        {
            return false;
        }
        PlayerProfileHandler.ChangePlayerProfile_Scrap(scrapReward);
        return true;
    }
    #endregion

    #region Premium Reward

    /// <summary>
    /// Gets the expected amount of premium currency that is awarded to the player.
    /// </summary>
    /// <returns></returns>
    public static int GetPremiumReward()
    {
        return 5;
    }

    /// <summary>
    /// Gives the player premium currency equal to Reward Handler's premium reward.  This is used in cases where the player just gets a set amount of premium currency; in addition, use GetPremiumReward first in order to indicate the amount every time the player gets a reward.
    /// </summary>
    /// <returns></returns>
    public static bool GivePremiumReward()
    {
        int premiumReward = GetPremiumReward();
        if (premiumReward == 0)
        {
            return false;
        }
        PlayerProfileHandler.ChangePlayerProfile_Premium(premiumReward);
        return true;
    }
    #endregion

    #region Mystery Fruit
    /// <summary>
    /// Gets the fruit awarded for a Mystery Fruit.  This is designed to be dynamically adjusted based on the player's progress
    /// </summary>
    /// <returns></returns>
    public static Fruit GetMysteryFruit()
    {
        int currentTier = PlayerProfileHandler.GetPlayerProfile_TreeStoreTier();
        // Throws if the profile has no mountain, since GetPlayerProfile_Mountain returns null
        // then.
        List<TreeStoreTierDefinition> treeStoreTiers = PlayerProfileHandler.GetPlayerProfile_Mountain().GetTreeStoreTierList().GetListOfTreeStoreTiers();

        TreeStoreTierDefinition workingTier;

        // Draws from the next tier when there is one, otherwise from the current tier; with 3
        // tiers, tier 1 uses tier 2 and tier 2 uses itself.
        if (currentTier + 1 < treeStoreTiers.Count)
        {
            workingTier = treeStoreTiers[currentTier + 1];
        }
        else
        {
            workingTier = treeStoreTiers[currentTier];
        }

        List<FruitTreeDefinition> availableTrees = workingTier.GetTrees();

        double moneyReward = RewardHandler.GetMoneyReward();

        // No fruit is made when the tier has no trees or the money reward is zero.
        if (availableTrees.Count == 0 || moneyReward == 0)
        {
            return null;
        }

        List<FruitDefinition> availableFruit = new List<FruitDefinition>();

        foreach (FruitTreeDefinition tree in availableTrees)
        {
            foreach (FruitDefinition fruitEntry in tree.GetFruitPool())
            {
                availableFruit.Add(fruitEntry);
            }
        }

        // If the trees have empty fruit pools the list is empty and indexing it throws.
        int randomFruitIndex = Random.Range(0, availableFruit.Count);

        Fruit mysteryFruit = new Fruit(availableFruit[randomFruitIndex], DateTimeUtilities.GetDateTime());

        // The value scales the orchard average by the fruit's multiplier; average 50 with
        // multiplier 1.5 gives 75.
        mysteryFruit.SetValue(moneyReward * mysteryFruit.GetDefinition().GetValueMultiplier());

        return mysteryFruit;
    }

    /// <summary>
    /// Gives the player a Mystery Fruit.  Mystery Fruit is designed to be an egalitarian way to award fruit so that the player isn't backed into a corner.
    /// </summary>
    /// <returns></returns>
    public static bool GiveMysteryFruit()
    {
        Fruit mysteryFruit = GetMysteryFruit();

        if (mysteryFruit == null)
        {
            return false;
        }

        PlayerProfileHandler.GivePlayerProfile_Fruit(mysteryFruit);
        return true;
    }
    #endregion

}
