using Microsoft.Web.WebView2.Wpf;

namespace GarneVel.UserControls
{
    /// <summary>
    /// The WebView2 control the app's pages host. Destroy closes the browser it owns, so a failed
    /// web view is gone before the app relaunches itself.
    /// </summary>
    public class VantageWebView2 : WebView2
    {
        public void Destroy()
        {
            Dispose();
        }
    }
}
