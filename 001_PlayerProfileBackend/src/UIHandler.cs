using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene-wide access point for the game's menus. Menu references and the open-menu stack are
/// static, so they are shared by every copy of this component and outlive any one of them.
/// </summary>
public class UIHandler : MonoBehaviour
{
    #region FIELDS

    /// <summary> Reference to the single instance of this object. </summary>
    private static UIHandler instance;
	
	
	
	#region PREFAB_NAMES

	/// <summary> Name of the Main Menu prefab. </summary>
	private const string MAIN_MENU_PREFAB_NAME = "Canvas - Main Menu";

    /// <summary> Name of the Orchard Menu prefab. </summary>
    private const string ORCHARD_MENU_PREFAB_NAME = "Canvas - Orchard Menu";

    /// <summary> Name of the Cannon Menu prefab. </summary>
    private const string CANNON_MENU_PREFAB_NAME = "Canvas - Cannon Menu";

    /// <summary> Name of the Fruitodex Menu prefab. </summary>
    private const string FRUITODEX_MENU_PREFAB_NAME = "Canvas - Fruitodex";

    /// <summary> Name of the Garage Menu prefab. </summary>
    private const string GARAGE_MENU_PREFAB_NAME = "Canvas - Garage";

    /// <summary> Name of the Settings Menu prefab. </summary>
    private const string SETTINGS_MENU_PREFAB_NAME = "Canvas - Settings Menu";
	
	/// <summary> Name of the Tree Store Menu prefab. </summary>
	private const string TREE_STORE_MENU_PREFAB_NAME = "Canvas - Tree Store Menu";
	
    /// <summary> Name of the Dog House Menu prefab. </summary>
    private const string DOG_HOUSE_MENU_PREFAB_NAME = "Canvas - Dog House Menu";
    
	/// <summary> Name of the challenge update menu prefab. </summary>
    private const string CHALLENGE_UPDATE_MENU_PREFAB_NAME = "Canvas - Challenge Update";
	
	/// <summary> Name of the PremiumStore Menu prefab. </summary>
    private const string PREMIUM_STORE_MENU_PREFAB_NAME = "Canvas - Premium Store";

    /// <summary> Name of the Leaderboard Menu prefab. </summary>
    private const string LEADERBOARD_MENU_PREFAB_NAME = "Canvas - Leaderboard";

    #endregion
	
	#region MENU_REFERENCES
	
	/// <summary> Reference to the single instance of the main menu along with all the gameplay buttons. </summary>
	private static MainMenu mainMenu;

    /// <summary> Reference to the single instance of the orchard menu. </summary>
    private static OrchardMenu orchardMenu;

    /// <summary> Reference to the single instance of the cannon menu. </summary>
    private static CannonMenu cannonMenu;

    /// <summary> Reference to the single instance of the fruitodex menu. </summary>
    private static FruitodexMenu fruitodexMenu;

    /// <summary> Reference to the single instance of the garage menu. </summary>
    private static GarageMenu garageMenu;

    /// <summary> Reference to the single instance of the settings menu. </summary>
    private static SettingsMenu settingsMenu;
	
	/// <summary> Reference to single instance of the tree store menu. </summary>
	private static TreeStoreMenu treeStoreMenu;
	
    /// <summary> Reference to the single instance of the dog house menu. </summary>
    private static DogHouseMenu dogHouseMenu;
    
	/// <summary> Reference to the single instance of the challenge update menu. </summary>
    private static UI_ChallengeUpdateMenu challengeUpdateMenu;

    /// <summary> Reference to the single instance of the PremiumStore menu. </summary>
    private static PremiumStoreMenu premiumStoreMenu;

    /// <summary> Reference to the single instance of the leaderboard menu. </summary>
    private static LeaderboardMenu leaderboardMenu;

    #endregion
    
    /// <summary> A stack containing any open menus, used for pressing the back arrow. </summary>
    private static Stack<Menu> openMenus = new Stack<Menu>();

	#endregion // END FIELDS

