using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace OddUI
{
    [System.Serializable]
    public class ToggleGroupEvent : UnityEvent<int> { }

    /// <summary>
    /// Keeps one toggle selected and raises OnSelectedIndexChanged with the new index when the
    /// selection moves.
    /// </summary>
    public class OddToggleGroup : MonoBehaviour
    {
        [SerializeField]
        private Toggle[] toggles;
        [SerializeField]
        private bool allowAllTogglesOff = false;

        public ToggleGroupEvent OnSelectedIndexChanged;

        private int activeToggleIndex;

        private void Awake()
        {
            // The first toggle starts selected. isOn is set before that toggle's listener is
            // added, so this setup raises no ToggleChanged.
            activeToggleIndex = 0;
            for (int i = 0; i < toggles.Length; i++)
            {
                if (activeToggleIndex == i)
                    toggles[i].isOn = true;
                else toggles[i].isOn = false;
                if (activeToggleIndex == i && !allowAllTogglesOff)
                    toggles[i].interactable = false;
                //Create a function delegate that allows up to pass the index of the toggle to the OnToggle Function.
                int newIndex = i;
                // The listener captures the copied newIndex. A for-loop variable is shared across
                // iterations, so capturing i would give every closure the same final value.
                toggles[i].onValueChanged.AddListener(
                delegate (bool value) {
                    ToggleChanged(newIndex, value);
                }
                );
            }
        }

        public void SetActiveToggleIndex(int newIndex)
        {
            // Only switches the toggle on. Its listener runs ToggleChanged, which turns the others
            // off and updates the index.
            if (newIndex < toggles.Length && newIndex >= 0)
                toggles[newIndex].isOn = true;
            else Debug.LogError("Invalid Toggle Index");
        }

        //Event that is fired when the toggle changed
        private void ToggleChanged(int index, bool newValue)
        {
            //Only need to run the code if the new value is on.
            if (newValue == true)
            {
                // Computed before activeToggleIndex is overwritten.
                bool isDifferent = index != activeToggleIndex;

                //Set the active index to the new selected toggle
                activeToggleIndex = index;
                //Loop through the other toggles and set them to false if they are still enabled
                for (int i = 0; i < toggles.Length; i++)
                {
                    if (i != activeToggleIndex)
                    {
                        if (toggles[i].isOn == true)
                        {
                            // Setting isOn to false re-enters ToggleChanged with false, which
                            // returns at once.
                            toggles[i].isOn = false;

                            // When all-off is not allowed, the selected toggle is made
                            // non-interactable so it cannot be clicked off, and toggles that were
                            // just switched off become clickable again.
                            if(!allowAllTogglesOff)
                                toggles[i].interactable = true;
                        }
                    }else if (!allowAllTogglesOff)
                        toggles[i].interactable = false;
                }

                // Fires only when the index actually changes, so selecting the current toggle
                // again raises nothing.
                if (isDifferent && OnSelectedIndexChanged != null)
                    OnSelectedIndexChanged.Invoke(activeToggleIndex);
            }
        }

        public int GetNumberOfToggles()
        {
            return toggles.Length;
        }

        public int GetActiveToggleIndex()
        {
            return activeToggleIndex;
        }
    }

}
