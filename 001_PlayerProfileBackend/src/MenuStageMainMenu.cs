/*
 * A main menu stage that shows the new-deals bubble whenever the limited-time offer profile has at
 * least one available offer. It rechecks on opening, and also whenever an offer becomes available
 * or is claimed while the stage is enabled.
 */
using UnityEngine;

public class MenuStageMainMenu : MenuStage {
	[SerializeField] GameObject newDealsBubble;

	void OnEnable() {
		PlayerProfileHandler.GetLimitedTimeOfferProfile().OnNewOfferAvailable += CheckForNewDealsDisplay;
		PlayerProfileHandler.GetLimitedTimeOfferProfile().OnOfferClaimed += CheckForNewDealsDisplay;
    }

    /// <summary>
    /// The same handlers are removed here, so a disabled stage no longer reacts to offer events.
    /// </summary>
    void OnDisable() {
		PlayerProfileHandler.GetLimitedTimeOfferProfile().OnNewOfferAvailable -= CheckForNewDealsDisplay;
		PlayerProfileHandler.GetLimitedTimeOfferProfile().OnOfferClaimed -= CheckForNewDealsDisplay;
	}

    public override void OpenMenuStage() {
		base.OpenMenuStage();

		CheckForNewDealsDisplay();
    }

    public override void CloseMenuStage() {
		base.CloseMenuStage();
	}

	public void CheckForNewDealsDisplay() {
		if(PlayerProfileHandler.GetLimitedTimeOfferProfile().GetAvailableOffers().Count > 0) {
			newDealsBubble.SetActive(true);
        } else {
			newDealsBubble.SetActive(false);
        }
	}
}
