/*
 * A menu whose starting stage depends on whether the in-game reward can be claimed. Closing it, or
 * pressing back, returns to the main menu.
 */
using UnityEngine;

public class DogHouseMenu : Menu
{
    [SerializeField] MenuStage digging = default, rewardReady = default;

	public override void OpenMenu() {
        InGameRewarder.CheckProgress();
		// This must be set before base.OpenMenu, because that call opens whichever stage
		// firstStage holds at that moment.
		firstStage = InGameRewarder.IsRewardClaimable() ? rewardReady : digging;

		base.OpenMenu();
	}

	public override void CloseMenu() {
		base.CloseMenu();

		UIHandler.OpenMenu_MainMenu();
    }

	/// <summary>
	/// This skips Menu.GoBack's stage-by-stage logic, so back always closes the whole menu.
	/// </summary>
	public override void GoBack() {
		CloseMenu();
    }

	public void OpenCorrectMenuStage() {
		if(InGameRewarder.IsRewardClaimable()) {
			rewardReady.OpenMenuStage();
			digging.CloseMenuStage();
        } else {
			digging.OpenMenuStage();
			rewardReady.CloseMenuStage();
        }
    }
}
