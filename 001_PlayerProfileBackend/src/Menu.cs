using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base menu holding stages; the first stage opened counts as the menu opening.
/// </summary>
public class Menu : MonoBehaviour
{
	[SerializeField] protected MenuStage firstStage = default;
	protected MenuStage[] stages;

    public delegate void MenuOpenStateChange(bool state);
    public event MenuOpenStateChange OnMenuOpenStateChange;

	// Caches all of the MenuState children for future references
    protected virtual void Awake() {
		// Includes inactive children so hidden stages are cached too; GoBack treats stages[0] as
		// the home stage.
		stages = GetComponentsInChildren<MenuStage>(true);
	}

    protected virtual void OnDestroy() {
        OnDestroyClose();
    }

    // Methods
    public virtual void OpenMenu() {
        // A menu counts as open while any of its stages is active in the hierarchy.
        if (IsOpen()) {
            Debug.LogWarning(gameObject.name + " is already open!", gameObject);
            return;
        }

        if (firstStage != null) {
            firstStage.OpenMenuStage();

            // The open-state event fires with true only; closing in this class never fires it.
            if (OnMenuOpenStateChange != null) {
                OnMenuOpenStateChange(true);
            }
        }

        else {
            Debug.LogError("There is no firstStage assigned to this Menu!", gameObject);
        }
    }

    public virtual void CloseMenu() {
		Menu currentlyOpenMenu = UIHandler.CurrentlyOpenMenu();
		
		// Safety against close menu being done twice
		if (currentlyOpenMenu != null && currentlyOpenMenu == this) {
			UIHandler.PopCurrentlyOpenMenu();

			foreach (MenuStage stage in stages) {
				stage.CloseMenuStage();
			}
		}
	}

	private void OnDestroyClose() {
		Menu currentlyOpenMenu = UIHandler.CurrentlyOpenMenu();

		if (currentlyOpenMenu != null && currentlyOpenMenu == this) {
			UIHandler.PopCurrentlyOpenMenu();
		}
	}

	public bool IsOpen()
	{
		bool isOpen = false;

		foreach (MenuStage stage in stages)
		{
			if (stage.gameObject.activeInHierarchy)
			{
				isOpen = true;
				break;
			}
		}

		return isOpen;
	}

	public virtual void GoBack()
	{

		if (stages.Length == 0)
		{
			Debug.LogError("Do not have any MenuStages, cannot GoBack()!", gameObject);
			return;
		}

		// Searches from the last stage backwards, and a stage returning true from OverrideGoBack
		// stops here.
		for(int i = stages.Length - 1; i >= 0; i--) {
			if (stages[i].IsOpen() == true && stages[i].OverrideGoBack() == false) 
			{
				// If open stage is first stage close this menu
				if (i == 0) {
					CloseMenu();
				}
				
				// Else reopen the first stage 
				else {
					// The first stage is opened before the current one closes, so the menu never
					// has zero active stages in between.
					stages[0].OpenMenuStage();
					stages[i].CloseMenuStage();
				}

				// Wait until we find one because that's how we determine where we are going back to
				break;
			}
		}
	}
}
