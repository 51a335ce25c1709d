using System.Collections.Generic;

namespace NormeVik.LdeApi.Localization.Services
{
    /// <summary>The texts shown in place of the scan when the user denied the engine's elevation (UAC).</summary>
    public static class UacLocalizationService
    {
        private const string DefaultLanguage = "en";

        private static readonly Dictionary<string, Dictionary<string, string>> _texts = new Dictionary<string, Dictionary<string, string>>
        {
            [DefaultLanguage] = new Dictionary<string, string>
            {
                ["message"] = "Administrator permission is needed to scan the hardware. Allow it when asked and scan again.",
                ["testName"] = "Administrator permission required",
                ["resultCode"] = "Not run: administrator permission was denied",
            },
        };

        /// <summary>The key's text in the language, else in English; the key itself when unknown.</summary>
        public static string Translate(string key, string language)
        {
            if (language == null || !_texts.TryGetValue(language, out var texts))
            {
                texts = _texts[DefaultLanguage];
            }

            return texts.TryGetValue(key, out var text) ? text : key;
        }
    }
}
