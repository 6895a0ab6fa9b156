// Stand-in for the I2 Localization library (I2.Loc): no language data ships, so a term translates to itself.
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static string currentLanguageCode = "en";

        // Changing the language re-localizes every Localize component in the scene, as a language switch does.
        public static string CurrentLanguageCode
        {
            get { return currentLanguageCode; }
            set
            {
                if (currentLanguageCode == value)
                {
                    return;
                }
                currentLanguageCode = value;
                foreach (Localize localize in Object.FindObjectsOfType<Localize>())
                {
                    localize.OnLocalize();
                }
            }
        }

        // Without language data the translation of a term is the term itself.
        public static string GetTranslation(string Term)
        {
            return Term;
        }
    }
}
