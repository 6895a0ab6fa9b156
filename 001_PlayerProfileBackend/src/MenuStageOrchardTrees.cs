/*
 * An orchard stage. On opening, it switches to the orchard camera, finds the parent OrchardMenu,
 * gives test defaults and requests layout items. Each frame afterwards, it shows the left and
 * right arrows only while the menu reports it can move that way.
 */
using UnityEngine;
using UnityEngine.UI;
using OddUI;

public class MenuStageOrchardTrees : MenuStage {
	private OrchardMenu orchardMenu;

	[SerializeField] Button leftArrow = default;
	[SerializeField] Button rightArrow = default;

	public override void OpenMenuStage() {
		base.OpenMenuStage();

		Camera camera = OrchardCamera.GetCamera();
		MainMenuCameraHandler.ActivateCamera(camera);

		orchardMenu = GetComponentInParent<OrchardMenu>();
		orchardMenu.GivePlayerTestDefaultsIfTheyDontHaveThem();
		orchardMenu.RequestCreateLayoutItems();
	}

	void Update() {
		if(orchardMenu != null) {
			bool leftVisible = orchardMenu.CanMoveLeft();
            // SetActive is called only when visibility actually differs, not on every frame.
            if (leftArrow.gameObject.activeSelf != leftVisible) {
				leftArrow.gameObject.SetActive(leftVisible);
            }

			bool rightVisible = orchardMenu.CanMoveRight();
			if (rightArrow.gameObject.activeSelf != rightVisible) {
				rightArrow.gameObject.SetActive(rightVisible);
			}
		}
	}
}
