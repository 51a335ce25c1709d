using System.Runtime.InteropServices;

namespace GarneVel.InjectionObject.Components
{
    /// <summary>
    /// vantageAPI.Logger: the web app writes into the app's own log.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class LogWrapper
    {
        public void Info(string message)
        {
            LogUtil.Logger.Info($"[WebApp] {message}");
        }

        public void Warn(string message)
        {
            LogUtil.Logger.Warn($"[WebApp] {message}");
        }

        public void Error(string message)
        {
            LogUtil.Logger.Error($"[WebApp] {message}");
        }
    }
}
