/*
 * Static entry point that runs one tutorial at a time. A TutorialSet asset is loaded from
 * Resources on first use and cached. Each Begin method checks that its prefab exists and that no
 * tutorial is running, then instantiates the prefab and calls Begin on it.
 * Tutorial.TutorialComplete calls DestroyCurrentTutorial, which frees the slot for the next
 * tutorial.
 */
using UnityEngine;

public class TutorialHandler : MonoBehaviour
{
	private static TutorialSet tutorialSet;

	private static Tutorial currentTutorial;

	/// <summary>
	/// Returns false with an error when the asset cannot be loaded, and later calls try the load
	/// again.
	/// </summary>
	private static bool Init()
	{
		if (tutorialSet == null)
		{
			TutorialSet tutorialSet = Resources.Load<TutorialSet>("Tutorial Set/DefaultTutorialSet");
			if (tutorialSet != null)
			{
				TutorialHandler.tutorialSet = tutorialSet;
				return true;
			}
			Debug.LogError("Cannot load the TutorialSet!  Tutorials will not work.");
			return false;
		}
		return true;
	}

	public static bool IsInTutorial()
	{
		// Unity's implicit bool conversion gives false for null and for a destroyed object.
		return currentTutorial;
	}

	public static void DestroyCurrentTutorial()
	{
		// Destroy takes effect at the end of the frame; clearing the reference now lets
		// IsInTutorial report false and a new tutorial start at once. currentTutorial must not be
		// null here.
		Object.Destroy(currentTutorial.gameObject);
		currentTutorial = null;
	}

	public static void BeginTutorial_Introduction()
	{
		if (!Init())
		{
			return;
		}
		if (tutorialSet.GetIntroductionPrefab() == null)
		{
			Debug.LogError("No Introduction Prefab in the Tutorial Set!  Aborting beginning the Introduction Tutorial.");
		}
		else if (currentTutorial != null)
		{
			Debug.LogWarning("Cannot start tutorial when tutorial is already running: " + currentTutorial.name);
		}
		else
		{
			currentTutorial = Object.Instantiate(tutorialSet.GetIntroductionPrefab());
			currentTutorial.Begin();
		}
	}

	public static void BeginTutorial_TreePicking()
	{
		if (!Init())
		{
			return;
		}
		if (tutorialSet.GetTreePickingPrefab() == null)
		{
			Debug.LogError("No Tree Picking Prefab in the Tutorial Set!  Aborting beginning the Tutorial.");
		}
		else if (currentTutorial != null)
		{
			Debug.LogWarning("Cannot start tutorial when tutorial is already running: " + currentTutorial.name);
		}
		else
		{
			currentTutorial = Object.Instantiate(tutorialSet.GetTreePickingPrefab());
			currentTutorial.Begin();
		}
	}

	public static void BeginTutorial_MarketIntro()
	{
		if (!Init())
		{
			return;
		}
		if (tutorialSet.GetMarketIntroPrefab() == null)
		{
			Debug.LogError("No Tree Picking Prefab in the Tutorial Set!  Aborting beginning the Tutorial.");
		}
		else if (currentTutorial != null)
		{
			Debug.LogWarning("Cannot start tutorial when tutorial is already running: " + currentTutorial.name);
		}
		else
		{
			currentTutorial = Object.Instantiate(tutorialSet.GetMarketIntroPrefab());
			currentTutorial.Begin();
		}
	}

	public static void BeginTutorial_MarketBoosting()
	{
		if (!Init())
		{
			return;
		}
		if (tutorialSet.GetMarketBoostingPrefab() == null)
		{
			Debug.LogError("No Tree Picking Prefab in the Tutorial Set!  Aborting beginning the Tutorial.");
		}
		else if (currentTutorial != null)
		{
			Debug.LogWarning("Cannot start tutorial when tutorial is already running: " + currentTutorial.name);
		}
		else
		{
			currentTutorial = Object.Instantiate(tutorialSet.GetMarketBoostingPrefab());
			currentTutorial.Begin();
		}
	}
}