	#region UNITY_METHODS

	private void Awake()
    {
        // A second copy destroys its own GameObject, not just this component, so anything else
        // attached to that object goes with it.
        if (instance != null && instance != this) 
        {
            Destroy(this.gameObject);
        }
        else
        {
            instance = this;
        }
    }

    #endregion

    #region STATIC_METHODS

    /// <summary> Informs whatever menu is currently open that the back arrow was clicked. </summary>
    public static void BackArrowClicked()
    {
        // With no menu open, the back arrow does nothing.
        if (openMenus.Count <= 0) 
        {
            return;
        }

        // Peek, not Pop: the menu stays on the stack here. Removing it is left to
        // PopCurrentlyOpenMenu.
        Menu targetMenu = openMenus.Peek();
        
        //Since not all menus have a back arrow this is needed to ensure the right action is taken.
        if (targetMenu.IsOpen()) 
        {
            targetMenu.GoBack();
        }
    }

    /// <summary> Gets the currently open menu. Returns null if no menu is open. </summary>
    public static Menu CurrentlyOpenMenu()
    {
        if(openMenus.Count > 0)
        {
            return openMenus.Peek();
        }

        return null;
    }

    /// <summary> Returns true if any menu is open. Returns false otherwise. </summary>
    public static bool IsAMenuOpen()
    {
        return (openMenus.Count > 0);
    }

    /// <summary> Pops the currently open menu off the menu stack. </summary>
    public static void PopCurrentlyOpenMenu()
    {
        // Popping an empty stack would throw InvalidOperationException, so that case only logs a
        // warning.
        if(openMenus.Count > 0)
        {
            openMenus.Pop();
        }
        else
        {
            Debug.LogWarning("UIHandler: There are no currently open menus!");
        }
    }

    /// <summary> Returns the number of currently open menus. </summary>
    public static int NumberOfOpenMenus()
    {
        return openMenus.Count;
    }

    /// <summary> Finds the main menu or creates a new one if none is found and returns it. </summary>
    public static MainMenu GetMainMenu()
    {
        // The cached reference is reused while it is set. Unity's null check also treats a
        // destroyed menu as null, so a destroyed menu is found or created again on the next call.
        if (mainMenu == null)
        {
			//Do not remove this, it is an expensive call but needed to find any scene instances that were created when not playing in editor.
            mainMenu = MonoBehaviour.FindObjectOfType<MainMenu>(); 
            // Order of lookup: cached field, then any instance already in the scene, then a new
            // copy of the prefab. If the prefab is missing or lacks the component, the result
            // stays null and an error is logged.
            if (mainMenu == null)
            {
    			GameObject menuPrefab = AssetLoader.GetUIMenuPrefab(MAIN_MENU_PREFAB_NAME);
    			if (menuPrefab)
    			{
    				mainMenu = GameObject.Instantiate<GameObject>(menuPrefab).GetComponent<MainMenu>();
    			}
            }
        }
        if (mainMenu == null) 
        {
            Debug.LogError("Failed to create Main Menu!");
        }
        return mainMenu;
    }
	
	/// <summary> Opens the Main/Pause Menu and pushes it onto the open menu stack. </summary>
	public static void OpenMenu_MainMenu()
    {
        // The result of GetMainMenu is used without a null check, so a failed load throws a
        // NullReferenceException here.
        mainMenu = GetMainMenu();
        mainMenu.OpenMenu();
        
        // The menu is pushed even if it was already on the stack. Opening it twice adds two
        // entries, and the back button needs two pops to clear them.
        openMenus.Push(mainMenu);
    }

    /// <summary> Returns true of the Main/Pause Menu is open. Returns false otherwise. </summary>
    public static bool IsMenuOpen_MainMenu()
    {
        if (mainMenu == null) 
        {
            return false;
        }

        return mainMenu.IsOpen();
    }

