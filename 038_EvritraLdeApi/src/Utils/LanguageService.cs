using System.Globalization;

namespace Evritra.LdeApi.Utils
{
    /// <summary>The language the engine's widgets show.</summary>
    internal static class LanguageService
    {
        /// <summary>The requested language, else the user's interface language.</summary>
        internal static string GetPreferredLanguage(string language)
        {
            return string.IsNullOrWhiteSpace(language) ? CultureInfo.CurrentUICulture.Name : language;
        }
    }
}
