/*
 * Routes audio profile requests to one of two backends, and moves settings from the older plug-in
 * registry keys into the add-in's own key. A single instance is built lazily. Its constructor
 * first runs the one-time registry copy and then obtains the DolbyAPIControl singleton. Capability
 * and profile calls choose DolbyAPIControl or DolbyControl.Instance from a payload flag and from
 * checks on DolbyAPIControl, while the change and metrics calls always use DolbyAPIControl. A
 * static status field guarded by a lock lets one call stop the long-running connection request of
 * another.
 */
using System;
using System.Xml.XPath;
using System.Management.Automation;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using MultimediaAddin.PayloadTypes;
using MultimediaAddin.PayloadTypes.Dolby;
using MultimediaAddin.ContractHandlers.Dolby.CoreDolby;
using DolbyHSASupport;
using Microsoft.Win32;
using Newtonsoft.Json;
using Windows.ApplicationModel;
using Windows.System;
using System.Threading;
using MultimediaAddin.ContractHandlers.Dolby.DolbyAudio;
namespace MultimediaAddin.ContractHandlers.Dolby
{
    public class DolbyAccess
    {
        /// <summary>
        /// Lazy in its default thread-safe mode runs the private constructor, and with it
        /// TransferConfig, at most once, even under concurrent first calls. If the constructor
        /// throws, the exception is cached and rethrown on every later access.
        /// </summary>
        private static Lazy<DolbyAccess> _instance = new Lazy<DolbyAccess>(() => new DolbyAccess());
        public static DolbyAccess GetInstance()
        {
            try
            {
                return _instance.Value;
            }
            catch
            {
                // A failed construction is logged and turned into null. The DolbyResponder
                // wrappers pass that on through ?., so the command then answers null.
                LogUtil.Logger.Error("DolbyAccess  GetInstance null");
                return null;
            }
        }

