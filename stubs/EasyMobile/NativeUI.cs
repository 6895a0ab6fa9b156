// Stand-in for the EasyMobile plugin (native UI): alerts stay open until a test presses a button; toasts are logged.
// Test-facing: NativeUI.CurrentAlert (the alert on screen, null if none), AlertPopup.PressButton(index) (closes it and
// fires OnComplete with that index; 0 is the first button), NativeUI.LastToast (the last toast message).
using System;
using UnityEngine;

namespace EasyMobile
{
    public static class NativeUI
    {
        public static AlertPopup CurrentAlert { get; private set; }
        public static string LastToast { get; private set; }

        internal static void ResetState()
        {
            CurrentAlert = null;
            LastToast = null;
        }

        public static AlertPopup Alert(string title, string message)
        {
            return Alert(title, message, "OK");
        }

        /// <summary>Returns null, showing nothing, while another alert is open.</summary>
        public static AlertPopup Alert(string title, string message, string button)
        {
            if (CurrentAlert != null)
            {
                Debug.LogWarning("EasyMobile: another alert is already showing");
                return null;
            }
            CurrentAlert = new AlertPopup(title, new[] { button });
            Debug.Log("EasyMobile: alert shown: " + title + " / " + message + " [" + button + "]");
            return CurrentAlert;
        }

        public static void ShowToast(string message, bool isLongToast)
        {
            LastToast = message;
            Debug.Log("EasyMobile: toast: " + message);
        }

        public class AlertPopup
        {
            internal AlertPopup(string title, string[] buttons)
            {
                Title = title;
                Buttons = buttons;
            }

            public event Action<int> OnComplete;

            public string Title { get; private set; }
            public string[] Buttons { get; private set; }

            /// <summary>Test-facing: presses a button of the showing alert; false if not showing or out of range.</summary>
            public bool PressButton(int index)
            {
                if (CurrentAlert != this || index < 0 || index >= Buttons.Length)
                {
                    Debug.LogWarning("EasyMobile: cannot press alert button " + index);
                    return false;
                }
                CurrentAlert = null;
                Debug.Log("EasyMobile: alert button " + Buttons[index] + " pressed");
                if (OnComplete != null)
                {
                    OnComplete(index);
                }
                return true;
            }
        }
    }
}
