/*
 * Sets the main window, then sets the home page only when CheckWebView2Runtime returns true,
 * before base startup runs.
 */
using GarneVel.Utilities;
using GarneVel.Views;
using Evritra.VantageService.Utilities.LogUtil;
using System.Windows;

namespace GarneVel
{
    public class App : VantageApplication
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            AppConfiguration.Instance.MainWindow = new MainWindow();

            // Otherwise HomePage stays unassigned here.
            if (WebView2RuntimeDetector.CheckWebView2Runtime())
            {
                AppConfiguration.Instance.HomePage = new HomePage();
            }

            // Runs last so both assignments are already in place.
            base.OnStartup(e);
        }
    }
}
