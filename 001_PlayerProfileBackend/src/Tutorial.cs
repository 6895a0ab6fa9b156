/*
 * Base for one tutorial. It owns an ordered list of stages and opens the first on Begin, blocking
 * profile saving until TutorialComplete records completion, re-enables saving, saves and asks
 * TutorialHandler to destroy it. Stages report their own index back through GetIndexOfStage and
 * SetStageIndex as they open.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tutorial : MonoBehaviour
{
	[SerializeField]
	private TutorialTypes tutorialType;

	[SerializeField]
	protected List<TutorialStage> Stages;

	private int stageIdx;

	[SerializeField]
	protected GameObject raycastBlocker;

	public virtual void Begin()
	{
		if (raycastBlocker)
		{
			// As last sibling the blocker is drawn above the other children and catches UI
			// raycasts first.
			raycastBlocker.transform.SetAsLastSibling();
		}
		stageIdx = 0;
		Stages[stageIdx].OpenStage();
		AnalyticsHandler.Tutorial_Start(tutorialType.ToString());
		PlayerProfileBackend.SavingHandler.RestrictSaving();
	}

	public virtual void TutorialComplete()
	{
		PlayerProfileHandler.GetTutorialCompletionProfile().TutorialComplete(tutorialType);
		// Saving is re-enabled before the save call so the completion flag gets written.
		PlayerProfileBackend.SavingHandler.LiftSavingRestriction();
		PlayerProfileHandler.SavePlayerProfile();
		AnalyticsHandler.Tutorial_Complete(tutorialType.ToString());
		TutorialHandler.DestroyCurrentTutorial();
	}

	/// <summary>
	/// This applies the debug completion flag first, so TutorialComplete saves it, before
	/// returning to MainMenu.
	/// </summary>
	public virtual void DebugTutorialComplete()
	{
		PlayerProfileHandler.GetTutorialCompletionProfile().DebugMakeTutorialComplete(tutorialType);
		TutorialComplete();
		SceneHandler.LoadScene("MainMenu");
	}

	public int GetIndexOfStage(TutorialStage stage)
	{
		int stageIndex = Stages.IndexOf(stage);
		if (stageIndex == -1)
		{
			Debug.LogWarning("There is no matching TutorialStage in this list.", base.gameObject);
			return stageIndex;
		}
		return stageIndex;
	}

	public void SetStageIndex(int index)
	{
		// An out-of-range index is ignored with a warning, and the current stage stays as it was.
		if (index >= 0 && index < Stages.Count)
		{
			stageIdx = index;
		}
		else
		{
			Debug.LogWarning("SetStageIndes( " + index + " ): index is invalid, aborted.", base.gameObject);
		}
	}

	public GameObject GetRaycastBlocker()
	{
		if (raycastBlocker != null)
		{
			return raycastBlocker;
		}
		return null;
	}
}