        /// <summary>
        /// Copies settings once from the old plug-in keys into the add-in key, using the Transfer
        /// value as the done marker. When Transfer is nonzero, only the old keys are deleted again.
        /// Otherwise each value found is copied, the old keys are deleted, Transfer is set to 1 and
        /// the feature key is removed.
        /// </summary>
        private void TransferConfig()
        {
            // The VoIP value sits under a different plug-in key from the others. It is read before
            // the Transfer check but used only in the copy branch.
            int VoipEnabledItem = CommonRequest.ReadRegDword("SOFTWARE\\Evritra\\ImController\\PluginData\\EvritraAudioPlugin", "Enabled", -1);
            CommonRequest.CreateRegKey("Software\\Evritra\\VantageService\\AddinData\\MultimediaAddin\\Dolby");

            if (CommonRequest.ReadRegDword("Software\\Evritra\\VantageService\\AddinData\\MultimediaAddin\\Dolby", "Transfer", 0) != 0)
            {
                CommonRequest.DeletedPluginsRegKey();
                return;
            }
            else
            {
                LogUtil.Logger.Info("TransferConfig");

                // Dword values are read with -1 passed as the fallback, and only results of 0 or
                // more are copied. For example, ActiveProfile 2 is written as 2, while a read of
                // -1 writes nothing.
                int ActiveProfileKeyItem = CommonRequest.ReadRegDword("SOFTWARE\\Evritra\\ImController\\PluginData\\DolbyAudioPlugin", "ActiveProfile", -1);
                if (ActiveProfileKeyItem >= 0)
                {
                    CommonRequest.WriteRegDword("Software\\Evritra\\VantageService\\AddinData\\MultimediaAddin\\Dolby", "ActiveProfile", ActiveProfileKeyItem);
                    LogUtil.Logger.Info("ActiveProfileKeyItem " + ActiveProfileKeyItem);
                }

                int ECourseStatusItem = CommonRequest.ReadRegDword("SOFTWARE\\Evritra\\ImController\\PluginData\\DolbyAudioPlugin", "ECourseStatus", -1);
                if (ECourseStatusItem >= 0)
                {
                    // ECourse and VoIP values go through DolbyHelper writers rather than a direct
                    // write to the add-in key.
                    DolbyAudio.DolbyHelper.WriteRegECourse(ECourseStatusItem);
                    LogUtil.Logger.Info("ECourseStatusItem " + ECourseStatusItem);
                }

                int isHSAKeyItem = CommonRequest.ReadRegDword("SOFTWARE\\Evritra\\ImController\\PluginData\\DolbyAudioPlugin", "isHSA", -1);
                if (isHSAKeyItem >= 0)
                {
                    CommonRequest.WriteRegDword("Software\\Evritra\\VantageService\\AddinData\\MultimediaAddin\\Dolby", "isHSA", isHSAKeyItem);
                    LogUtil.Logger.Info("isHSAKeyItem " + isHSAKeyItem);

                }

                string isOptimizationWorkingItem = CommonRequest.ReadRegString("SOFTWARE\\Evritra\\ImController\\PluginData\\DolbyAudioPlugin", "isOptimizationWorking");
                // String values are copied only when the read returns a non-empty string.
                if (isOptimizationWorkingItem != string.Empty)
                {
                    CommonRequest.WriteRegString("Software\\Evritra\\VantageService\\AddinData\\MultimediaAddin\\Dolby", "isOptimizationWorking", isOptimizationWorkingItem);
                    LogUtil.Logger.Info("isOptimizationWorkingItem " + isOptimizationWorkingItem);
                }

                string previousModeItem = CommonRequest.ReadRegString("SOFTWARE\\Evritra\\ImController\\PluginData\\DolbyAudioPlugin", "previousMode");
                if (previousModeItem != string.Empty)
                {
                    CommonRequest.WriteRegString("Software\\Evritra\\VantageService\\AddinData\\MultimediaAddin\\Dolby", "previousMode", previousModeItem);
                    LogUtil.Logger.Info("previousModeItem " + previousModeItem);
                }


                int ProfileModifiedItem = CommonRequest.ReadRegDword("SOFTWARE\\Evritra\\ImController\\PluginData\\EvritraAudioPlugin", "ProfileModified", -1);
                if (ProfileModifiedItem >= 0)
                {
                    CommonRequest.WriteRegDword("Software\\Evritra\\VantageService\\AddinData\\MultimediaAddin\\Dolby", "ProfileModified", ProfileModifiedItem);
                    LogUtil.Logger.Info("ProfileModifiedItem " + ProfileModifiedItem);
                }



                if (VoipEnabledItem >= 0)
                {
                    DolbyAudio.DolbyHelper.WriteRegVoIP(VoipEnabledItem);
                    LogUtil.Logger.Info("VoipEnabledItem " + VoipEnabledItem);
                }

                // The old plug-in entries go only once every value has been read from them.
                CommonRequest.DeletedPluginsRegKey();
                // The marker is written after the copy and the delete, so an exception earlier in
                // this branch leaves Transfer unset and the copy runs again the next time the
                // constructor runs.
                CommonRequest.WriteRegDword("Software\\Evritra\\VantageService\\AddinData\\MultimediaAddin\\Dolby", "Transfer", 1);
                CommonRequest.RemoveFeatureRegKey();
            }
        }

        /// <summary>
        /// Private, so instances come only from the Lazy field. The DolbyAPIControl result is
        /// discarded; the call is made only to obtain that singleton alongside this one.
        /// </summary>
        private DolbyAccess()
        {
            TransferConfig();
            var instance = DolbyAPIControl.GetInstance();
        }

