namespace GenericMessagingAddin.Services.Badge
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Evritra.VantageService.Utilities.Addin;
    using GenericMessagingAddin.Services.Repositories.NotificationCenter;
    using Windows.Data.Xml.Dom;
    using Windows.UI.Notifications;

    /// <summary>
    /// The notification-center badge: a switch kept in the addin's machine settings (on unless set off) and the
    /// number of unread entries shown on the companion app's tile. The tile badge is a Windows (WinRT) call; where
    /// it can't run, the count is only logged.
    /// </summary>
    public class BadgeServiceHelper
    {
        private const string BadgeStateSetting = "NotificationCenterBadgeState";
        private const string VantageAumid = Constants.VantageAppID + "!App";

        private static readonly Lazy<BadgeServiceHelper> Instance = new Lazy<BadgeServiceHelper>(() => new BadgeServiceHelper());

        public static BadgeServiceHelper GetInstance()
        {
            return Instance.Value;
        }

        public bool GetBadgeState()
        {
            return !bool.TryParse(AddinSetting.LocalMachine.Read(BadgeStateSetting), out var state) || state;
        }

        public Task SetBadgeState(bool enable)
        {
            AddinSetting.LocalMachine.Write(BadgeStateSetting, enable.ToString());
            return Task.Run(() => UpdateBadges());
        }

        /// <summary>Shows the unread count on the tile, or clears the badge when the switch is off.</summary>
        public void UpdateBadges()
        {
            try
            {
                var unread = GetBadgeState() ? new WebAppNotificationRepository().GetNotifications(false).Count() : 0;
                LogUtil.Logger.Info($"BadgeServiceHelper: badge count {unread}.");
                ShowBadge(unread);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn("BadgeServiceHelper: the tile badge can't be updated. ErrMsg: " + ex.Message);
            }
        }

        private static void ShowBadge(int count)
        {
            var updater = BadgeUpdateManager.CreateBadgeUpdaterForApplication(VantageAumid);
            if (count == 0)
            {
                updater.Clear();
                return;
            }

            var xml = new XmlDocument();
            xml.LoadXml($"<badge value=\"{count}\"/>");
            updater.Update(new BadgeNotification(xml));
        }
    }
}