    /// <summary> Returns true if the Main Menu is the only open menu.</summary>
    public static bool IsOnlyOpenMenu_MainMenu()
    {
        // This is true only when exactly one menu is on the stack and the main menu reports itself
        // open. It does not check which menu that stack entry is.
        return (NumberOfOpenMenus() == 1 && IsMenuOpen_MainMenu());
    }

    /// <summary> Finds the orchard menu or creates a new one if none is found and returns it. </summary>
    public static OrchardMenu GetOrchardMenu()
    {
        if(orchardMenu == null)
        {
            // DO NOT REMOVE FindObjectOfType: it must be there to be able to find any scene instances that
            // were created when not playing in editor (very fast doesn't cause any frame drops on mobile)
			orchardMenu = MonoBehaviour.FindObjectOfType<OrchardMenu>();
            if(orchardMenu == null)
            {
				GameObject menuPrefab = AssetLoader.GetUIMenuPrefab(ORCHARD_MENU_PREFAB_NAME);
				if (menuPrefab)
				{
					orchardMenu = GameObject.Instantiate<GameObject>(menuPrefab).GetComponent<OrchardMenu>();
				}
            }
        }

        if(orchardMenu == null)
        {
            Debug.LogError("Failed to create an OrchardMenu!");
        }

        return orchardMenu;
    }

    /// <summary> Opens the orchard menu and pushes it onto the open menu stack. </summary>
    public static void OpenMenu_OrchardMenu()
    {
        // This call creates the main menu if it does not exist yet, just so it can be closed.
        mainMenu = GetMainMenu();

        // If the main menu is open it must be closed before opening the orchard menu.
        if(mainMenu.IsOpen())
        {
            mainMenu.CloseMenu();
        }

        orchardMenu = GetOrchardMenu();
        orchardMenu.OpenMenu();

        openMenus.Push(orchardMenu);
    }

    /// <summary> Returns true if the orchard menu is open. Returns false otherwise. </summary>
    public static bool IsMenuOpen_OrchardMenu()
    {
        if(orchardMenu == null)
        {
            return false;
        }

        return orchardMenu.IsOpen();
    }

    /// <summary> Returns true if the orchard menu object has a value other than null. Returns false otherwise. </summary>
    public static bool IsThere_OrchardMenu()
    {
        return (orchardMenu != null);
    }

    /// <summary> Finds the cannon upgrade menu or creates a new one if none is found and returns it. </summary>
    public static CannonMenu GetCannonMenu()
    {
        if(cannonMenu == null)
        {
            // DO NOT REMOVE FindObjectOfType: it must be there to be able to find any scene instances that
            // were created when not playing in editor (very fast doesn't cause any frame drops on mobile)
			cannonMenu = MonoBehaviour.FindObjectOfType<CannonMenu>();
            if(cannonMenu == null)
            {
				GameObject menuPrefab = AssetLoader.GetUIMenuPrefab(CANNON_MENU_PREFAB_NAME);
				if (menuPrefab)
				{
					cannonMenu = GameObject.Instantiate<GameObject>(menuPrefab).GetComponent<CannonMenu>();
				}
            }
        }

        if(cannonMenu == null)
        {
            Debug.LogError("Failed to create a CannonMenu!");
        }

        return cannonMenu;
    }

    /// <summary> Opens the cannon upgrade menu and pushes it onto the open menu stack. </summary>
    public static void OpenMenu_CannonMenu()
    { 
        // Unlike the other Open methods, this one closes the main menu only if it already exists
        // and never creates it.
        if(mainMenu != null && mainMenu.IsOpen())
        {
            mainMenu.CloseMenu();
        }

        cannonMenu = GetCannonMenu();
        cannonMenu.OpenMenu();

        openMenus.Push(cannonMenu);
    }

