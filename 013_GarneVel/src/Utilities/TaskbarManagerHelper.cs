using System;
using System.Globalization;
using System.Threading.Tasks;
using GarneVel.Features.Storage;
using Windows.UI.Shell;

namespace GarneVel.Utilities
{
    /// <summary>
    /// Pinning the app to the taskbar (Windows' TaskbarManager) and the promotion that offers it
    /// when the main window closes: at most MaxPromotionTimes times, PromotionIntervalDays apart,
    /// only while pinning is allowed and the app is not pinned.
    /// </summary>
    public static class TaskbarManagerHelper
    {
        private const string Container = "PinToTaskbar";
        private const string PromotionTimesKey = "PromotionTimes";
        private const string PreviousPromotionTimeKey = "PreviousPromotionTime";
        private const int MaxPromotionTimes = 2;
        private const int PromotionIntervalDays = 30;

        public static async Task<bool> IsVantageAlreadyPinnedAsync()
        {
            try
            {
                var taskbar = TaskbarManager.GetDefault();
                return taskbar.IsSupported && await taskbar.IsCurrentAppPinnedAsync();
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn($"Exception while IsVantageAlreadyPinnedAsync. ErrMsg: {e.Message}");
                return false;
            }
        }

        public static async Task<bool> IsPinPromotionApplicable()
        {
            if (!AppConfiguration.Instance.PinToTaskbarSupported)
            {
                return false;
            }

            var times = int.TryParse(SettingsAgent.GetValue(Container, PromotionTimesKey)?.ToString(), out var t) ? t : 0;
            var previous = DateTime.TryParse(SettingsAgent.GetValue(Container, PreviousPromotionTimeKey)?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var p) ? p : DateTime.MinValue;
            if (times >= MaxPromotionTimes || DateTime.UtcNow - previous < TimeSpan.FromDays(PromotionIntervalDays))
            {
                return false;
            }

            try
            {
                var taskbar = TaskbarManager.GetDefault();
                return taskbar.IsSupported && taskbar.IsPinningAllowed && !await taskbar.IsCurrentAppPinnedAsync();
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn($"Exception while IsPinPromotionApplicable. ErrMsg: {e.Message}");
                return false;
            }
        }

        public static void UpdatePreviousPinToTaskbarPromotionTime()
        {
            SettingsAgent.SetValue(Container, PreviousPromotionTimeKey, DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
        }

        public static void IncreasePinToTaskbarPromotionTimes()
        {
            var times = int.TryParse(SettingsAgent.GetValue(Container, PromotionTimesKey)?.ToString(), out var t) ? t : 0;
            SettingsAgent.SetValue(Container, PromotionTimesKey, times + 1);
        }

        public static async Task PinVantage()
        {
            try
            {
                var pinned = await TaskbarManager.GetDefault().RequestPinCurrentAppAsync();
                LogUtil.Logger.Info($"PinVantage: {pinned}");
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn($"Exception while PinVantage. ErrMsg: {e.Message}");
            }
        }
    }
}
