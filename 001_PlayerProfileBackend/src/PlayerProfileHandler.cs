using PlayerProfileBackend;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static access point for the single loaded profile; most mutators here save right after changing
/// it.
/// </summary>
public static class PlayerProfileHandler
{
    private static bool isInitilized = false;
    private static bool initStarted = false;

    public static event TreeStoreTierUpgradeAction OnTreeStoreTierUpgraded;
    public delegate void TreeStoreTierUpgradeAction();

    #region Init

    private static PlayerProfile playerProfile = null;
    /// <summary>
    /// Returns null until loading has finished; callers that use it earlier will throw.
    /// </summary>
    public static PlayerProfile GetPlayerProfile()
    {
        if (playerProfile != null)
        {
            return playerProfile;
        }
        else
        {
            return playerProfile;
        }
    }

    public static void InitializePlayerProfile()
    {
        // Guards against starting a second load; the profile only becomes available when the load
        // callback runs.
        if (!initStarted)
        {
            SavingHandler.LoadPlayerProfile(PlayerProfileLoaded);
            initStarted = true;
        }
    }

    public static bool IsInitialized()
    {
        return isInitilized;
    }

    private static void PlayerProfileLoaded(PlayerProfile loadedProfile)
    {
        playerProfile = loadedProfile;
        isInitilized = true;
    }

    public static void DeletePlayerProfile()
    {
        // The save is deleted first, then a fresh in-memory profile replaces the old one; it is
        // not saved until the next change.
        SavingHandler.DeleteSave();
        playerProfile = new PlayerProfile();
    }
    #endregion

    #region Date of last change

    /// <summary>
    /// Gets the date of the last change made to the player's profile
    /// </summary>
    /// <returns></returns>
    public static string GetPlayerProfile_LastSaveDate()
    {
        return GetPlayerProfile().GetLastSaveDate();
    }

    #endregion

    #region Amount of Money

    /// <summary>
    /// Gets the amount of Money the player has.
    /// </summary>
    /// <returns></returns>
    public static double GetPlayerProfile_Money()
    {
        return GetPlayerProfile().GetMoney();
    }

    /// <summary>
    /// Treats the player's Money value as a bank account.
    /// </summary>
    /// <param name="changeAmount"></param>
    public static void ChangePlayerProfile_Money(double changeAmount)
    {
        // Every currency change is saved immediately, so frequent small changes each cost a full
        // profile save.
        GetPlayerProfile().ChangeMoney(changeAmount);
        SavingHandler.SavePlayerProfile();
    }

    #endregion

    #region Amount of Scrap

    /// <summary>
    /// Gets the amount of scrap.  Scrap is earned upon completion of the Roll scene.
    /// </summary>
    /// <returns></returns>
    public static int GetPlayerProfile_Scrap()
    {
        return GetPlayerProfile().GetScrap();
    }

    /// <summary>
    /// Treats the player's Scrap value as a bank account.
    /// </summary>
    /// <param name="changeAmount"></param>
    public static void ChangePlayerProfile_Scrap(int changeAmount)
    {
        GetPlayerProfile().ChangeScrap(changeAmount);
        SavingHandler.SavePlayerProfile();
    }

    #endregion

    #region Amount of Premium

    /// <summary>
    /// Gets the amount of premium currency.  Premium currency is the money the player has spent real money to obtain.
    /// </summary>
    /// <returns></returns>
    public static int GetPlayerProfile_Premium()
    {
        return GetPlayerProfile().GetPremium();
    }

    /// <summary>
    /// Treats the player's Premium value as a bank account.
    /// </summary>
    /// <param name="changeAmount"></param>
    public static void ChangePlayerProfile_Premium(int changeAmount)
    {
        GetPlayerProfile().ChangePremium(changeAmount);
        SavingHandler.SavePlayerProfile();
    }

    #endregion

    #region Last game open

    /// <summary>
    /// Gets the DateTime of when the app was last closed
    /// </summary>
    /// <returns></returns>
    public static string GetPlayerProfile_DateTimeOfAppLeave()
    {
        return GetPlayerProfile().GetDateTimeOfAppLeave();
    }

    /// <summary>
    /// Updates the DateTime of when the app was last closed
    /// </summary>
    public static void UpdatePlayerProfile_DateTimeOfAppLeave()
    {
        GetPlayerProfile().UpdateDateTimeOfAppLeave();
        SavingHandler.SavePlayerProfile();
    }

    #endregion	


    #region TreeStoreTier Access

