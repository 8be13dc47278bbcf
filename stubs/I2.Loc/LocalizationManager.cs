// Stand-in for I2 Localization: no language source ships with the app, so no term has a translation;
// the current language is kept.
namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string CurrentLanguage { get; set; } = "English";
        public static bool HasLanguage(string language) => false;
        public static bool TryGetTranslation(string term, out string translation)
        {
            translation = null;
            return false;
        }
    }
}
