/*
 * Derives widget language and style from the OS locale and a theme. The language is the locale
 * mapped through LANGUAGE or passed unchanged; the style is the theme alone, or the theme plus a
 * suffix for the four locales in CULTURE_TO_THEME.
 */
using System.Collections.Generic;
using Evritra.LdeApi.Core.JsonObjects;
using Evritra.VantageService.Utilities;

namespace NormeVik.LdeApi.Manager.Services
{
    public static class LdeWidgetSettings
    {
        /// <summary>
        /// Keys use the default case-sensitive comparer, so "zh-Hans" would not match "zh-hans".
        /// </summary>
        private static readonly Dictionary<string, string> CULTURE_TO_THEME = new Dictionary<string, string>
        {
            { "ja", "ja" },
            { "ko", "ko" },
            { "zh-hans", "zh_cn" },
            { "zh-hant", "zh_hk" }
        };
        private static readonly Dictionary<string, string> LANGUAGE = new Dictionary<string, string>
        {
            { "zh-hans" , "zh-CN" },
            { "zh-hant" , "zh" },
            { "pt-br" , "pt_BR" }
        };

        /// <summary>
        /// Example: theme "dark" with locale "zh-hans" gives Language "zh-CN" and Style
        /// "dark_zh_cn"; with locale "en-us" it gives Language "en-us" and Style "dark". A null
        /// locale makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public static ModuleSettings GetModuleSettings(string theme = "light")
        {
            string locale = DeviceInformation.Device.Os.CurrentLocale;
            string language = GetLanguageCode(locale);
            string culture = GetCultureByTheme(theme, locale);

            return new ModuleSettings() { Language = language, Style = culture };
        }

        private static string GetCultureByTheme(string theme, string locale)
        {
            if (!CULTURE_TO_THEME.ContainsKey(locale))
            {
                return theme;
            }

            return theme + "_" + CULTURE_TO_THEME[locale];
        }

        private static string GetLanguageCode(string locale)
        {
            if (!LANGUAGE.ContainsKey(locale))
            {
                return locale;
            }

            return LANGUAGE[locale];
        }
    }
}
