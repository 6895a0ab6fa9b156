// Stand-in for the EasyMobile plugin (privacy): the EEA region check and the consent dialog, which stays open until a test presses a button.
// Test-facing: Privacy.RegionStatusForTest (default NotInEEA; the answer IsInEEARegion gives on the next frame),
// ConsentDialog.Current (the dialog on screen, null if none), ConsentDialog.PressButton(buttonId) (closes it and fires Completed).
using System;
using System.Collections.Generic;
using UnityEngine;
using EasyMobile.Internal;

namespace EasyMobile
{
    public enum EEARegionStatus
    {
        Unknown,
        InEEA,
        NotInEEA
    }

    public static class Privacy
    {
        public static EEARegionStatus RegionStatusForTest = EEARegionStatus.NotInEEA;

        public static void IsInEEARegion(Action<EEARegionStatus> callback)
        {
            EEARegionStatus status = RegionStatusForTest;
            RuntimeHelper.RunOnNextFrame(() => callback(status));
        }
    }

    public class ConsentDialog
    {
        public static ConsentDialog Current { get; internal set; }

        private readonly List<Button> buttons = new List<Button>();

        public event Action<ConsentDialog, CompletedResults> Completed;

        public string Title { get; set; }

        // The text is not kept: nothing reads it.
        public void AppendText(string text)
        {
        }

        public void AppendButton(Button button)
        {
            buttons.Add(button);
        }

        /// <summary>Puts the dialog on screen; ignored while another consent dialog is showing.</summary>
        public void Show(bool isDismissible)
        {
            if (Current != null)
            {
                Debug.LogWarning("EasyMobile: another consent dialog is already showing");
                return;
            }
            Current = this;
            Debug.Log("EasyMobile: consent dialog shown: " + Title);
        }

        /// <summary>Test-facing: presses a button of the showing dialog; false if not showing or no such button.</summary>
        public bool PressButton(string buttonId)
        {
            if (Current != this || buttons.Find(b => b.Id == buttonId) == null)
            {
                Debug.LogWarning("EasyMobile: cannot press consent button " + buttonId);
                return false;
            }
            Current = null;
            Debug.Log("EasyMobile: consent dialog button " + buttonId + " pressed");
            if (Completed != null)
            {
                Completed(this, new CompletedResults { buttonId = buttonId });
            }
            return true;
        }

        public class Button
        {
            public Button(string id)
            {
                Id = id;
            }

            public string Id { get; private set; }
            public string Title { get; set; }
            public Color TitleColor { get; set; }
            public Color BodyColor { get; set; }
        }

        public class CompletedResults
        {
            public string buttonId;
        }
    }
}
