/*
 * Static handlers that the host's event hub calls for system events; most are empty, and only
 * three act. An app package uninstall runs the user-defined key cleanup, and a change to one
 * registry value can show a hotkey toast. A session logon touches the key agent singleton.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using IdeaKBDManagerAddin.Entry.Agents;
using IdeaKBDManagerAddin.ToastUtils;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using Timer = System.Timers.Timer;

namespace IdeaKBDManagerAddin.Entry.Dispatcher
{
    public static class EventDispatcher
    {
        #region Utilities-related

        public static void OnCustomEvents(Event @event)
        {
        }

        /// <summary>
        /// Only the Uninstall trigger is handled; install or update events and null arguments are
        /// ignored.
        /// </summary>
        public static void OnAppxDeploymentEvent(AppxDeploymentEventArgs eventArgs)
        {
            if (eventArgs != null && eventArgs.Trigger == AppxDeploymentTrigger.Uninstall)
            {
                UserDefinedKeyAgent.Instance.Uninstall();
            }
        }

        public static void OnRegistryChange(RegistryChangeEventArgs eventArgs)
        {
            if (eventArgs == null)
                return;

            // The key path comparison ignores case, so any casing of the full HKEY_LOCAL_MACHINE
            // path matches.
            if (string.Equals(eventArgs.KeyPath, @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\EvritraFnAndFunctionKeys\VantageToast",
                    StringComparison.InvariantCultureIgnoreCase))
            {
                LogUtil.Logger.Info(@"SYSTEM\CurrentControlSet\Services\EvritraFnAndFunctionKeys\VantageToast\" + eventArgs.ValueName + " is changed, new value: " + eventArgs.NewValue);
                // The toast fires only for PopToastCapsNumlkOSD when the new value parses as an
                // unsigned number of at least 1: "2" triggers it, while "0", "-1" or "abc" do not.
                uint val = 0;
                //Pop Overlay 
                if (string.Equals(eventArgs.ValueName, "PopToastCapsNumlkOSD", StringComparison.InvariantCultureIgnoreCase) && uint.TryParse(eventArgs.NewValue, out val) && val >= 1)
                {
                    // Success feedback is sent only when the consumer app is installed and the
                    // toast was actually shown.
                    if (InstallerChecker.IsConsumerVantageInstalled() && ToastHelper.PopHotkeyToast())
                    {
                        HotkeyServiceInvoker.GetInstance().SetFeedback(HotkeyServiceInvoker.FeedbackType.Success);
                    }
                }
            }
        }

        public static void OnProcMonEvent(ProcessMonitorEventArgs eventArgs)
        {
        }

        public static void OnDeviceChange(DeviceChangeEventArgs eventArgs)
        {
        }

        public static void OnNetworkChange(NetworkChangeEventArgs eventArgs)
        {
        }

        public static void OnPowerEvent(PowerEventArgs eventArgs)
        {
        }

        public static void OnSchedulerEvent(ScheduleEventArgs eventArgs)
        {
        }

        public static void OnSessionChange(SessionChangeEventArgs eventArgs)
        {
            LogUtil.Logger.Info(eventArgs?.ToIntentedJson());
            if (eventArgs != null && eventArgs.Trigger == SessionChangeTrigger.SessionLogon)
            {
                // The value is discarded, so any effect comes from the Instance getter itself.
                var tmp = UserDefinedKeyAgent.Instance;
            }
        }

        public static void OnWlanEvent(WlanEventArgs eventArgs)
        {
        }

        #endregion
    }
}