    /// <summary> Finds the fruitodex menu or creates a new one if none is found and returns it. </summary>
    public static FruitodexMenu GetFruitodexMenu()
    {
        if(fruitodexMenu == null)
        {
            // DO NOT REMOVE FindObjectOfType: it must be there to be able to find any scene instances that
            // were created when not playing in editor (very fast doesn't cause any frame drops on mobile)
			fruitodexMenu = MonoBehaviour.FindObjectOfType<FruitodexMenu>();
            if(fruitodexMenu == null)
            {
				GameObject menuPrefab = AssetLoader.GetUIMenuPrefab(FRUITODEX_MENU_PREFAB_NAME);
				if (menuPrefab)
				{
					fruitodexMenu = GameObject.Instantiate<GameObject>(menuPrefab).GetComponent<FruitodexMenu>();
				}
            }
        }

        if(fruitodexMenu == null)
        {
            Debug.LogError("Failed to create a Fruitodex Menu!");
        }

        return fruitodexMenu;
    }

    /// <summary> Opens the fruitodex menu and pushes it onto the open menu stack. </summary>
    public static void OpenMenu_Fruitodex()
    {
        mainMenu = GetMainMenu();

        // It must be closed before opening the fruitodex menu.
        if(mainMenu.IsOpen())
        {
            mainMenu.CloseMenu();
        }

        // The return value is not used. The static field is set inside GetFruitodexMenu, and that
        // field is what the next line reads.
        GetFruitodexMenu();
        fruitodexMenu.OpenMenu();

        openMenus.Push(fruitodexMenu);
    }

    /// <summary> Finds the garage menu or creates a new one if none is found and returns it. </summary>
    public static GarageMenu GetGarageMenu()
    {
        if(garageMenu == null)
        {
            // DO NOT REMOVE FindObjectOfType: it must be there to be able to find any scene instances that
            // were created when not playing in editor (very fast doesn't cause any frame drops on mobile)
			garageMenu = MonoBehaviour.FindObjectOfType<GarageMenu>();
            if(garageMenu == null)
            {
				GameObject menuPrefab = AssetLoader.GetUIMenuPrefab(GARAGE_MENU_PREFAB_NAME);
				if (menuPrefab)
				{
					garageMenu = GameObject.Instantiate<GameObject>(menuPrefab).GetComponent<GarageMenu>();
				}
            }
        }

        if(garageMenu == null)
        {
            Debug.LogError("Failed to create a Garage Menu!");
        }

        return garageMenu;
    }

    /// <summary> Opens the garage menu and pushes it onto the open menu stack. </summary>
    public static void OpenMenu_Garage()
    {
        mainMenu = GetMainMenu();

        // It must be closed before opening the garage menu.
        if(mainMenu.IsOpen())
        {
            mainMenu.CloseMenu();
        }

        // Relies on GetGarageMenu setting the static field, just as the Fruitodex path does.
        GetGarageMenu();
        garageMenu.OpenMenu();

        openMenus.Push(garageMenu);
    }

    /// <summary> Finds the settings menu or creates a new one if none is found and returns it. </summary>
    public static SettingsMenu GetSettingsMenu()
    {
        if(settingsMenu == null)
        {
            // DO NOT REMOVE FindObjectOfType: it must be there to be able to find any scene instances that
            // were created when not playing in editor (very fast doesn't cause any frame drops on mobile)
			settingsMenu = MonoBehaviour.FindObjectOfType<SettingsMenu>();
            if(settingsMenu == null)
            {
				GameObject menuPrefab = AssetLoader.GetUIMenuPrefab(SETTINGS_MENU_PREFAB_NAME);
				if (menuPrefab)
				{
					settingsMenu = GameObject.Instantiate<GameObject>(menuPrefab).GetComponent<SettingsMenu>();
				}
            }
        }

        if(settingsMenu == null)
        {
            Debug.LogError("Failed to create a SettingsMenu!");
        }

        return settingsMenu;
    }

    /// <summary> Opens the settings menu and pushes it onto the open menu stack. </summary>
    public static void OpenMenu_SettingsMenu()
    {
        // The settings menu opens on top of whatever is showing; the main menu is left as it is.
        settingsMenu = GetSettingsMenu();
        settingsMenu.OpenMenu();

        openMenus.Push(settingsMenu);
    }