        #region "dolby feature functions"
        /// <summary>
        /// Reads an optional APIFirst setting from the first entry of the payload's SettingList. A
        /// null payload or any parse error leaves it empty, and parse errors are only logged.
        /// DolbyAPIControl answers when APIFirst is "true" in any letter case, when isADCTLNeeded
        /// is false, or when GetMaxxSupported is true. For example, "True" lowercases to "true" and
        /// reaches DolbyAPIControl even where ADCTL is needed.
        /// </summary>
        public Response GetCapability(string payload, Action<Response> reportProgress)
        {
            string APIFirst = "";
            try
            {
                if (null != payload)
                {
                    var request = SerializeUtil.Serialization<DolbySettingsRequest>.FromJson(payload);
                    if (request.SettingList.Count > 0)
                    {
                        Setting setting = request.SettingList[0].Setting.Find(s => s.Key == "APIFirst");
                        if (setting != null)
                        {
                            APIFirst = setting.Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error(ex.Message);
            }
            // Without a DolbyAPIControl instance no routing check can run, so the result is null
            // rather than a fallback to DolbyControl.
            if (DolbyAPIControl.GetInstance() == null)
            {
                return null;
            }
            if (APIFirst.ToLower() == "true" || DolbyAPIControl.GetInstance().isADCTLNeeded() == false || DolbyAPIControl.GetInstance().GetMaxxSupported())
            {
                return DolbyAPIControl.GetInstance().GetCapability(payload, reportProgress);


            }
            else
            {
                return DolbyControl.Instance.GetCapability(payload, reportProgress);
            }

        }

        /// <summary>
        /// Parses APIFirst and routes exactly as GetCapability does, but calls the Select variants
        /// of the state query.
        /// </summary>
        public Response GetAudioProfileState(string payload, Action<Response> reportProgress)
        {
            string APIFirst = "";
            try
            {
                if (null != payload)
                {
                    var request = SerializeUtil.Serialization<DolbySettingsRequest>.FromJson(payload);
                    if (request.SettingList.Count > 0)
                    {
                        Setting setting = request.SettingList[0].Setting.Find(s => s.Key == "APIFirst");
                        if (setting != null)
                        {
                            APIFirst = setting.Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error(ex.Message);
            }

            if (DolbyAPIControl.GetInstance() == null)
            {
                return null;
            }
            if (APIFirst.ToLower() == "true" || DolbyAPIControl.GetInstance().isADCTLNeeded() == false || DolbyAPIControl.GetInstance().GetMaxxSupported())
            {
                return DolbyAPIControl.GetInstance().GetAudioProfileStateSelect(payload, reportProgress);

            }
            else
            {
                return DolbyControl.Instance.GetAudioProfileStateSelect(payload, reportProgress);
            }

        }

        /// <summary>
        /// Always served by DolbyAPIControl whatever APIFirst says; the result is null when that
        /// instance is missing.
        /// </summary>
        public Response GetAudioProfileStateChange(string payload, Action<Response> reportProgress)
        {
            return DolbyAPIControl.GetInstance()?.GetAudioProfileStateOnSystemChange(payload, reportProgress);
        }

        public Response GetCapabilityMetrics(string payload, Action<Response> reportProgress)
        {
            return DolbyAPIControl.GetInstance()?.GetCapabilityMetrics(payload, reportProgress);
        }

        /// <summary>
        /// Ignores APIFirst. DolbyAPIControl sets the state when it reports accessibility and no
        /// ADCTL need, or when Maxx is supported. For example, with accessibility false, ADCTL not
        /// needed and no Maxx, this set goes to DolbyControl while GetCapability goes to
        /// DolbyAPIControl.
        /// </summary>
        public Response SetAudioProfileState(string payload, Action<Response> reportProgress)
        {
            if (DolbyAPIControl.GetInstance() == null)
            {
                return null;
            }
            if ((DolbyAPIControl.GetInstance().GetAccessability() && (DolbyAPIControl.GetInstance().isADCTLNeeded() == false)) || DolbyAPIControl.GetInstance().GetMaxxSupported())
            {
                return DolbyAPIControl.GetInstance().SetAudioProfileStateSelect(payload, reportProgress);
            }
            else
            {
                return DolbyControl.Instance.SetAudioProfileStateSelect(payload, reportProgress);
            }
        }
        #endregion


        /// <summary>
        /// Returns a fixed success response and does no cleanup itself. The restore lives in
        /// AppUninstall, which this handler does not call.
        /// </summary>
        public Response HandleAppUninstall(string payload, Action<Response> reportProgress)
        {
            return new Response()
            {
                ErrorCode = 0,
                ErrorDesc = "Succeed",
                Payload = string.Empty,
                Type = ResponseType.Success,
            };
        }

        /// <summary>
        /// Restores settings only when none of the three checked package families is installed. If
        /// any one of them is still present, the settings are left as they are.
        /// </summary>
        public void AppUninstall()
        {
            if (!InstallationChecker.IsPackageInstalled(InstallationChecker.VantageFamilyName) &&
               !InstallationChecker.IsPackageInstalled(InstallationChecker.VantageBetaFamilyName) &&
               !InstallationChecker.IsPackageInstalled(InstallationChecker.SettingsForEnterpriseFamiliyName))
            {
                DolbyAPIControl.GetInstance()?.RestoreSettings();
            }
        }

        /// <summary>
        /// A value of -1 means no connection request has started, 0 means one is running, and 1
        /// means exit was requested. Only SetDolbyConnectionFlag writes it, and never back to -1,
        /// so it stays initialised for the life of the process.
        /// </summary>
        static int _dolbyConnectionStatus = -1;
        static readonly object _lockDolbyConnection = new object();
        /// <summary>
        /// GetDolbyConnection calls this with false when it starts; a call with true stops its
        /// loop. Calling with true before any request makes later requests return at once as
        /// already initialised.
        /// </summary>
        public void SetDolbyConnectionFlag(bool isExitUwp)//true: uwp exit, false: request next result info
        {
            lock (_lockDolbyConnection)
            {
                _dolbyConnectionStatus = isExitUwp ? 1 : 0;
            }
        }

        bool IsInitDolbyConnection()
        {
            bool isInit = false;

            lock (_lockDolbyConnection)
            {
                isInit = (_dolbyConnectionStatus != -1);
            }            

            return isInit;
        }

        /// <summary>
        /// Reads under the same lock as the writer, so the loop sees an exit flag set from another
        /// thread.
        /// </summary>
        bool IsExitDolbyConnection()
        {
            bool isExit = false;

            lock (_lockDolbyConnection)
            {
                isExit = (_dolbyConnectionStatus == 1);
            }

            return isExit;
        }

        /// <summary>
        /// Blocks the calling thread, sending a numbered progress report about every five seconds.
        /// The loop ends when the exit flag is seen at the top of a pass or when the callback
        /// throws OperationCanceledException; any other exception from the callback escapes.
        /// </summary>
        public Response GetDolbyConnection(string payload, Action<Response> reportProgress)
        {
            LogUtil.Logger.Info("DolbyConnection begin");
            if (IsInitDolbyConnection())
            {
                return new Response { Type = ResponseType.Success, Payload = "DolbyConnection is already init" };
            }

            SetDolbyConnectionFlag(false);
            int indexPro = 1;
            while (true)
            {
                if (IsExitDolbyConnection())
                {
                    LogUtil.Logger.Info("DolbyConnection request canceled by UI exit");
                    break;
                }

                // The exit flag is checked before this sleep, so an exit set during the sleep is
                // noticed only after one more report.
                System.Threading.Thread.Sleep(5000);//return per 5s

                try
                {
                    // indexPro is incremented while the payload is built, before Invoke runs.
                    // Reports 1 and 2 followed by an exit give "Final result: 3", while a throw on
                    // the third report gives 4.
                    reportProgress?.Invoke(new Response { Type = ResponseType.IntermediateResult, Payload = $"Current progress {indexPro++}" });
                }
                catch (OperationCanceledException)
                {
                    LogUtil.Logger.Info("DolbyConnection request canceled by callback");
                    break;
                }
            }

            LogUtil.Logger.Info("DolbyConnection exit");
            return new Response { Type = ResponseType.Success, Payload = $"Final result: {indexPro}" };
        }

    }
}
