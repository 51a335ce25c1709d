using System;
using Evritra.VantageService.Utilities.LogUtil;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace IdeaKBDManagerAddin.ToastUtils
{
    /// <summary>
    /// The toast shown for the keyboard service's Caps Lock / Num Lock request, under the
    /// consumer app's identity so a click opens its keyboard settings.
    /// </summary>
    public static class ToastHelper
    {
        private const string ConsumerVantageAumid = "E046963F.EvritraCompanion_k1h2ywk1493x8!App";
        private const string HotkeyToastXml =
            "<toast launch=\"evritra-companion:DEVICE_SETTINGS_INPUT\">" +
            "<visual><binding template=\"ToastGeneric\">" +
            "<text>Caps Lock and Num Lock</text>" +
            "<text>Choose how Caps Lock and Num Lock changes are shown on screen.</text>" +
            "</binding></visual></toast>";

        /// <summary>
        /// True when the toast was handed to Windows.
        /// </summary>
        public static bool PopHotkeyToast()
        {
            try
            {
                var xml = new XmlDocument();
                xml.LoadXml(HotkeyToastXml);
                ToastNotificationManager.CreateToastNotifier(ConsumerVantageAumid).Show(new ToastNotification(xml));
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("PopHotkeyToast failed: " + ex.Message);
                return false;
            }
        }
    }
}
