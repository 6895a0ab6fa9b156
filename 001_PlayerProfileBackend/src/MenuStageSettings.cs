/*
 * A settings stage. In Awake it wires each toggle and the swipe-sensitivity group to its
 * GameSettings setter, and every change also saves the player profile. It also shows only the
 * objects meant for the active scene. Opening the stage copies the current GameSettings into the
 * controls. The stage also offers mulching the equipped fruit and deleting the profile, each
 * behind a two-step prompt raised above this menu's canvas, plus privacy and achievement popups.
 * Back is always handled here: it resumes in gameplay scenes and otherwise closes the settings
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;
using OddUI;
using UnityEngine.SceneManagement;
using EasyMobile;

public class MenuStageSettings : MenuStage
{
	// Variables
	[SerializeField] OddToggleGroup swipeSensitivityGroup = default;
	[SerializeField] Toggle musicToggle = default;
	[SerializeField] Toggle sfxToggle = default;
	[SerializeField] Toggle vibrateToggle = default;
	[SerializeField] Toggle batterySaverToggle = default;


	[SerializeField] GameObject[] mainMenuOnly = default;
	[SerializeField] GameObject[] gameplaySceneOnly = default;


	private Vector2 twoStepConfirmPos;


	// Methods
	private void Awake() 
	{
		ListenForToggles();

		// Both groups are hidden first, then only the group matching the active scene is
		// re-enabled. Any other scene shows neither group.
		foreach (var item in mainMenuOnly)
		{
			item.SetActive(false);
		}
		
		foreach (var item in gameplaySceneOnly)
		{
			item.SetActive(false);
		}

		if (SceneManager.GetActiveScene().name == "MainMenu")
		{
			foreach (var item in mainMenuOnly)
			{
				item.SetActive(true);
			}
		}

		else if (SceneManager.GetActiveScene().name == "Endless_Test_Level")
		{
			foreach (var item in gameplaySceneOnly)
			{
				item.SetActive(true);
			}
		}
	}

	public override void OpenMenuStage() 
	{
		base.OpenMenuStage();
		SetToggleValues();
	}

	private void SetToggleValues() {
		// The enum value is used directly as the toggle index, and the listener in
		// ListenForToggles casts the index back to SwipeSensativity.
		int swipeSenstivityIndex = (int)GameSettings.GetSwipeSensativityLevel();
		swipeSensitivityGroup.SetActiveToggleIndex(swipeSenstivityIndex);

		bool musicStatus = GameSettings.GetMusicStatus();

		// Changing isOn raises onValueChanged, so syncing a differing value also runs the
		// GameSettings setter and Save.
		if(musicToggle.isOn != musicStatus) {
			musicToggle.isOn = musicStatus;
        }

		bool sfxStatus = GameSettings.GetSFXStatus();

		if(sfxToggle.isOn != sfxStatus) {
			sfxToggle.isOn = sfxStatus;
		}

		bool vibrateStatus = GameSettings.GetVibrateStatus();

		if(vibrateToggle.isOn != vibrateStatus) {
			vibrateToggle.isOn = vibrateStatus;
		}

		bool batterySaverStatus = GameSettings.GetBatterySaverStatus();

		if(batterySaverToggle.isOn != batterySaverStatus) {
			batterySaverToggle.isOn = batterySaverStatus;
		}
	}

	private void ListenForToggles() {
		// These run once from Awake. Each control gets its GameSettings setter listener before its
		// save listener.
		swipeSensitivityGroup.OnSelectedIndexChanged.AddListener((int value) => GameSettings.SetSwipeSensativity((GameSettings.SwipeSensativity)value));
		musicToggle.onValueChanged.AddListener(GameSettings.SetMusicStatus);
		sfxToggle.onValueChanged.AddListener(GameSettings.SetSFXStatus);
		vibrateToggle.onValueChanged.AddListener(GameSettings.SetVibrateStatus);
		batterySaverToggle.onValueChanged.AddListener(GameSettings.SetBatterySaverStatus);

		// Update player profile
		swipeSensitivityGroup.OnSelectedIndexChanged.AddListener((int value) => Save());
		musicToggle.onValueChanged.AddListener((bool value) => Save());
		sfxToggle.onValueChanged.AddListener((bool value) => Save());
		vibrateToggle.onValueChanged.AddListener((bool value) => Save());
		batterySaverToggle.onValueChanged.AddListener((bool value) => Save());
	}

    public void MulchAndReturnToMainMenu() {
        // Nothing happens without an equipped fruit. The prompt shows the highlighted fruit name
        // and the formatted compost value, and confirming runs CompostConfirmCallback.
        Fruit fruit = PlayerCharacter.GetEquippedFruit();

        if(fruit != null) {
            string[] formattingData = new string[] { StringUtilities.OutputHighlightedString(fruit.GetFruitName()) };
            TwoStepSystem twoStep = TwoStepSystemHandler.OpenTwoStepPrompt_Purchase("Verifications/MulchCheck", formattingData, "Verifications/MulchConfirmButton", $"+ {StringUtilities.FormatMoneyOutput(fruit.GetCompostValue())}", CompostConfirmCallback);

			if(twoStep != null) {
				// Ensure that the Two Step stuff sits ontop of this settings menu
				int menuPosition = GetComponentInParent<Canvas>().sortingOrder;
				twoStep.GetComponent<Canvas>().sortingOrder = menuPosition + 1;

				// The confirm button position is kept so CompostConfirmCallback can start the
				// money particles from it.
				twoStepConfirmPos = twoStep.GetConfirmButtonPosition();
			}
		}
    }

	/// <summary>
	/// First the game-over menu and health display are removed, then the character is killed and
	/// the fruit sold, and then money particles play from the stored confirm position. If particles
	/// exist, settings close now and the scene loads once they finish. Otherwise the scene loads
	/// immediately.
	/// </summary>
	void CompostConfirmCallback() {
		// Destroys the game over menu if the player is dead
		GameOverMenu gameOverMenu = FindObjectOfType<GameOverMenu>();
		if(gameOverMenu != null) Destroy(gameOverMenu.gameObject);

		// Removes the old health display 
		HealthDisplay healthDisplay = HealthDisplay.GetCurrentDisplay();
		if(healthDisplay) healthDisplay.transform.root.gameObject.SetActive(false);

		PlayerCharacter.KillCharacter();
		PlayerCharacter.SellAndCollectCurrentFruit();

		CurrencyParticleSystem particleSystem = CurrencyParticleSystemHandler.PlayMoneyParticleWithTopBar(twoStepConfirmPos);

		if(particleSystem != null) {
			particleSystem.finishedShowing += LoadScene;
			UIHandler.GetSettingsMenu().CloseMenu();
		}

		//If we dont have a particle, just load a new scene
		if (particleSystem == null)
		{
			LoadScene();
		}
	}

	void LoadScene() {
		SceneHandler.LoadScene("MainMenu");
	}

	void Save() {
		PlayerProfileHandler.SavePlayerProfile();
	}

	/// <summary>
	/// This closes settings and resubscribes the gameplay pause controller to the back button.
	/// </summary>
	public void Resume() {
		UIHandler.GetSettingsMenu().CloseMenu();

		GameplayPauseController.SubscribeToBackButton();
	}

	public void DeleteSave() {
		// Ask for confirmation - then delete save file
		TwoStepSystem twoStep = TwoStepSystemHandler.OpenTwoStepPrompt_Basic("Verifications/DeleteProfile", null, OnDeleteConfirm);

		if (twoStep != null) {
			// Ensure that the Two Step stuff sits ontop of this settings menu
			int menuPosition = GetComponentInParent<Canvas>().sortingOrder;
			twoStep.GetComponent<Canvas>().sortingOrder = menuPosition + 1;
		}
	}

	/// <summary>
	/// After the profile is deleted, an existing orchard menu destroys its layout items and is
	/// given the test defaults again.
	/// </summary>
	void OnDeleteConfirm() {
		PlayerProfileHandler.DeletePlayerProfile();

		if(UIHandler.IsThere_OrchardMenu()) {
			OrchardMenu orchardMenu = UIHandler.GetOrchardMenu();
			orchardMenu.DestroyLayoutItems();
			orchardMenu.GivePlayerTestDefaultsIfTheyDontHaveThem();
		}
	}

	// New GDPR privacy stuffs
	public void ShowPrivacyDialog() {
		ConsentDialogueHandler.ShowManualConsentPopUp();
	}

	public void ShowAchievementUI() {
		// The achievements UI opens only for a signed-in player; otherwise just a warning is
		// logged.
		if (ServicesSignInHandler.IsSignedIn() == true)
		{
			EasyMobile.GameServices.ShowAchievementsUI();
			return;
		}
		else
		{
			Debug.LogWarning("player is not signed in.");
		}
	}

	/// <summary>
	/// Returning true makes Menu.GoBack skip its own handling for this stage and keep searching
	/// lower-index stages.
	/// </summary>
	public override bool OverrideGoBack() {
		if(SceneHandler.IsGameplayScene()) {
			Resume();
		} else {
			UIHandler.GetSettingsMenu().CloseMenu();
		}

		return true;
	}
}