    /// <summary>
    /// Grabs the PlayerProfile's TreeStoreTier.
    /// TreeStoreTiers are globaly definded and store an amount of trees that they can roll.
    /// Tier 0 is the base amount of trees.  Every time a player buys a tree and there are none left to buy, they can upgrade tiers.
    /// </summary>
    /// <returns></returns>
    public static int GetPlayerProfile_TreeStoreTier()
    {
        return GetPlayerProfile().GetTreeStoreTier();
    }

    /// <summary>
    /// Increases the Player Profile's TreeStoreTier
    /// TreeStoreTiers are globaly definded and store an amount of trees that they can roll.
    /// Tier 0 is the base amount of trees.  Every time a player buys a tree and there are none left to buy, they can upgrade tiers.
    /// </summary>
    public static void IncreasePlayerProfile_TreeStoreTier()
    {
        GetPlayerProfile().IncreaseTreeStoreTier();
        SavingHandler.SavePlayerProfile();
        // The event fires only after the new tier is saved, so listeners see the upgraded value.
        if (OnTreeStoreTierUpgraded != null)
        {
            OnTreeStoreTierUpgraded();
        }
    }
    #endregion

    #region Ingame Rewards

    /// <summary>
    /// Gets the current progress on the ingame reward cycle
    /// </summary>
    /// <returns></returns>
    public static double GetPlayerProfile_InGameRewardCycleProgress()
    {
        return GetPlayerProfile().GetInGameRewardCycleProgress();
    }

    /// <summary>
    /// Sets the current progress on the ingame reward cycle
    /// </summary>
    /// <param name="progressInSeconds"></param>
    public static void SetPlayerProfile_InGameRewardCycleProgress(double progressInSeconds)
    {
        GetPlayerProfile().SetInGameRewardCycleProgress(progressInSeconds);
        SavingHandler.SavePlayerProfile();
    }

    /// <summary>
    /// Gets whether the ingame reward is already claimed
    /// </summary>
    /// <returns></returns>
    public static bool GetPlayerProfile_InGameRewardClaimed()
    {
        return GetPlayerProfile().GetInGameRewardClaimed();
    }

    /// <summary>
    /// Sets whether the ingame reward is claimed
    /// </summary>
    /// <param name="claimed"></param>
    public static void SetPlayerProfile_InGameRewardClaimed(bool claimed)
    {
        GetPlayerProfile().SetInGameRewardClaimed(claimed);
        SavingHandler.SavePlayerProfile();
    }

    #endregion

    #region Player's Current Mountain and Fruit

    /// <summary>
    /// Gets the player's current mountain.
    /// </summary>
    /// <returns></returns>
    public static MountainDefinition GetPlayerProfile_Mountain()
    {
        MountainDefinition mountain = GetPlayerProfile().GetMountain();
        if (mountain == null)
        {
            Debug.LogWarning("PlayerProfile does not have a Mountain!");
            return null;
        }
        else
        {
            return mountain;
        }
    }

    /// <summary>
    /// Gets a list of all fruit the player owns
    /// </summary>
    /// <returns></returns>
    public static List<Fruit> GetPlayerProfile_Fruit()
    {
        return GetPlayerProfile().GetFruitList();
    }

    /// <summary>
    /// Give the player a fruit.
    /// </summary>
    /// <param name="fruit"></param>
    public static void GivePlayerProfile_Fruit(Fruit fruit)
    {
        GetPlayerProfile().AddFruit(fruit);
        SavingHandler.SavePlayerProfile();
    }

    /// <summary>
    /// Remove the fruit within inventory.  Note, this should only be accessed by the fruit visualizer.  If this is required later on, it should be relocated.
    /// </summary>
    /// <param name="fruit"></param>
    public static void RemovePlayerProfile_Fruit(Fruit fruit)
    {
        // Checked first so that removing an unowned fruit neither changes anything nor saves.
        if (GetPlayerProfile_Fruit().Contains(fruit))
        {
            GetPlayerProfile().RemoveFruit(fruit);
            SavingHandler.SavePlayerProfile();
        }
        else
        {
            Debug.LogWarning("PlayerProfile does not have the fruit we are trying to remove!");
            return;
        }
    }

    /// <summary>
    /// Gets the player's FruitStats.
    /// </summary>
    /// <returns></returns>
    public static FruitStatsProfile GetPlayerProfile_FruitStats()
    {
        return GetPlayerProfile().GetFruitStats();
    }
    #endregion

    #region Player's Trees

