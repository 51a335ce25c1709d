/*
 * Decides whether the separate messaging plugin, rather than this add-in, should handle the daily
 * scheduled task. It checks that the plugin DLL exists under the common application data folder,
 * evaluates a device filter read from cloud settings, and consults a hypothesis group.
 */
using System;
using System.IO;
using GenericMessagingAddin.Shared;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.LogUtil;


namespace GenericMessagingAddin.Utilities
{
    public class MessagingPluginDetector
    {
        private const string MessagingPluginDll = @"\Evritra\ImController\Plugins\GenericMessagingPlugin\x86\GenericMessagingPlugin.dll";

        public static bool IsMessagingPluginInstalled()
        {
            // The path is built by plain concatenation, which works because the constant starts
            // with a backslash.
            var pluginDll = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + MessagingPluginDll;
            return File.Exists(pluginDll);
        }

        /// <summary>
        /// Outcomes: no plugin DLL gives false; a filter that evaluates to false gives true; a true
        /// filter with hypothesis group exactly "GMP" (case-sensitive) gives true; a true filter
        /// with any other or empty group gives false. An exception gives true, because result
        /// starts as true.
        /// </summary>
        public static bool NeedGMPHandleScheduleTask()
        {
            if (!IsMessagingPluginInstalled())
            {
                //no gmp plugin
                return false;
            }

            var result = true;
            try
            {
                var expr = GetSupportedGMPFilter();
                if (!DeviceFilterHelper.CalcFilter<bool>(expr))
                {
                    return result;
                }

                //check hyp
                var val = DeviceFilterHelper.GetHypothesisGroup("MessagingDailySchedulerHandler");

                if (!string.IsNullOrEmpty(val) && val.Equals("GMP"))
                {
                    return result;
                }

                //gmp disabled
                result = false;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"calc controller error: {e.Message}");
            }

            return result;
        }

        //for gmp ready flag
        private static string GetSupportedGMPFilter()
        {
            // Returns the "Migration.SupportedGMPFilter" cloud setting, setting up the add-in
            // environment first when needed. A missing or blank value, or a failed read, gives an
            // empty string.
            try
            {
                if (AddinEnvironment.CloudSettings == null)
                {
                    AddinEnvironment.Setup("GenericMessagingAddin");
                }

                if (AddinEnvironment.CloudSettings != null)
                {
                    var supportedGmpFilter = AddinEnvironment.CloudSettings["Migration.SupportedGMPFilter"];
                    if (!string.IsNullOrWhiteSpace(supportedGmpFilter))
                    {
                        return supportedGmpFilter;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error(
                    "GetSetting MinGenericMessagingAddinVersion In AddinManifest failed. exception: " + ex.Message);
            }

            return string.Empty;
        }
    }
}
