using System;
using Microsoft.Web.WebView2.Core;

namespace GarneVel.Utilities
{
    /// <summary>
    /// Whether the WebView2 runtime the web app needs is installed, and its version.
    /// </summary>
    public static class WebView2RuntimeDetector
    {
        public static bool CheckWebView2Runtime()
        {
            return !string.IsNullOrEmpty(GetWebView2RuntimeVersion());
        }

        /// <summary>
        /// Null when no runtime is found (or the WebView2 loader can't run here).
        /// </summary>
        public static string GetWebView2RuntimeVersion()
        {
            try
            {
                return CoreWebView2Environment.GetAvailableBrowserVersionString();
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn($"WebView2 runtime not found. ErrMsg: {e.Message}");
                return null;
            }
        }
    }
}
