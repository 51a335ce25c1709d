/*
 * Reads and turns on Windows toast notifications for the app chosen by a client id, which is first
 * mapped to an application user model id. Reading combines the toast notifier's own setting with
 * the app's Enabled registry value under the per-user notification settings key. Enabling writes
 * that value, then the per-user ToastEnabled value, and then restarts the per-user push
 * notification service. Failures are logged and reported as disabled or as false rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using Windows.Foundation.Metadata;
using Windows.UI.Notifications;
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.RegistryUtil;

namespace GenericMessagingAddin.Utilities
{
    public class NotificationSettingsHelper
    {
        private const string AppNotificationSettingsKeyPath =
            @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Notifications\Settings";

        private const string UserNotificationSettingsKeyPath =
            @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\PushNotifications";

        /// <summary>
        /// Client ids that are not in this map use the "Consumer" entry; see GetAppId.
        /// </summary>
        private static readonly Dictionary<string, string> ClientId2AumIdMap = new Dictionary<string, string>()
        {
            {"Consumer", "E046963F.EvritraCompanion_k1h2ywk1493x8!App"},
            {"Commercial", "E046963F.EvritraSettingsforEnterprise_k1h2ywk1493x8!App"},
            {"Baiying", "E046963F.EvritraBaiYing_k1h2ywk1493x8!App"}
        };

        public static NotificationSetting GetSystemNotificationSettings(string clientId)
        {
            try
            {
                LogUtil.Logger.Info("GetSystemNotificationSettings: " + clientId);
                var aumId = GetAppId(clientId);
                var setting = ToastNotificationManager.CreateToastNotifier(aumId).Setting;
                LogUtil.Logger.Info($"GetSystemNotificationSettings: System Notification settings: {setting}");

                // Any setting other than Enabled is returned as is, without reading the registry.
                if (setting != NotificationSetting.Enabled)
                {
                    return setting;
                }

                var registryHelper = new RegistryHelper();
                var registryValue = registryHelper.QueryValue(AppNotificationSettingsKeyPath + "\\" + aumId, "Enabled", true);
                // Only a missing value or "1" counts as enabled, so "0" gives
                // DisabledForApplication.
                if (string.IsNullOrEmpty(registryValue) || registryValue == "1")
                {
                    return NotificationSetting.Enabled;
                }

                LogUtil.Logger.Info("GetSystemNotificationSettings: DisabledForApplication. " + registryValue);
                return NotificationSetting.DisabledForApplication;
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Exception while GetSystemNotificationSettings. ErrMsg: " + ex.Message);
            }

            // Any exception, for example a null client id reaching GetAppId, is reported as
            // DisabledForApplication.
            return NotificationSetting.DisabledForApplication;
        }

        public static bool EnableSystemNotification(string clientId)
        {
            LogUtil.Logger.Info("EnableSystemNotification: " + clientId);
            // The && short-circuits, so the user-level write and the service restart happen only
            // after the app-level write succeeds.
            return EnableNotificationForApplication(GetAppId(clientId)) && EnableNotificationForUser();
        }

        private static string GetAppId(string clientId)
        {
            // A null clientId makes ContainsKey throw ArgumentNullException.
            if (ClientId2AumIdMap.ContainsKey(clientId))
            {
                return ClientId2AumIdMap[clientId];
            }

            return ClientId2AumIdMap["Consumer"];
        }

        private static bool EnableNotificationForUser()
        {
            try
            {
                var registryHelper = new RegistryHelper();
                var result = registryHelper.WriteValue(UserNotificationSettingsKeyPath, "ToastEnabled", 1, true, RegistryValueType.DWord);
                if (!result)
                {
                    LogUtil.Logger.Error("EnableNotificationForUser: Failed to update registry HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\PushNotifications ToastEnabled.");
                    return false;
                }

                // Only the first service whose lower-cased name starts with "wpnuserservice_" is
                // restarted. The result of StopService is ignored, and the method returns the
                // result of StartService. When no service matches, the result is false even though
                // the registry write succeeded.
                var services = ServiceController.GetServices();
                foreach (var service in services)
                {
                    if (service.ServiceName.ToLowerInvariant().StartsWith("wpnuserservice_"))
                    {
                        StopService(service);
                        return StartService(service);
                    }
                }
            }
            catch(Exception ex)
            {
                LogUtil.Logger.Error("Exception while EnableNotificationForUser, ErrMsg: " + ex.Message);
            }

            return false;
        }

        private static bool EnableNotificationForApplication(string appId)
        {
            try
            {
                var registryHelper = new RegistryHelper();
                return registryHelper.WriteValue(AppNotificationSettingsKeyPath + "\\" + appId, "Enabled", 1, true, RegistryValueType.DWord);
            }
            catch(Exception ex)
            {
                LogUtil.Logger.Error("Exception while EnableNotificationForApplication(" + appId + "), ErrMsg: " + ex.Message);
            }

            return false;
        }

        private static bool StopService(ServiceController service)
        {
            try
            {
                // A service that is already stopped counts as success, so the restart can go
                // ahead.
                if (service.Status == ServiceControllerStatus.Stopped)
                {
                    return true;
                }

                service.Stop();
                // Waits at most 5 seconds; a timeout is logged and gives false.
                service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(5));
                return true;
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                LogUtil.Logger.Error("Exception while StopService. Timeout while WaitForStatus");
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Exception while StopService. ErrMsg: " + ex.Message);
            }

            return false;
        }

        private static bool StartService(ServiceController service)
        {
            try
            {
                service.Start();
                // Waits at most 5 seconds for Running; a timeout or any other exception gives
                // false.
                service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(5));
                return true;
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                LogUtil.Logger.Error("Exception while StartService. Timeout while WaitForStatus");
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Exception while StartService. ErrMsg: " + ex.Message);
            }

            return false;
        }
    }
}
