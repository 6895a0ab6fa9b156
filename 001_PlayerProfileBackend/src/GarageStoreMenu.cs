/*
 * Garage screen for browsing the available mounts of one type, with a 3D preview and stat bars,
 * where mounts can be unlocked with scrap and equipped. StartMenu loads the mount list, creates
 * the preview if there is none, and focuses the first entry. ShiftFocus moves through the list,
 * and UpdateData works out the equipped, unlocked or locked state and rewires the buttons. Update
 * refreshes the unlock button's affordability every frame. Closing the stage destroys the preview,
 * so the next StartMenu builds a new one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class GarageStoreMenu : MenuStage {

    /// <summary>
    /// UpdateData checks these in order: Equipped wins over Unlocked, which wins over Locked.
    /// </summary>
    private enum MountState { Equipped, Unlocked, Locked };

    [SerializeField]
    private Garage3DPreview previewPrefab;

    [SerializeField]
    private Localize mountNameDisplay;
    [SerializeField]
    private TextMeshProUGUI unlockTextDisplay;
    [SerializeField]
    private TextMeshProUGUI unlockCostText;

    [SerializeField]
    private RectTransform speedBar;
    [SerializeField]
    private RectTransform lifeBar;

    [SerializeField]
    private Button leftButton;
    [SerializeField]
    private Button rightButton;
    [SerializeField]
    private Button unlockButton;
    [SerializeField]
    private Button equipButton;
    [SerializeField]
    private Image equippedImage;

    [SerializeField]
    private SoundEffect equipSound;
    [SerializeField]
    private SoundEffect unlockSound;

    /// <summary>
    /// Index into loadedMounts. StartMenu resets it to 0 and ShiftFocus clamps it to the array
    /// bounds.
    /// </summary>
    private int currentFocusIndex = 0;
    /// <summary>
    /// Stays null until StartMenu first runs; Update checks for that before reading it.
    /// </summary>
    private MountInfo[] loadedMounts;
    private MountTypes currentFocusType;

    /// <summary>
    /// Only the Locked state makes Update refresh the unlock button.
    /// </summary>
    private MountState mountState;

    private Garage3DPreview preview;

    private void Start() {

        // The arrow buttons are wired in code here. MoveLeft and MoveRight take the same steps for
        // inspector bindings.
        leftButton.onClick.AddListener(() => ShiftFocus(-1));
        rightButton.onClick.AddListener(() => ShiftFocus(1));

    }

    public override void CloseMenuStage()
    {
        if(preview != null){
            // Destroying the preview also removes its camera and spawned model. The reference then
            // compares equal to null under Unity's equality, so StartMenu creates a new one.
            Destroy(preview.gameObject);
        }

        base.CloseMenuStage();
    }

    public void OpenCarMenu(){
        StartMenu(MountTypes.Car);
    }

    public void OpenGliderMenu(){
        StartMenu(MountTypes.Glider);
    }

    public void StartMenu(MountTypes mountType){

        gameObject.SetActive(true);
        // Index 0 is read below, so at least one mount must come back.
        loadedMounts = PlayerProfileHandler.GetMountUnlockProfile().GetAvailableMounts(mountType);

        if (preview == null){
            // Spawned at the world origin, not under this UI object, and reused across StartMenu
            // calls until CloseMenuStage destroys it.
            preview = Instantiate(previewPrefab, Vector3.zero, Quaternion.identity);
            preview.ActivateCamera();

            UI_SwipeHandler swipeHandler = GetComponentInChildren<UI_SwipeHandler>(true);

            if (swipeHandler)
            {
                // The swipe handler is searched among children, inactive ones included, and gets
                // the preview's spawn point only if one is found.
                swipeHandler.SetSceneObjectToFollowSwipe(preview.GetSpawnTransform().gameObject);
            }
        }

        // Every open starts on the first mount, whichever mount is equipped.
        currentFocusIndex = 0;
        currentFocusType = mountType;
        UpdateData(loadedMounts[currentFocusIndex]);

    }

    private void Update(){

        if (loadedMounts != null)
        {

            MountInfo info = loadedMounts[currentFocusIndex];

            if (mountState == MountState.Locked)
            {
                // With 300 scrap and a cost of 250, the button is enabled and the cost is shown
                // normally. With 200 scrap it is disabled and the cost uses the insufficient
                // format.
                bool interactable = PlayerProfileHandler.GetPlayerProfile_Scrap() >= info.cost;
                unlockButton.interactable = interactable;

                if (interactable)
                {
                    StringUtilities.ClearTMProColor(unlockTextDisplay);
                    unlockCostText.text = StringUtilities.FormatScrapOutput(info.cost);
                }
                else
                {
                    StringUtilities.FormatNotInteractable(unlockTextDisplay);
                    unlockCostText.text = StringUtilities.FormatScrapOutput_Insufficient(info.cost);
                }
            }

        }

    }

    /// <summary>
    /// Each case clears both buttons' listeners before adding the one action for its state, so
    /// repeated calls never stack duplicate handlers. The Equipped state shows only the equipped
    /// image.
    /// </summary>
    private void UpdateButtons(MountState mountState){

        switch(mountState)
        {
            case MountState.Equipped:
                {

                    equipButton.onClick.RemoveAllListeners();
                    unlockButton.onClick.RemoveAllListeners();

                    equippedImage.gameObject.SetActive(true);
                    equipButton.gameObject.SetActive(false);
                    unlockButton.gameObject.SetActive(false);

                }
                break;
            case MountState.Unlocked:
                {

                    equipButton.onClick.RemoveAllListeners();
                    unlockButton.onClick.RemoveAllListeners();

                    equipButton.onClick.AddListener(EquipMount);

                    equippedImage.gameObject.SetActive(false);
                    equipButton.gameObject.SetActive(true);
                    unlockButton.gameObject.SetActive(false);

                }
                break;
            case MountState.Locked:
                {

                    equipButton.onClick.RemoveAllListeners();
                    unlockButton.onClick.RemoveAllListeners();

                    unlockButton.onClick.AddListener(UnlockMount);

                    equippedImage.gameObject.SetActive(false);
                    equipButton.gameObject.SetActive(false);
                    unlockButton.gameObject.SetActive(true);

                }
                break;
        }

    }

    private void UpdateData(MountInfo mountInfo){

        // The localization term is built by prefixing the mount's key with the MountNames
        // category.
        mountNameDisplay.SetTerm("MountNames/" + mountInfo.nameLocalizationKey);

        bool equipped = PlayerProfileHandler.GetMountUnlockProfile().IsEquipped(mountInfo.Id, currentFocusType);
        bool unlocked = PlayerProfileHandler.GetMountUnlockProfile().IsMountUnlocked(mountInfo.Id, currentFocusType);

        if (equipped)
        {
            mountState = MountState.Equipped;
            UpdateButtons(mountState);
        }
        else
        {

            if(unlocked){
                mountState = MountState.Unlocked;
                UpdateButtons(mountState);
            }else{
                mountState = MountState.Locked;
                UpdateButtons(mountState);
            }

        }

        preview.PreviewMount(mountInfo);

        // The ratings scale the bars along x, so 1 gives full width and 0.5 half width.
        speedBar.localScale = new Vector3(mountInfo.speedRating, 1, 1);
        lifeBar.localScale = new Vector3(mountInfo.lifeRating, 1, 1);

        // The left arrow is hidden on the first mount and the right arrow on the last, so a single
        // mount hides both. The activeSelf checks skip SetActive calls that would change nothing.
        if (currentFocusIndex > 0)
        {

            if (!leftButton.gameObject.activeSelf)
            {
                leftButton.gameObject.SetActive(true);
            }

        }
        else
        {

            if (leftButton.gameObject.activeSelf)
            {
                leftButton.gameObject.SetActive(false);
            }

        }

        if (currentFocusIndex < loadedMounts.Length-1)
        {

            if (!rightButton.gameObject.activeSelf)
            {
                rightButton.gameObject.SetActive(true);
            }

        }
        else
        {

            if (rightButton.gameObject.activeSelf)
            {
                rightButton.gameObject.SetActive(false);
            }

        }

    }

    public void MoveLeft(){
        ShiftFocus(-1);
    }

    public void MoveRight(){
        ShiftFocus(1);
    }

    private void ShiftFocus(int direction){

        int newFocusIndex = currentFocusIndex + direction;
        // Clamping means a step past either end shows the same mount again. With 4 mounts, -1 from
        // index 0 stays at 0, and the wipe still plays.
        newFocusIndex = Mathf.Clamp(newFocusIndex, 0, loadedMounts.Length - 1);
        currentFocusIndex = newFocusIndex;
        UpdateData(loadedMounts[currentFocusIndex]);

        // Runs after UpdateData has spawned the new model, so the wipe moves the new one. A
        // negative direction passes true for a wipe from the left.
        preview.WipePreview(direction < 0);
    }

    private void EquipMount()
    {

        AudioManager.PlaySound(equipSound);

        MountInfo currentMount = loadedMounts[currentFocusIndex];

        // Checks the unlock again so a locked mount is never equipped. The profile is saved right
        // after equipping.
        if (PlayerProfileHandler.GetMountUnlockProfile().IsMountUnlocked(currentMount.Id, currentFocusType))
        {
            PlayerProfileHandler.GetMountUnlockProfile().EquipMount(currentMount.Id, currentFocusType);
            PlayerProfileHandler.SavePlayerProfile();

            UpdateData(loadedMounts[currentFocusIndex]);
        }

    }

    private void UnlockMount()
    {

        AudioManager.PlaySound(unlockSound);

        MountInfo currentMount = loadedMounts[currentFocusIndex];

        // Scrap is checked again at click time, independent of the button state set in Update.
        bool enoughScrap = PlayerProfileHandler.GetPlayerProfile_Scrap() >= currentMount.cost;

        if (enoughScrap)
        {

            // Order is unlock, deduct scrap, send analytics, then EquipMount, which saves the
            // profile. If scrap is short, nothing changes, though the unlock sound has already
            // played.
            PlayerProfileHandler.GetMountUnlockProfile().UnlockMount(currentMount.Id, currentFocusType);
            PlayerProfileHandler.ChangePlayerProfile_Scrap(-currentMount.cost);

            AnalyticsHandler.Garage_PurchaseMount(currentMount, PlayerProfileHandler.GetPlayerProfile_TreeStoreTier());

            EquipMount();

        }

        // Refreshes the display whether or not the purchase went through.
        UpdateData(loadedMounts[currentFocusIndex]);

        CheckAchievement();

    }

    private void CheckAchievement(){
        // The achievement depends only on the focused mount's name key.
        if (loadedMounts[currentFocusIndex].nameLocalizationKey == "MN_Tractor")
        {
            AchievementHandler.UnlockAchievement(AchievementTypes.BuildTractor);
        }
    }

}