    /// <summary> Returns true if the settings menu is open. Returns false otherwise. </summary>
    public static bool IsMenuOpen_SettingsMenu()
    {
        if(settingsMenu == null)
        {
            return false;
        }
        
        return settingsMenu.IsOpen();
    }
	
	/// <summary> Returns the single instance of the the tree store menu making a new one if needed. </summary>
	public static TreeStoreMenu GetTreeStoreMenu()
	{
		if (treeStoreMenu == null)
		{
			// Same lookup order as the other menus: cached field, then the scene, then the prefab.
			treeStoreMenu = MonoBehaviour.FindObjectOfType<TreeStoreMenu>();
			if (treeStoreMenu == null)
			{
				GameObject menuPrefab = AssetLoader.GetUIMenuPrefab(TREE_STORE_MENU_PREFAB_NAME);
				if (menuPrefab)
				{
					treeStoreMenu = GameObject.Instantiate<GameObject>(menuPrefab).GetComponent<TreeStoreMenu>();
				}
			}
		}
		if (treeStoreMenu == null)
		{
			Debug.LogError("Failed to create a TreeStoreMenu!");
		}
		return treeStoreMenu;
	}
	
	/// <summary> Opens the the tree store menu and pushes it onto the open menu stack. </summary>
	public static void OpenMenu_TreeStoreMenu(int treeSlotIndex, bool replacing)
	{
        treeStoreMenu = GetTreeStoreMenu();
		// Setup runs before OpenMenu, so the menu has its slot index and replace flag when it
		// opens.
		treeStoreMenu.Setup(treeSlotIndex, replacing);
        treeStoreMenu.OpenMenu();
        openMenus.Push(treeStoreMenu);
	}

    /// <summary> Finds the dog house menu or creates a new one if none is found and returns it. </summary>
    public static DogHouseMenu GetDogHouseMenu()
    {
        if(dogHouseMenu == null)
        {
            // DO NOT REMOVE FindObjectOfType: it must be there to be able to find any scene instances that
            // were created when not playing in editor (very fast doesn't cause any frame drops on mobile)
			dogHouseMenu = MonoBehaviour.FindObjectOfType<DogHouseMenu>();
            if(dogHouseMenu == null)
            {
				GameObject menuPrefab = AssetLoader.GetUIMenuPrefab(DOG_HOUSE_MENU_PREFAB_NAME);
				if (menuPrefab)
				{
					dogHouseMenu = GameObject.Instantiate<GameObject>(menuPrefab).GetComponent<DogHouseMenu>();
				}
            }
        }

        if(dogHouseMenu == null)
        {
            Debug.LogError("Failed to create a DogHouseMenu!");
        }

        return dogHouseMenu;
    }

    /// <summary> Opens the dog house menu and pushes it onto the open menu stack. </summary>
    public static void OpenMenu_DogHouseMenu()
    { 
        mainMenu = GetMainMenu();

        // If the main menu is open it must be closed before opening the dog house menu.
        if(mainMenu.IsOpen())
        {
            mainMenu.CloseMenu();
        }

        dogHouseMenu = GetDogHouseMenu();
        dogHouseMenu.OpenMenu();

        openMenus.Push(dogHouseMenu);
    }

    /// <summary> Returns true if the dog house menu is open. Returns false otherwise. </summary>
    public static bool IsMenuOpen_DogHouse()
    {
        if(dogHouseMenu == null)
        {
            return false;
        }

        return dogHouseMenu.IsOpen();
    }
    
	/// <summary> Returns the single instance of the the challenge update menu making a new one if needed. </summary>
	public static UI_ChallengeUpdateMenu GetChallengeUpdateMenu()
	{
		if (challengeUpdateMenu == null)
		{
			challengeUpdateMenu = MonoBehaviour.FindObjectOfType<UI_ChallengeUpdateMenu>();
			if (challengeUpdateMenu == null)
			{
				GameObject menuPrefab = AssetLoader.GetUIMenuPrefab(CHALLENGE_UPDATE_MENU_PREFAB_NAME);
				if (menuPrefab)
				{
					challengeUpdateMenu = GameObject.Instantiate<GameObject>(menuPrefab).GetComponent<UI_ChallengeUpdateMenu>();
				}
			}
		}
		if (challengeUpdateMenu == null)
		{
			Debug.LogError("Failed to create a ChallengeUpdateMenu!");
		}
		return challengeUpdateMenu;
	}
	
