using System.Windows;
using System.Windows.Media;
using GarneVel.Features.Storage;
using Evritra.VantageService.Utilities.SerializeUtil;
using Microsoft.Win32;

namespace GarneVel.Themes
{
    /// <summary>
    /// The theme the web app chose (Shell.UpdateTheme): "light", "dark" or "system" (the Windows
    /// app mode).
    /// </summary>
    public class VantageTheme : Serialization<VantageTheme>
    {
        public string Mode { get; set; } = "system";
    }
}

namespace GarneVel.Utilities
{
    using GarneVel.Themes;

    /// <summary>
    /// Paints the app's windows in the chosen theme: the one saved by Shell.UpdateTheme, "system"
    /// following the Windows app mode; dark only where the dark mode hypothesis allows it.
    /// </summary>
    public sealed class ThemeManager
    {
        private static readonly Color DarkBackground = Color.FromRgb(0x1F, 0x1F, 0x1F);
        private static readonly Color LightBackground = Colors.White;

        public static ThemeManager Instance { get; } = new ThemeManager();

        private ThemeManager() { }

        public bool IsDark { get; private set; }

        public void Initialize()
        {
            IsDark = ReadIsDark();
        }

        public void ApplyTheme(Window window)
        {
            IsDark = ReadIsDark();
            if (window != null)
            {
                window.Background = new SolidColorBrush(IsDark ? DarkBackground : LightBackground);
            }
        }

        /// <summary>
        /// The login popup shows the theme's background until its page paints.
        /// </summary>
        public void SetWebViewPopupBackgroundColor()
        {
            var container = AppConfiguration.Instance.WebAppContainer;
            if (container != null)
            {
                var color = IsDark ? DarkBackground : LightBackground;
                container.webViewPopup.DefaultBackgroundColor = container.webViewPopupHeader.DefaultBackgroundColor =
                    System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
            }
        }

        private static bool ReadIsDark()
        {
            if (!AppConfiguration.Instance.IsDarkModeEnabled)
            {
                return false;
            }

            var saved = SettingsAgent.GetValue("VantageModeSettings", "UpdatedTheme")?.ToString();
            var mode = string.IsNullOrEmpty(saved) ? "system" : Serialization<VantageTheme>.FromJson(saved)?.Mode;
            if (mode == "dark" || mode == "light")
            {
                return mode == "dark";
            }

            using var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize");
            return key?.GetValue("AppsUseLightTheme") is int light && light == 0;
        }
    }
}