    /// <summary>
    /// Gets all trees owned by the player.
    /// </summary>
    /// <returns></returns>
    public static List<FruitTree> GetPlayerProfile_Trees()
    {
        return GetPlayerProfile().GetTreesList();
    }
    /// <summary>
    /// Gets all tree slots of the player, including empty ones.
    /// </summary>
    /// <returns></returns>
    public static FruitTree[] GetPlayerProfile_TreeSlots()
    {
        return GetPlayerProfile().GetTreeSlots();
    }


    /// <summary>
    /// Gives the player a fruit tree.
    /// </summary>
    /// <param name="tree"></param>
    public static void GivePlayerProfile_Tree(FruitTree tree)
    {
        // Saves even when no slot was free and the tree was not placed.
        GetPlayerProfile().AddTree(tree);
        SavingHandler.SavePlayerProfile();
    }

    /// <summary>
    /// Gives the player a tree slot
    /// </summary>
    public static void GivePlayerProfile_TreeSlot()
    {
        GetPlayerProfile().AddTreeSlot();
        SavingHandler.SavePlayerProfile();
    }

    /// <summary>
    /// Gives the player a tree slot and a tree
    /// </summary>
    /// <param name="tree"></param>
    public static void GivePlayerProfile_SlotAndTree(FruitTree tree)
    {
        GetPlayerProfile().AddSlotAndTree(tree);
        // PlayerProfile.AddSlotAndTree already saves, so this second save repeats it.
        SavingHandler.SavePlayerProfile();
    }

    /// <summary>
    /// Adds a tree to the player's Orchard at the specified slot; returns succesfullness
    /// </summary>
    /// <param name="tree"></param>
    public static bool GivePlayerProfile_TreeAtSlot(FruitTree tree, int slot)
    {
        // Only a successful placement is saved; an occupied or out-of-range slot returns false
        // without saving.
        bool success = GetPlayerProfile().AddTreeAtSlot(tree, slot);
        if (success)
            SavingHandler.SavePlayerProfile();

        return success;
    }

    /// <summary>
    /// Removes a tree from the player's Orchard.
    /// </summary>
    /// <param name="tree"></param>
    public static bool RemovePlayerProfile_Tree(FruitTree tree)
    {
        bool success = GetPlayerProfile().RemoveTree(tree);
        if (success)
            SavingHandler.SavePlayerProfile();

        return success;
    }

    /// <summary>
    /// Removes a tree at the specified slot
    /// </summary>
    /// <param name="slot"></param>
    /// <returns></returns>
    public static bool RemovePlayerProfile_TreeAtSlot(int slot)
    {
        bool success = GetPlayerProfile().RemoveTreeAtSlot(slot);
        if (success)
            SavingHandler.SavePlayerProfile();

        return success;
    }
    #endregion

    #region Challenges
    /// <summary>
    /// Gets the player's challenge progress profile.
    /// </summary>
    /// <returns></returns>
    public static ChallengeProgressProfile GetChallengeProfile()
    {
        return GetPlayerProfile().GetChallengeProfile();
    }
    #endregion

    #region Tutorials
    public static TutorialCompletionProfile GetTutorialCompletionProfile()
    {
        return GetPlayerProfile().GetTutorialCompletionProfile();
    }
    #endregion

    #region Distance Rewards
    public static PersistantDistanceProfile GetPersistantDistanceProfile()
    {
        return GetPlayerProfile().GetPersistantDistanceProfile();
    }
    #endregion

    #region Mount Unlock
    public static MountUnlockProfile GetMountUnlockProfile()
    {
        return GetPlayerProfile().GetMountUnlockProfile();
    }
    #endregion

    #region Daily Challenge
    public static LimitedTimeOfferProfile GetLimitedTimeOfferProfile()
    {
        return GetPlayerProfile().GetLimitedTimeOfferProfile();
    }
    #endregion

    #region DogBonus
    public static DogBonusProfile GetDogBonusProfile()
    {
        return GetPlayerProfile().GetDogBonusProfile();
    }
    #endregion

    #region In App Ratings
    public static RatingProfile GetRatingProfile()
    {
        return GetPlayerProfile().GetRatingProfile();
    }
    #endregion

    #region Achievements
    public static AchievementProfile GetAchievementProfile()
    {
        return GetPlayerProfile().GetAchievementProfile();
    }
    #endregion

    #region Saving Methods

    /// <summary>
    /// Saves the Player's profile.  Very rarely should this ever be used as it is done during most actions that require it.
    /// </summary>
    public static void SavePlayerProfile()
    {
        SavingHandler.SavePlayerProfile();
    }

    #endregion
}
