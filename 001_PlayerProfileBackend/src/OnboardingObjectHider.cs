/*
 * Shows or hides a set of scene objects by whether one tutorial is complete, re-checked each time
 * the component is enabled, so the objects are active only once that tutorial is done.
 */
using UnityEngine;

public class OnboardingObjectHider : MonoBehaviour
{
	[SerializeField]
	private TutorialTypes tutorialToComplete;

	[SerializeField]
	private GameObject[] objectsToHideIfNotComplete;

	private void OnEnable()
	{
		UpdateObjectStates();
	}

	private void UpdateObjectStates()
	{
		bool isTutorialComplete = PlayerProfileHandler.GetTutorialCompletionProfile().IsTutorialComplete(tutorialToComplete);
		if (objectsToHideIfNotComplete.Length > 0)
		{
			for (int i = 0; i < objectsToHideIfNotComplete.Length; i++)
			{
				objectsToHideIfNotComplete[i].SetActive(isTutorialComplete);
			}
		}
	}
}
