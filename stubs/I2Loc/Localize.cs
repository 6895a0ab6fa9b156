// Stand-in for the I2 Localization library (I2.Loc): keeps a term and writes its translation, parameters filled in, to the text on its object.
using System.Reflection;
using TMPro;
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        [SerializeField] private string mTerm = string.Empty;
        public bool AlwaysForceLocalize;
        public EventCallback LocalizeCallBack = new EventCallback();

        public string Term => mTerm;

        private void OnEnable()
        {
            OnLocalize();
        }

        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize(true);
        }

        // An inactive component waits for OnEnable unless forced or AlwaysForceLocalize is set.
        public void OnLocalize(bool force = false)
        {
            if (!force && !AlwaysForceLocalize && !isActiveAndEnabled)
            {
                return;
            }
            if (string.IsNullOrEmpty(mTerm))
            {
                return;
            }

            string translation = LocalizationManager.GetTranslation(mTerm);
            foreach (LocalizationParamsManager paramsManager in GetComponents<LocalizationParamsManager>())
            {
                translation = paramsManager.ApplyParameters(translation);
            }

            TextMeshProUGUI target = GetComponent<TextMeshProUGUI>();
            if (target != null)
            {
                target.text = translation;
            }

            LocalizeCallBack.Execute();
        }
    }

    // A method of a target component called by name after each localization.
    [System.Serializable]
    public class EventCallback
    {
        public MonoBehaviour Target;
        public string MethodName = string.Empty;

        public void Execute()
        {
            if (Target == null || string.IsNullOrEmpty(MethodName))
            {
                return;
            }
            MethodInfo method = Target.GetType().GetMethod(MethodName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
            if (method == null)
            {
                Debug.LogError("Localize callback: " + Target.GetType().Name + " has no method " + MethodName);
                return;
            }
            method.Invoke(Target, null);
        }
    }
}
