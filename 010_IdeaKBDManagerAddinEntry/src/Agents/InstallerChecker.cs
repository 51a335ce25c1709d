using System;
using System.Linq;
using Evritra.VantageService.Utilities.LogUtil;
using Windows.Management.Deployment;

namespace IdeaKBDManagerAddin.Entry.Agents
{
    public static class InstallerChecker
    {
        private const string ConsumerVantageFamilyName = "E046963F.EvritraCompanion_k1h2ywk1493x8";

        /// <summary>
        /// True when the consumer app is installed for the current user.
        /// </summary>
        public static bool IsConsumerVantageInstalled()
        {
            try
            {
                return new PackageManager().FindPackagesForUser(string.Empty, ConsumerVantageFamilyName).Any();
            }
            catch (Exception ex)
            {
                Logger.Error("IsConsumerVantageInstalled failed: " + ex.Message);
                return false;
            }
        }
    }

    /// <summary>
    /// Tells the keyboard hotkey service how its toast request was handled, through the
    /// VantageToast key it raised the request on.
    /// </summary>
    public class HotkeyServiceInvoker
    {
        private const string VantageToastKey = @"SYSTEM\CurrentControlSet\Services\EvritraFnAndFunctionKeys\VantageToast";
        private const string FeedbackValueName = "PopToastCapsNumlkOSDFeedback";
        private static readonly HotkeyServiceInvoker instance = new HotkeyServiceInvoker();

        public enum FeedbackType
        {
            Failed = 0,
            Success = 1
        }

        public static HotkeyServiceInvoker GetInstance()
        {
            return instance;
        }

        public bool SetFeedback(FeedbackType feedback)
        {
            try
            {
                using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(VantageToastKey))
                {
                    key.SetValue(FeedbackValueName, (int)feedback, Microsoft.Win32.RegistryValueKind.DWord);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("SetFeedback failed: " + ex.Message);
                return false;
            }
        }
    }
}
