/*
 * Shows the detail page for one fruit group. DisplayMenu first destroys whatever the previous call
 * instantiated. It then fills the title, hero image, level, discovery count, one entry per fruit,
 * the challenge displayers and three stat rows, and opens the stage. Every instantiated row goes
 * into createdObjects, which DeleteOldObjects empties both before repopulating and when
 * CloseMenuStage hides the stage. ForceFittersToUpdate runs before populating and again after
 * opening, so ContentSizeFitter layouts are recalculated with the new content in place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FruitGroupDisplayMenu : MenuStage
{
    [SerializeField] private I2.Loc.Localize titleDisplay;
    [SerializeField] private TextMeshProUGUI fruitDiscoveryCountDisplay;
    [SerializeField] private UnityEngine.UI.Image heroImageDisplay;
    [SerializeField] private TextMeshProUGUI levelDisplay; 
    [SerializeField] private RectTransform fruitDisplaysParent;
    [SerializeField] private Fruitodex_FruitDisplay fruitDisplayPrefab;
    [SerializeField] private RectTransform fruitStatDisplaysParent;
    [SerializeField] private Fruitodex_StatDisplay fruitStatDisplayPrefab;
    [SerializeField] private UI_SingleChallengeDisplayer[] challengeDisplayers;

    private UnityEngine.UI.ScrollRect scrollRect; 


    /// <summary>
    /// Holds every fruit and stat row instantiated by DisplayMenu so they can be destroyed
    /// together. The challenge displayers are serialized and reused, so they are never added here.
    /// </summary>
    private List<GameObject> createdObjects = new List<GameObject>();


    #region Internal Methods

    /// <summary>
    /// Each fitter's size is nudged up by one and back so its RectTransform registers a change,
    /// then its vertical layout is applied directly. Fitters are found including inactive ones and
    /// walked from the end of the list, so children, listed after their parents, are handled first.
    /// A final canvas update applies everything in the same frame.
    /// </summary>
    private void ForceFittersToUpdate()
    {
        ContentSizeFitter[] fitters = this.GetComponentsInChildren<ContentSizeFitter>(true);

        for (int i = fitters.Length - 1; i >= 0; i--)
        {
            RectTransform rect = fitters[i].GetComponent<RectTransform>();

            rect.sizeDelta = new Vector2(rect.sizeDelta.x + 1f, rect.sizeDelta.y + 1f);
            rect.sizeDelta = new Vector2(rect.sizeDelta.x - 1f, rect.sizeDelta.y - 1f);

            fitters[i].SetLayoutVertical();
        }

        Canvas.ForceUpdateCanvases();
    }


    public override void CloseMenuStage()
    {
        // The scroll rect is looked up on the first close and then cached. A normalized position
        // of 1 is the top, so the next opening starts scrolled up.
        if(scrollRect == null)
        {
            this.scrollRect = this.GetComponentInChildren<UnityEngine.UI.ScrollRect>(); 
        }

        if(scrollRect != null)
        {
            this.scrollRect.verticalNormalizedPosition = 1f;
        }


        this.gameObject.SetActive(false);

        // Rows are destroyed after deactivation. GameObject.Destroy takes effect at the end of the
        // frame, but the list is cleared at once, so a later call cannot destroy the same objects
        // again.
        this.DeleteOldObjects(); 
    }

    private void DeleteOldObjects()
    {
        if (createdObjects.Count > 0)
        {
            for (int i = createdObjects.Count - 1; i >= 0; i--)
            {
                GameObject.Destroy(createdObjects[i]);
            }
        }
        createdObjects.Clear();
    }


    #endregion

    #region Public Methods

    public void DisplayMenu(FruitGroup fruitGroup)
    {
        this.DeleteOldObjects();

        ForceFittersToUpdate(); 

        // Populate the display
        { 
            // Title and hero image
            this.titleDisplay.SetTerm(StringUtilities.GetFruitTypeLocalizationTerm(fruitGroup.GetFruitType()));
            this.heroImageDisplay.sprite = fruitGroup.GetHeroImage(); 


            // Update level display
            levelDisplay.text = "<sprite name=\"fruitlevel\">  " + PlayerProfileHandler.GetChallengeProfile().GetProgress(fruitGroup.GetFruitType()).GetCurrentLevel(); 


            // Display each of the fruits
            FruitData[] allFruitInGroup = fruitGroup.GetFruitInGroup();
            // Reads as discovered over total, for example 3/8 when three of the group's eight
            // fruit are discovered.
            this.fruitDiscoveryCountDisplay.text = PlayerProfileHandler.GetPlayerProfile_FruitStats().NumberOfFruitInGroupDiscovered(fruitGroup).ToString() + "/" + allFruitInGroup.Length.ToString();

            if (allFruitInGroup != null && allFruitInGroup.Length > 0)
            {
                for (int i = 0; i < allFruitInGroup.Length; i++)
                {
                    // Entries are instantiated under fruitDisplaysParent in the group's array
                    // order, which becomes their on-screen order.
                    Fruitodex_FruitDisplay newFruitDisplay = GameObject.Instantiate(this.fruitDisplayPrefab, this.fruitDisplaysParent);
                    newFruitDisplay.UpdateDisplay(allFruitInGroup[i].localizationKey, allFruitInGroup[i].fruitSprite,
                        PlayerProfileHandler.GetPlayerProfile_FruitStats().HasDiscoveredFruit(fruitGroup.GetFruitType(), allFruitInGroup[i].discoveryName));

                    this.createdObjects.Add(newFruitDisplay.gameObject);
                }
            }


            // Display each challenge for the group 
            for(int i = 0; i < ChallengeLevel.CHALLENGES_PER_LEVEL; i++)
            {
                ChallengeLevelInfo challengeInfo = ChallengeHandler.GetChallengeInfo(fruitGroup.GetFruitType()); 
                challengeDisplayers[i].UpdateData(challengeInfo, i);
            }

            // Display every stat for this group
            {
                // Meters travelled
                Fruitodex_StatDisplay newStatDisplay = this.CreateStatDisplay();
                newStatDisplay.UpdateDisplay("Fruitodex/Stat_Travelled", StringUtilities.FormatDistanceOutput(PlayerProfileHandler.GetPlayerProfile_FruitStats().GetStats(fruitGroup.GetFruitType()).metersTravelled));

                // Scrap collected
                newStatDisplay = this.CreateStatDisplay();
                newStatDisplay.UpdateDisplay("Fruitodex/Stat_Scrap", StringUtilities.FormatScrapOutput(PlayerProfileHandler.GetPlayerProfile_FruitStats().GetStats(fruitGroup.GetFruitType()).scrapCollected));

                // Mounts used
                newStatDisplay = this.CreateStatDisplay();
                newStatDisplay.UpdateDisplay("Fruitodex/Stat_Mounts", PlayerProfileHandler.GetPlayerProfile_FruitStats().GetStats(fruitGroup.GetFruitType()).mountsUsed.ToString());
            }
        }

        // Open the menu 
        this.OpenMenuStage();

        // A second pass after OpenMenuStage recalculates sizes now that the new rows exist and the
        // stage is shown.
        ForceFittersToUpdate();
    }

    /// <summary>
    /// Creates a statDisplay under fruitStatDisplaysParent and returns it. 
    /// </summary>
    private Fruitodex_StatDisplay CreateStatDisplay()
    {
        Fruitodex_StatDisplay stat = GameObject.Instantiate(this.fruitStatDisplayPrefab, this.fruitStatDisplaysParent);

        this.createdObjects.Add(stat.gameObject);
        return stat;
    }

    #endregion
}
