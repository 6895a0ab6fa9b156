// Stand-in for the I2 Localization library (I2.Loc): no language data ships, so a term translates to itself.
namespace I2.Loc
{
    public static class LocalizationManager
    {
        // The one language of the stand-in.
        public static string CurrentLanguageCode => "en";

        // Without language data the translation of a term is the term itself.
        public static string GetTranslation(string Term)
        {
            return Term;
        }
    }
}
