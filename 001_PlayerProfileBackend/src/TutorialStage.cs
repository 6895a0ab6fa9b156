/*
 * One step of a Tutorial. OpenStage finds the parent Tutorial, records its own index there,
 * optionally pauses, activates its root (rootOverride or itself), fires OnStageOpen and turns on
 * the tutorial's raycast blocker for one real-time second. CloseStage can play an outro for half a
 * second before unpausing and hiding the root and the blocker. The delayed overloads run their
 * coroutines on the parent Tutorial.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class TutorialStage : MonoBehaviour
{
	[SerializeField]
	private GameObject rootOverride;

	protected Tutorial tutorial;

	[SerializeField]
	private bool pauseOnOpen;

	[SerializeField]
	private bool unPauseOnClose;

	[SerializeField]
	private UnityEvent OnStageOpen;

	[SerializeField]
	private SoundEffect backButtonSound;

	[SerializeField]
	private GameObject raycastBlocker;

	private Animator m_Animator;

	[SerializeField]
	private bool playIntroAnim = true;

	[SerializeField]
	private bool playOutroAnim = true;

	[SerializeField]
	private bool playAudioOnThisStage = true;

	private GameObject root
	{
		get
		{
			if (rootOverride != null)
			{
				return rootOverride;
			}
			return base.gameObject;
		}
	}

	public virtual void OpenStage()
	{
		m_Animator = GetComponent<Animator>();
		tutorial = GetComponentInParent<Tutorial>();
		if (tutorial != null)
		{
			int indexOfStage = tutorial.GetIndexOfStage(this);
			// A stage missing from the tutorial's list aborts before pausing or activating
			// anything.
			if (indexOfStage > -1)
			{
				tutorial.SetStageIndex(indexOfStage);
				if (pauseOnOpen)
				{
					TimescaleManager.Pause();
				}
				if (!root.activeSelf)
				{
					root.SetActive(true);
				}
				if (OnStageOpen != null)
				{
					OnStageOpen.Invoke();
				}
			}
			else
			{
				Debug.LogError("Recieved an invalid index!  Aborting OpenStage().", base.gameObject);
				return;
			}
			if (m_Animator && !playIntroAnim)
			{
				m_Animator.SetTrigger("SkipIntro");
			}
		}
		else
		{
			Debug.LogError("Could not find my parent Tutorial.  Aborting OpenStage().", base.gameObject);
			return;
		}
		raycastBlocker = tutorial.GetRaycastBlocker();
		StartCoroutine(InputBlocker());
	}

	public void OpenStage(float delay)
	{
		// The coroutine runs on the parent Tutorial because the stage's own GameObject may be
		// inactive, and an inactive object cannot start coroutines.
		GetComponentInParent<Tutorial>().StartCoroutine(OpenStageDelay(delay));
	}

	private IEnumerator OpenStageDelay(float delay)
	{
		yield return new WaitForSecondsRealtime(delay);
		OpenStage();
	}

	private IEnumerator InputBlocker()
	{
		if (raycastBlocker != null)
		{
			raycastBlocker.SetActive(true);
			// Realtime waits ignore Time.timeScale, so this wait still elapses at a time scale of
			// zero.
			yield return new WaitForSecondsRealtime(1f);
			raycastBlocker.SetActive(false);
		}
		else
		{
			Debug.LogError("No raycast blocker!");
		}
	}

	public virtual void CloseStage()
	{
		if (m_Animator && playOutroAnim)
		{
			m_Animator.SetTrigger("FinishedTutorial");
			if (backButtonSound != null)
			{
				AudioManager.PlaySound(backButtonSound);
			}
			StartCoroutine(WaitForOutroAnim());
			return;
		}
		if (backButtonSound != null)
		{
			AudioManager.PlaySound(backButtonSound);
		}
		FinishCloseStage();
	}

	private IEnumerator WaitForOutroAnim()
	{
		// Gives the outro trigger half a real-time second to play before the root is hidden.
		yield return new WaitForSecondsRealtime(0.5f);
		FinishCloseStage();
	}

	private void FinishCloseStage()
	{
		if (unPauseOnClose)
		{
			TimescaleManager.UnPause();
		}
		if (root.activeSelf)
		{
			root.SetActive(false);
		}
		// Also hides the blocker in case the stage closes within its one-second window.
		if (raycastBlocker != null)
		{
			raycastBlocker.SetActive(false);
		}
	}

	public void CloseStage(float delay)
	{
		GetComponentInParent<Tutorial>().StartCoroutine(CloseStageDelay(delay));
	}

	private IEnumerator CloseStageDelay(float delay)
	{
		yield return new WaitForSecondsRealtime(delay);
		CloseStage();
	}
}
