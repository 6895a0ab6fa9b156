/*
 * Builds the fruit group selection screen once, on its first opening, with one button per fruit
 * group and a total discovery counter. On every opening it refreshes each button's discovered
 * state and the counter. Clicking a button closes this stage and opens the shared group display
 * for that group. resetScroll keeps the list's scroll position when returning from a group page
 * and resets it to the top otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class MenuStage_FruitGroupSelection : MenuStage
{
    #region Build Variables 

    private bool menuBuilt;
    private FruitodexData fruitodexData;

    [SerializeField] private RectTransform buttonsParent;
    [SerializeField] private Fruitodex_FruitGroupButton fruitGroupSelectButtonPrefab;
    private List<Fruitodex_FruitGroupButton> createdButtons = new List<Fruitodex_FruitGroupButton>();

    [SerializeField] private FruitGroupDisplayMenu groupDisplay;
    #endregion

    #region Scroll Variables 

    private UnityEngine.UI.ScrollRect scrollRect;
    /// <summary>
    /// CheckForMenuBuilt reads this before OpenMenuStage sets it back to true, so it reflects how
    /// the previous visit ended: false after BringUpGroupDisplay, true otherwise.
    /// </summary>
    private bool resetScroll = true;

    #endregion

    #region Discovery Variables 

    [SerializeField] private I2.Loc.LocalizationParamsManager totalCountTextParams;
    /// <summary>
    /// totalNumberOfFruit is summed once, during BuildMenu; totalDiscoveredFruit is recounted from
    /// the profile on each opening.
    /// </summary>
    private int totalNumberOfFruit = 0, totalDiscoveredFruit = 0;

    #endregion


    #region Unity Standards 

    private void Start()
    {
        // The group display starts hidden and is shown only through DisplayMenu.
        this.groupDisplay.gameObject.SetActive(false);
        this.scrollRect = this.GetComponentInChildren<UnityEngine.UI.ScrollRect>();
    }

    #endregion

    #region Public Methods

    public override void OpenMenuStage()
    {
        this.CheckForMenuBuilt();
        this.UpdateDiscoveredStatuses();

        this.resetScroll = true;

        base.OpenMenuStage();
    }

    #endregion


    #region Internal Methods

    private void CheckForMenuBuilt()
    {
        if (this.menuBuilt == false)
        {
            this.BuildMenu();
        }

        if (this.scrollRect != null && this.resetScroll == true)
        {
            scrollRect.verticalNormalizedPosition = 1f;
        }
    }

    private void BuildMenu()
    {
        // Load the data used to build the menu 
        this.LoadData();

        // Create the correct number of buttons
        int numberOfFruitGroups = fruitodexData.GetNumberOfFruitGroups();
        for (int i = 0; i < numberOfFruitGroups; i++)
        {
            // Assumes the groups are indexed by FruitTypes values from 0 to the group count minus
            // 1.
            FruitGroup fruitGroup = fruitodexData.GetFruitGroup((FruitTypes)i);

            // Keep track of how many fruit total
            this.totalNumberOfFruit += fruitGroup.GetFruitInGroup().Length;
            this.totalDiscoveredFruit += PlayerProfileHandler.GetPlayerProfile_FruitStats().NumberOfFruitInGroupDiscovered(fruitGroup);

            // Instantiate the button and give it the correct data
            Fruitodex_FruitGroupButton newButton = GameObject.Instantiate(this.fruitGroupSelectButtonPrefab, this.buttonsParent);
            // fruitGroup is declared inside the loop body, so each delegate captures its own group
            // rather than the last one.
            newButton.SubscribeToButton(delegate { this.BringUpGroupDisplay(fruitGroup); });
            newButton.UpdateData(fruitGroup.GetFruitType(), fruitGroup.GetIcon(), fruitGroup);

            // Keep track of the buttons created
            this.createdButtons.Add(newButton);
        }

        // Update the fruit discovery counter
        if (totalCountTextParams)
        {
            // The counter is set only if the params component is assigned, here and in
            // UpdateDiscoveredStatuses.
            totalCountTextParams.SetParameterValue("NUM", this.totalDiscoveredFruit.ToString() + " / " + this.totalNumberOfFruit.ToString(), false);
        }

        // Menu built!
        this.menuBuilt = true;
    }

    private void UpdateDiscoveredStatuses()
    {
        foreach (Fruitodex_FruitGroupButton button in this.createdButtons)
        {
            button.UpdateDiscoveredStatus();
        }

        // Update the fruit discovery counter
        if (this.menuBuilt == true && totalCountTextParams)
        {
            // After the build, discoveries are read as one profile total instead of being summed
            // per group; the total fruit count keeps its built value.
            this.totalDiscoveredFruit = PlayerProfileHandler.GetPlayerProfile_FruitStats().GetTotalFruitDiscovered();

            this.totalCountTextParams.SetParameterValue("NUM", this.totalDiscoveredFruit.ToString() + " / " + this.totalNumberOfFruit.ToString(), false);
        }
    }

    /// <summary>
    /// This stage closes first, and resetScroll is cleared so that returning from the group page
    /// keeps the list position.
    /// </summary>
    private void BringUpGroupDisplay(FruitGroup fruitGroup)
    {
        this.CloseMenuStage();
        this.resetScroll = false;

        this.groupDisplay.DisplayMenu(fruitGroup);
    }

    /// <summary>
    /// The data is loaded once and cached.
    /// </summary>
    private void LoadData()
    {
        if (this.fruitodexData == null)
        {
            this.fruitodexData = AssetLoader.LoadFruitodexData();
        }
    }

    #endregion
}
