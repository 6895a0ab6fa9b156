/*
 * Handles the Escape key, which Android sends for the back button. Registered listeners take each
 * release first; with none, the main menu alone opens an exit prompt, and other menu states step
 * back.
 */
using UnityEngine;

public class AndroidBackButtonHandler : MonoBehaviour
{
	public delegate void Callback();
	/// <summary>
	/// Static, so listeners are shared across instances; every subscriber runs on each release.
	/// </summary>
	static Callback OnPressed;

	TwoStepSystem twoStep;

	bool wasPaused = false;

	public static void AddListener(Callback callback) {
		OnPressed += callback;
	}

	public static void RemoveListener(Callback callback) {
		if (OnPressed != null) {
			OnPressed -= callback;
		}
	}

	static string DebugInvocationList() {
		string nameList = string.Empty;
		
		if (OnPressed != null) {
			System.Delegate[] arr = OnPressed.GetInvocationList();

			foreach (var sub in arr) {
				nameList = nameList + sub.Method.Name + ", ";
			}
		}
		return nameList;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Input.GetKeyUp(KeyCode.Escape) == true) 
		{
			if(OnPressed != null){
				OnPressed();
			} else {
                if (UIHandler.IsOnlyOpenMenu_MainMenu())
                {
                    // The prompt opens only while no prompt is stored.
                    if (twoStep == null)
                    {
                        // Remembered so cancelling unpauses only a pause this prompt added.
                        wasPaused = (TimescaleManager.IsPaused());
                        if (!wasPaused)
                        {
                            TimescaleManager.Pause();
                        }
                        // Confirm quits the app; cancel goes to TwoStepCancelled.
                        twoStep = TwoStepSystemHandler.OpenTwoStepPrompt_Basic("Verifications/ExitApp", null, TwoStepConfirmed, TwoStepCancelled);
                    }
                }
                else
                {
                    UIHandler.BackArrowClicked();
                }
            }
        }
	}

	void TwoStepConfirmed()
	{
		Application.Quit ();
	}

	void TwoStepCancelled()
	{
		if (!wasPaused) {
			TimescaleManager.UnPause ();
		}
	}

}