	/// <summary> Opens the the challenge update menu and pushes it onto the open menu stack. </summary>
	public static void OpenMenu_ChallengeUpdateMenu()
	{
        // Opens on top of whatever is showing, without closing the main menu.
        challengeUpdateMenu = GetChallengeUpdateMenu();
        challengeUpdateMenu.OpenMenu();
        openMenus.Push(challengeUpdateMenu);
	}

    /// <summary> Returns true if the challenge update menu is open. Returns false otherwise. </summary>
    public static bool IsMenuOpen_ChallengeUpdateMenu()
    {
        if(challengeUpdateMenu == null)
        {
            return false;
        }

        return challengeUpdateMenu.IsOpen();
    }

    /// <summary> Returns the single instance of the PremiumStore menu making a new one if needed. </summary>
    public static PremiumStoreMenu GetPremiumStoreMenu()
    {
        if(premiumStoreMenu == null)
        {
            premiumStoreMenu = MonoBehaviour.FindObjectOfType<PremiumStoreMenu>();
            if(premiumStoreMenu == null)
            {
                GameObject menuPrefab = AssetLoader.GetUIMenuPrefab(PREMIUM_STORE_MENU_PREFAB_NAME);
                if(menuPrefab)
                {
                    premiumStoreMenu = GameObject.Instantiate<GameObject>(menuPrefab).GetComponent<PremiumStoreMenu>();
                }
            }
        }
        if(premiumStoreMenu == null)
        {
            Debug.LogError("Failed to create a PremiumStoreMenu!");
        }
        return premiumStoreMenu;
    }

    /// <summary> Opens the PremiumStore menu and pushes it onto the open menu stack. </summary>
    public static void OpenMenu_PremiumStoreMenu()
    {
        // Opens over the current menus; the main menu is not closed.
        premiumStoreMenu = GetPremiumStoreMenu();
        premiumStoreMenu.OpenMenu();
        openMenus.Push(premiumStoreMenu);
    }

    /// <summary> Returns true if the PremiumStore menu is open. Returns false otherwise. </summary>
    public static bool IsMenuOpen_PremiumStoreMenu()
    {
        if(premiumStoreMenu == null)
        {
            return false;
        }

        return premiumStoreMenu.IsOpen();
    }

    /// <summary> Finds the Leaderboard menu or creates a new one if none is found and returns it. </summary>
    public static LeaderboardMenu GetLeaderboardMenu()
    {
        if(leaderboardMenu == null)
        {
            leaderboardMenu = MonoBehaviour.FindObjectOfType<LeaderboardMenu>();
            if(leaderboardMenu == null)
            {
                GameObject menuPrefab = AssetLoader.GetUIMenuPrefab(LEADERBOARD_MENU_PREFAB_NAME);
                if(menuPrefab)
                {
                    leaderboardMenu = GameObject.Instantiate<GameObject>(menuPrefab).GetComponent<LeaderboardMenu>();
                }
            }
        }
        if(leaderboardMenu == null)
        {
            Debug.LogError("Failed to create a LeaderboardMenu!");
        }

        return leaderboardMenu;
    }

    /// <summary> Opens the Leaderboard menu and pushes it onto the open menu stack. </summary>
    public static void OpenMenu_LeaderboardMenu()
    {
        // Opens over the current menus; the main menu is not closed.
        leaderboardMenu = GetLeaderboardMenu();

        leaderboardMenu.OpenMenu();

        openMenus.Push(leaderboardMenu);
    }

    #endregion // END STATIC_METHODS

}
