using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayerProfileBackend
{
    /// <summary>
    /// The PlayerProfile holds the players data (Money, Fruit, etc).  It communicates to the SavingHandler, although
    /// it isn't recommended.
    /// </summary>
    [Serializable]
    public class PlayerProfile
    {
        /// <summary>
        /// Used only by the fresh-profile constructor to look up the starting mountain asset by
        /// name.
        /// </summary>
        private const string PLAYER_MOUNTAIN_NAME = "Mountain";
        /// <summary>
        /// Starting balances for a new profile, and the fallback for money when it has become NaN
        /// before a save.
        /// </summary>
        private const double startMoney = 50;
        private const int startPremium = 50;

        /// <summary>
        /// The serialized fields below are the values written to and read from the save chunk; the
        /// sub-profiles are saved through their own chunks.
        /// </summary>
        [SerializeField] private string m_LastSaveDate;

        [SerializeField] private List<Fruit> m_Fruit = new List<Fruit>();
        [SerializeField] private FruitTree[] m_TreeSlots = new FruitTree[0];
        [SerializeField] private double m_Money;
        [SerializeField] private int m_Scrap;
        [SerializeField] private int m_Premium;
        [SerializeField] private MountainDefinition m_Mountain;

        //Date time of when the game was last left open
        [SerializeField] private string m_DateTimeOfAppLeave;

        //Date time of when the game was last started
        [SerializeField] private string m_DateTimeOfAppStart;

        [SerializeField] private int m_TreeStoreTier;

        // progress for next granted ingame Reward
        [SerializeField] private double m_InGameRewardCycleProgress;

        //flag that indicated whether its time to collect the Reward or if we have to wait some more
        [SerializeField] private bool m_InGameRewardClaimed;

        /// <summary>
        /// These sub-profiles are not serialized fields; they persist only through GetSavableChunk
        /// and LoadFromChunk, which replace them with new instances when their chunk is present.
        /// </summary>
        private ChallengeProgressProfile challengeProfile = new ChallengeProgressProfile();
        private FruitStatsProfile fruitStatsProfile = new FruitStatsProfile();
        private TutorialCompletionProfile tutorialCompletionProfile = new TutorialCompletionProfile();
        private PersistantDistanceProfile persistantDistanceProfile = new PersistantDistanceProfile();
        private MountUnlockProfile mountUnlockProfile = new MountUnlockProfile();
        private LimitedTimeOfferProfile limitedTimeOfferProfile = new LimitedTimeOfferProfile();
        private DogBonusProfile dogBonusProfile = new DogBonusProfile();
        private RatingProfile ratingProfile = new RatingProfile();
        private AchievementProfile achievementProfile = new AchievementProfile();

        /// <summary>
        /// Constructor used when loading an already existent Player Profile
        /// </summary>
        /// <param name="lastSaveDate"></param>
        /// <param name="money"></param>
        /// <param name="scrap"></param>
        /// <param name="premium"></param>
        /// <param name="mountain"></param>
        /// <param name="fruit"></param>
        /// <param name="treeSlots"></param>
        /// <param name="dateTimeOfAppLeave"></param>
        public PlayerProfile(string lastSaveDate, double money, int scrap, int premium, MountainDefinition mountain,
            List<Fruit> fruit, FruitTree[] treeSlots, string dateTimeOfAppLeave, int treeStoreTier,
            double inGameRewardCycleProgress, bool inGameRewardClaimed)
        {
            //Leave this here.  It shouldn't really be used as much as the default constructor, however there are times where you want
            //to only save over certain values.
            m_LastSaveDate = lastSaveDate;
            // The loading constructor keeps currencies and the mountain exactly as given; no start
            // values or NaN checks are applied here.
            m_Money = money;
            m_Scrap = scrap;
            m_Premium = premium;
            m_Mountain = mountain;
            if (fruit == null)
            {
                m_Fruit = new List<Fruit>();
            }
            else
            {
                // The fruit list and tree array are copied so that later changes to the caller's
                // collections do not alter this profile, though the fruit and trees themselves are
                // shared.
                m_Fruit = new List<Fruit>(fruit);
            }

            if (treeSlots == null)
            {
                m_TreeSlots = new FruitTree[0];
            }
            else
            {
                m_TreeSlots = (FruitTree[]) treeSlots.Clone();
            }

            m_DateTimeOfAppLeave = dateTimeOfAppLeave;
            // The app start time is reset to now even when loading, so GetDaysSinceFirstStart
            // counts from this construction unless LoadFromChunk later overwrites it.
            m_DateTimeOfAppStart = DateTime.UtcNow.ToString();
            m_TreeStoreTier = treeStoreTier;
            m_InGameRewardCycleProgress = inGameRewardCycleProgress;
            m_InGameRewardClaimed = inGameRewardClaimed;
        }

        /// <summary>
        /// Default Constructor.  Used when you want to create a fresh Player Profile.
        /// </summary>
        public PlayerProfile()
        {
            // A fresh profile starts with no slots and no fruit, so tree-related rewards fall back
            // to defaults until slots are added.
            m_LastSaveDate = DateTimeUtilities.GetDateTime();
            m_Money = startMoney;
            m_Scrap = 0;
            m_Premium = startPremium;
            m_Mountain = AssetLoader.GetMountain(PLAYER_MOUNTAIN_NAME);
            m_Fruit = new List<Fruit>();
            m_TreeSlots = new FruitTree[0];
            // An empty leave time marks a profile that has never recorded leaving the app.
            m_DateTimeOfAppLeave = string.Empty;
            m_DateTimeOfAppStart = DateTime.UtcNow.ToString();
            m_TreeStoreTier = 0;
            m_InGameRewardCycleProgress = 0;
            m_InGameRewardClaimed = false;
        }

        #region Get Methods

        /// <summary>
        /// Gets the date of last save of the PlayerProfile
        /// </summary>
        /// <returns></returns>
        public string GetLastSaveDate()
        {
            return m_LastSaveDate;
        }

        public ChallengeProgressProfile GetChallengeProfile()
        {
            return challengeProfile;
        }

        public TutorialCompletionProfile GetTutorialCompletionProfile()
        {
            return tutorialCompletionProfile;
        }

        public PersistantDistanceProfile GetPersistantDistanceProfile()
        {
            return persistantDistanceProfile;
        }

        public MountUnlockProfile GetMountUnlockProfile()
        {
            return mountUnlockProfile;
        }

        public LimitedTimeOfferProfile GetLimitedTimeOfferProfile()
        {
            return limitedTimeOfferProfile;
        }

        public DogBonusProfile GetDogBonusProfile()
        {
            return dogBonusProfile;
        }

        public RatingProfile GetRatingProfile()
        {
            return ratingProfile;
        }

        public AchievementProfile GetAchievementProfile()
        {
            return achievementProfile;
        }

        /// <summary>
        /// Gets the amount of Money the player has.
        /// </summary>
        /// <returns></returns>
        public double GetMoney()
        {
            return m_Money;
        }

        #region Money Changing Handler

        /// <summary>
        /// Adds to the Money value of the player.
        /// </summary>
        /// <param name="changeAmount"></param>
        public void ChangeMoney(double changeAmount)
        {
            // A NaN change is rejected because once NaN is added the balance would stay NaN for
            // every later sum.
            if (Double.IsNaN(changeAmount))
            {
                Debug.LogError("Tried to change money by non-number");
                return;
            }

            m_Money += changeAmount;
            // Money stays a whole number; with away-from-zero rounding, 10 + 2.5 gives 13 and 10 -
            // 2.5 gives 8.
            m_Money = Math.Round(m_Money, MidpointRounding.AwayFromZero);
        }

        #endregion

        /// <summary>
        /// Gets the amount of scrap the player has.  Scrap is found when you destroy your fruit during a roll.
        /// </summary>
        /// <returns></returns>
        public int GetScrap()
        {
            return m_Scrap;
        }

        #region Scrap Changing Handler

        /// <summary>
        /// Adds to the scrap value of the player.
        /// </summary>
        /// <param name="changeAmount"></param>
        public void ChangeScrap(int changeAmount)
        {
            // Scrap and premium are not range-checked, so a negative change can push them below
            // zero, and int overflow wraps silently.
            m_Scrap += changeAmount;
        }

        #endregion

        /// <summary>
        /// Gets the amount of premium the player has.
        /// </summary>
        /// <returns></returns>
        public int GetPremium()
        {
            return m_Premium;
        }

        #region Premium Changing Handler

        /// <summary>
        /// Adds to the Premium value of the player.
        /// </summary>
        /// <param name="changeAmount"></param>
        public void ChangePremium(int changeAmount)
        {
            m_Premium += changeAmount;
        }

        #endregion

        /// <summary>
        /// Gets the last date the game was left open.  If none, returns an empty string
        /// </summary>
        /// <returns></returns>
        public string GetDateTimeOfAppLeave()
        {
            return m_DateTimeOfAppLeave;
        }

        public void UpdateDateTimeOfAppLeave()
        {
            m_DateTimeOfAppLeave = DateTimeUtilities.GetDateTime();
        }

        /// <summary>
        /// Gets the number of days since the app start stored in the player profile
        /// </summary>
        /// <returns></returns>
        public int GetDaysSinceFirstStart()
        {
            // Returns 0 when the stored start time cannot be parsed, for example when it is empty.
            var numberOfDaysSinceLastAppStart = 0;
            DateTime dateTimeOfLastAppStart;
            // The value is written with DateTime.ToString() and read with TryParse, both using the
            // current culture, so a culture change between runs can make parsing fail or give
            // another date.
            if (DateTime.TryParse(m_DateTimeOfAppStart, out dateTimeOfLastAppStart))
            {
                DateTime dateTimeNow = DateTime.UtcNow;
                // Days counts only whole elapsed days; 47 hours gives 1.
                numberOfDaysSinceLastAppStart = (dateTimeNow - dateTimeOfLastAppStart).Days;
            }

            return numberOfDaysSinceLastAppStart;
        }

        /// <summary>
        /// Returns the Current TreeStore Tier.  Used by the orchard ui to swap out trees when there is an available
        /// upgrade.
        /// </summary>
        /// <returns></returns>
        public int GetTreeStoreTier()
        {
            return m_TreeStoreTier;
        }

        /// <summary>
        /// Once Tree Store Tier is bumped it cannot be downgraded again.
        /// </summary>
        public void IncreaseTreeStoreTier()
        {
            // There is no upper bound here; GetMysteryFruit indexes the mountain's tier list with
            // this value, so it must stay below that list's length.
            m_TreeStoreTier++;
        }

        /// <summary>
        /// Methode to get the progress on the ingame Reward cycle
        /// </summary>
        public double GetInGameRewardCycleProgress()
        {
            return m_InGameRewardCycleProgress;
        }

        /// <summary>
        /// Methode to change the progress on the ingame Reward cycle
        /// </summary>
        /// <param name="progressInSeconds"></param>
        public void SetInGameRewardCycleProgress(double progressInSeconds)
        {
            m_InGameRewardCycleProgress = progressInSeconds;
        }

        /// <summary>
        /// Methode to check if the ingame Reward is already claimed
        /// </summary>
        public bool GetInGameRewardClaimed()
        {
            return m_InGameRewardClaimed;
        }

        /// <summary>
        /// Methode to set the ingame Reward to claimed
        /// </summary>
        /// <param name="claimed"></param>
        public void SetInGameRewardClaimed(bool claimed)
        {
            m_InGameRewardClaimed = claimed;
        }

        /// <summary>
        /// Gets the mountain the player is using
        /// </summary>
        /// <returns></returns>
        public MountainDefinition GetMountain()
        {
            return m_Mountain;
        }

        /// <summary>
        /// Changes the player's chosen mountain
        /// </summary>
        /// <param name="mountain"></param>
        public void SetMountain(MountainDefinition mountain)
        {
            m_Mountain = mountain;
        }

        /// <summary>
        /// Gets the list of all the fruit the player has.
        /// </summary>
        /// <returns></returns>
        public List<Fruit> GetFruitList()
        {
            // The live list is returned, so callers that modify it change the profile without
            // triggering a save.
            return m_Fruit;
        }

        /// <summary>
        /// Adds a fruit in the player's possession.
        /// </summary>
        /// <param name="fruit"></param>
        public void AddFruit(Fruit fruit)
        {
            m_Fruit.Add(fruit);
        }

        /// <summary>
        /// Removes a fruit from the player's possession.
        /// </summary>
        /// <param name="fruit"></param>
        public void RemoveFruit(Fruit fruit)
        {
            // List.Remove drops only the first equal entry; duplicates remain.
            m_Fruit.Remove(fruit);
        }

        /// <summary>
        /// Gets the FruitStatsProfile for this player, so that it can be accessed.  This is the class that stores all 
        /// of the information and statistics of the fruit the player has rolled.
        /// </summary>
        /// <returns></returns>
        public FruitStatsProfile GetFruitStats()
        {
            return fruitStatsProfile;
        }

        /// <summary>
        /// Gets the list of all the player's tree behaviours.
        /// </summary>
        /// <returns></returns>
        public FruitTree[] GetTreeSlots()
        {
            // A shallow copy: slots can't be reassigned through it, but the trees it holds are the
            // profile's own objects.
            return (FruitTree[]) m_TreeSlots.Clone();
        }

        public List<FruitTree> GetTreesList()
        {
            // Null slots are skipped, but slots whose tree has no definition are still included.
            List<FruitTree> treesList = new List<FruitTree>();
            for (int i = 0; i < m_TreeSlots.Length; i++)
            {
                if (m_TreeSlots[i] != null)
                    treesList.Add(m_TreeSlots[i]);
            }
            return treesList;
        }

        /// <summary>
        /// Adds a tree slot, expanding the tree slot array and copying the data over
        /// </summary>
        /// <returns></returns>
        public void AddTreeSlot()
        {
            // The new last slot starts empty; existing trees keep their slot indices, which the
            // save keys rely on.
            FruitTree[] newTreeSlots = new FruitTree[m_TreeSlots.Length + 1];
            m_TreeSlots.CopyTo(newTreeSlots, 0);
            m_TreeSlots = (FruitTree[]) newTreeSlots.Clone();
        }

        /// <summary>
        /// Checks if the player has an empty tree slot
        /// </summary>
        /// <returns></returns>
        public bool CheckForEmptyTreeSlot()
        {
            // A slot counts as free when it is null or holds a tree with no definition, matching
            // AddTree.
            for (int i = 0; i < m_TreeSlots.Length; i++)
                if (m_TreeSlots[i] == null || m_TreeSlots[i].GetDefinition() == null)
                    return true;

            return false;
        }


        /// <summary>
        /// Adds a tree in a free slot
        /// </summary>
        /// <returns></returns>
        public void AddTree(FruitTree tree)
        {
            for (int i = 0; i < m_TreeSlots.Length; i++)
            {
                // Fills only the first free slot; if none is free, the tree is dropped without any
                // signal to the caller.
                if (m_TreeSlots[i] == null || m_TreeSlots[i].GetDefinition() == null)
                {
                    m_TreeSlots[i] = tree;
                    break;
                }
            }
        }

        /// <summary>
        /// Adds a tree in a new tree slot; storage expansion
        /// </summary>
        /// <returns></returns>
        public void AddSlotAndTree(FruitTree tree)
        {
            // The slot must be added first so AddTree has a free slot even when every existing one
            // is full.
            AddTreeSlot();
            AddTree(tree);

            // This saves internally, and PlayerProfileHandler.GivePlayerProfile_SlotAndTree saves
            // again after calling it.
            SavingHandler.SavePlayerProfile();
        }

        /// <summary>
        /// Adds a tree at the given slot if it is free
        /// </summary>
        /// <returns></returns>
        public bool AddTreeAtSlot(FruitTree tree, int slot)
        {
            if (slot >= 0 && slot < m_TreeSlots.Length)
            {
                // Unlike AddTree, only a null slot counts as free here; a slot holding a tree
                // without a definition is refused.
                if (m_TreeSlots[slot] != null)
                {
                    Debug.LogError("TreeSlot is already full!  Aborting AddTreeAtSlot().");
                    return false;
                }
                else
                {
                    m_TreeSlots[slot] = tree;
                    return true;
                }
            }
            else
            {
                Debug.LogError("Slot is not valid.  Aborting AddTreeAtSlot().");
                return false;
            }
        }

        /// <summary>
        /// Removes and destroys the given tree from every slot holding it
        /// </summary>
        /// <param name="tree"></param>
        public bool RemoveTree(FruitTree tree)
        {
            bool success = false;
            if (m_TreeSlots.Length > 0)
            {
                for (int i = 0; i < m_TreeSlots.Length; i++)
                {
                    // Reference comparison, so every slot holding this same instance is cleared,
                    // but the object is destroyed once per match.
                    if (m_TreeSlots[i] == tree)
                    {
                        // The tree object is destroyed here, whereas RemoveTreeAtSlot only clears
                        // the slot.
                        GameObject.Destroy(tree);
                        m_TreeSlots[i] = null;
                        success = true;
                    }
                }
            }
            else
            {
                Debug.LogError("TreeSlots array is empty.");
                success = false;
            }

            return success;
        }

        public bool RemoveTreeAtSlot(int slot)
        {
            if (slot >= 0 && slot < m_TreeSlots.Length)
            {
                if (m_TreeSlots[slot] == null)
                {
                    Debug.LogWarning(
                        "TreeSlot is already empty!  Be cautious that this is not an extra RemoveTreeAtSlot() call.");
                    // Clearing an already empty slot still reports success, so the handler saves
                    // anyway.
                    return true;
                }
                else
                {
                    // The slot is cleared without destroying the tree object.
                    m_TreeSlots[slot] = null;
                    return true;
                }
            }
            else
            {
                Debug.LogError("Slot is not valid.  Aborting RemoveTreeAtSlot().");
                return false;
            }
        }

        #endregion

        #region Load and Save handler

        /// <summary>
        /// Builds a savable chunk that contains all of the information the player profile has.
        /// </summary>
        /// <returns></returns>
        public SaveChunk GetSavableChunk()
        {
            SaveChunk savableChunk = new SaveChunk();

            // Building the chunk counts as a save, so the last save date is stamped now.
            m_LastSaveDate = DateTimeUtilities.GetDateTime();
            savableChunk.UpdateData("lastSaveDate", m_LastSaveDate);

            if (Double.IsNaN(m_Money))
            {
                //fallback to start money
                m_Money = startMoney;
            }
            savableChunk.UpdateData("money", m_Money);

            savableChunk.UpdateData("scrap", m_Scrap);
            savableChunk.UpdateData("premium", m_Premium);

            savableChunk.UpdateData("dateTimeOfAppLeave", m_DateTimeOfAppLeave);

            // Ensures a start time is always saved, so day counting has a value after reload.
            if (m_DateTimeOfAppStart == string.Empty)
            {
                m_DateTimeOfAppStart = DateTime.UtcNow.ToString();
            }

            savableChunk.UpdateData("dateTimeOfAppStart", m_DateTimeOfAppStart);

            savableChunk.UpdateData("treeStoreTier", m_TreeStoreTier);
            savableChunk.UpdateData("inGameRewardCycleProgress", m_InGameRewardCycleProgress);
            // For bool, GetHashCode gives 1 for true and 0 for false; LoadFromChunk reads anything
            // above 0 as true.
            savableChunk.UpdateData("inGameRewardClaimed", m_InGameRewardClaimed.GetHashCode());

            savableChunk.UpdateData("challengeProfile", challengeProfile.GetSavableChunk());
            savableChunk.UpdateData("fruitStats", fruitStatsProfile.GetSavableChunk());
            savableChunk.UpdateData("tutorialCompletionProfile", tutorialCompletionProfile.GetSavableChunk());
            savableChunk.UpdateData("persistantDistanceProfile", persistantDistanceProfile.GetSavableChunk());
            savableChunk.UpdateData("mountUnlockProfile", mountUnlockProfile.GetSavableChunk());
            savableChunk.UpdateData("limitedTimeOfferProfile", limitedTimeOfferProfile.GetSavableChunk());
            savableChunk.UpdateData("dogBonusProfile", dogBonusProfile.GetSavableChunk());
            savableChunk.UpdateData("ratingProfile", ratingProfile.GetSavableChunk());
            // This key differs from the field name and must match the one read in LoadFromChunk.
            savableChunk.UpdateData("achievementCompletionProfile", achievementProfile.GetSaveableChunk());

            //game settings saving/ loading
            savableChunk.UpdateData("gameSettings", GameSettings.GetSavableChunk());

            // Fruit are saved under consecutive keys fruit_0 to fruit_(count-1); loading stops at
            // the first missing key.
            savableChunk.UpdateData("fruit_count", m_Fruit.Count);
            if (m_Fruit.Count > 0)
            {
                for (int i = 0; i < m_Fruit.Count; i++)
                {
                    savableChunk.UpdateData("fruit_" + i, m_Fruit[i].GetSavableChunk());
                }
            }

            // Only occupied slots get a tree_ key; the saved length lets empty slots be rebuilt as
            // nulls at their original indices.
            savableChunk.UpdateData("treeSlotsLength", m_TreeSlots.Length);
            for (int i = 0; i < m_TreeSlots.Length; i++)
            {
                if (m_TreeSlots[i] != null)
                {
                    savableChunk.UpdateData("tree_" + i, m_TreeSlots[i].GetSavableChunk());
                }
            }


            return savableChunk;
        }

        /// <summary>
        /// Sets all of the player's information based off the information within a save chunk.
        /// </summary>
        /// <param name="saveChunk"></param>
        /// <returns></returns>
        public bool LoadFromChunk(SaveChunk saveChunk)
        {
            // A chunk without a last save date counts as not a profile and is rejected before any
            // field is touched.
            if (!saveChunk.GetData("lastSaveDate", ref m_LastSaveDate))
            {
                return false;
            }

            // Missing keys leave the current values unchanged, so older saves keep defaults for
            // fields added later.
            saveChunk.GetData("money", ref m_Money);
            saveChunk.GetData("scrap", ref m_Scrap);
            saveChunk.GetData("premium", ref m_Premium);
            saveChunk.GetData("dateTimeOfAppLeave", ref m_DateTimeOfAppLeave);
            saveChunk.GetData("dateTimeOfAppStart", ref m_DateTimeOfAppStart);

            saveChunk.GetData("treeStoreTier", ref m_TreeStoreTier);

            saveChunk.GetData("inGameRewardCycleProgress", ref m_InGameRewardCycleProgress);

            // Stored as an int, matching the GetHashCode form written by GetSavableChunk.
            int boolAsInt = 0;
            if (saveChunk.GetData("inGameRewardClaimed", ref boolAsInt))
            {
                m_InGameRewardClaimed = boolAsInt > 0;
            }

            SaveChunk challengeChunk = null;
            if (saveChunk.GetData("challengeProfile", ref challengeChunk))
            {
                challengeProfile = new ChallengeProgressProfile();
                challengeProfile.LoadFromChunk(challengeChunk);
            }

            SaveChunk tutorialCompletionChunk = null;
            if (saveChunk.GetData("tutorialCompletionProfile", ref tutorialCompletionChunk))
            {
                tutorialCompletionProfile = new TutorialCompletionProfile();
                tutorialCompletionProfile.LoadFromChunk(tutorialCompletionChunk);
            }

            SaveChunk persistantDistanceChunk = null;
            if (saveChunk.GetData("persistantDistanceProfile", ref persistantDistanceChunk))
            {
                persistantDistanceProfile = new PersistantDistanceProfile();
                persistantDistanceProfile.LoadFromChunk(persistantDistanceChunk);
            }

            SaveChunk mountUnlockChunk = null;
            if (saveChunk.GetData("mountUnlockProfile", ref mountUnlockChunk))
            {
                mountUnlockProfile = new MountUnlockProfile();
                mountUnlockProfile.LoadFromChunk(mountUnlockChunk);
            }

            SaveChunk limitedTimeOfferChunk = null;
            if (saveChunk.GetData("limitedTimeOfferProfile", ref limitedTimeOfferChunk))
            {
                limitedTimeOfferProfile = new LimitedTimeOfferProfile();
                limitedTimeOfferProfile.LoadFromChunk(limitedTimeOfferChunk);
            }

            SaveChunk dogBonusChunk = null;
            if (saveChunk.GetData("dogBonusProfile", ref dogBonusChunk))
            {
                dogBonusProfile = new DogBonusProfile();
                dogBonusProfile.LoadFromChunk(dogBonusChunk);
            }

            SaveChunk ratingChunk = null;
            if (saveChunk.GetData("ratingProfile", ref ratingChunk))
            {
                ratingProfile = new RatingProfile();
                ratingProfile.LoadFromChunk(ratingChunk);
            }

            //load game settings
            SaveChunk gameSettingsChunk = null;
            // Game settings are static and are loaded as a side effect of loading the profile.
            if(saveChunk.GetData("gameSettings", ref gameSettingsChunk))
            {
                GameSettings.LoadFromSaveChunk(gameSettingsChunk);
            }

            SaveChunk fruitStatsChunk = null;
            if (saveChunk.GetData("fruitStats", ref fruitStatsChunk))
            {
                fruitStatsProfile = new FruitStatsProfile();
                fruitStatsProfile.LoadFromSaveChunk(fruitStatsChunk);
            }

            SaveChunk achievementsProfileChunk = null;

            if (saveChunk.GetData("achievementCompletionProfile", ref achievementsProfileChunk))
            {
                achievementProfile = new AchievementProfile();
                achievementProfile.LoadFromChunk(achievementsProfileChunk);
            }

            // The slot count is required; without it loading fails, after all fields and
            // sub-profiles above have already been overwritten.
            int treeSlotsLength = 0;
            if (saveChunk.GetData("treeSlotsLength", ref treeSlotsLength))
            {
                m_TreeSlots = new FruitTree[treeSlotsLength];
                for (int i = 0; i < treeSlotsLength; i++)
                {
                    SaveChunk treeChunk = null;
                    if (saveChunk.GetData("tree_" + i, ref treeChunk))
                    {
                        FruitTree tree = FruitTree.CreateInstance();
                        // A tree whose chunk fails to load leaves its slot null rather than
                        // aborting the load.
                        if (tree.LoadFromChunk(treeChunk))
                        {
                            m_TreeSlots[i] = tree;
                        }
                    }
                }
            }
            else
            {
                return false;
            }

            int fruitCount = 0;
            // Loaded fruit are appended to the existing list, so loading into a profile that
            // already has fruit keeps the old entries too.
            if (saveChunk.GetData("fruit_count", ref fruitCount) && fruitCount > 0)
            {
                for (int i = 0; i < fruitCount; i++)
                {
                    SaveChunk fruitChunk = null;
                    if (saveChunk.GetData("fruit_" + i, ref fruitChunk))
                    {
                        Fruit fruit = new Fruit();
                        // A fruit that fails to load is skipped, but loading continues with the
                        // next index.
                        if (fruit.LoadFromChunk(fruitChunk))
                        {
                            m_Fruit.Add(fruit);
                        }
                    }
                    else
                    {
                        //break at first fail, as this indicates that there are no more fruit to load!
                        break;
                    }
                }
            }

            return true;
        }

        #endregion
    }
}
