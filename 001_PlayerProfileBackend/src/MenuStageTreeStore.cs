/*
 * A tree store stage that creates one button per tier from the tier list definition. Each button
 * is given its tier, its index, whether it lies above the player's profile tier, and the menu's
 * tree slot index. Opening is refused with an error if the menu is missing or the slot index is
 * -1. Closing destroys the created buttons. After building, the background's UV height is scaled
 * by the profile tier and the frame is moved to the last sibling.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class MenuStageTreeStore : MenuStage
{
	private TreeStoreMenu menu;
	private TreeStoreTierListDefinition tierList;

	[SerializeField] TreeStoreTierLayoutItem prefab = default;
	[SerializeField] Transform layout = default;
	[SerializeField] RectTransform frame = default;

	private const float IMAGE_HEIGHT_PER_TEIR = 5f;
	[SerializeField] RawImage scalableBackground = default;

	public override void OpenMenuStage() {
		if (menu == null) {
			menu = UIHandler.GetTreeStoreMenu();
		}

		if (tierList == null) {
			tierList = AssetLoader.GetTreeStoreTeirListDefinition();
		}

		if (menu == null || menu.GetTreeSlotIndex() == -1) {
			Debug.LogError("Do not have Tree Slot Index!  Will not open Menu Stage Tree Store.", gameObject);
			return;
		}

		base.OpenMenuStage();
		CreateTierButtons();
	}

	public override void CloseMenuStage() {
		TreeStoreTierLayoutItem[] childs = GetComponentsInChildren<TreeStoreTierLayoutItem>();

		foreach (TreeStoreTierLayoutItem child in childs) {
			Destroy(child.gameObject);
		}
		
		base.CloseMenuStage();
	}

	void CreateTierButtons() {
		// This variable should be updated now
		int playerProfileTier = PlayerProfileHandler.GetPlayerProfile_TreeStoreTier();

		for (int i = 0; i < tierList.GetListOfTreeStoreTiers().Count; i++) {
			TreeStoreTierLayoutItem newTier = Instantiate(prefab, layout, false);
			// The third argument is true for tiers beyond the player's current tier. For example,
			// index 2 with profile tier 1 gives true.
			newTier.SetTier(tierList.GetListOfTreeStoreTiers()[i], i, i > PlayerProfileHandler.GetPlayerProfile_TreeStoreTier(), menu.GetTreeSlotIndex());
		}

		// Do this at the end after we have all our TreeStoreTierLayOutItems created
		UpdateScalableBackgroundUVs();

		// Update frame to bring it to front
		UpdateFrame();
	}

	public void UpdateScalableBackgroundUVs() {
		int playerProfileTier = PlayerProfileHandler.GetPlayerProfile_TreeStoreTier();

		if (scalableBackground != null) {
			// The UV height is 5 per tier counted from one, so profile tier 2 gives 5 × 3 = 15.
			// The x, y and width values are kept unchanged.
			scalableBackground.uvRect = new Rect(scalableBackground.uvRect.x, scalableBackground.uvRect.y, scalableBackground.uvRect.width, IMAGE_HEIGHT_PER_TEIR * (playerProfileTier + 1f));
		}
	}

	public void UpdateFrame() {
		if (frame != null) {
			frame.SetAsLastSibling();
		}
	}
}
