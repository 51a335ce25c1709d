/*
 * Shared helpers for the audio handlers: bool and string conversion, response formatting and
 * logging, DWORD and string flags written to the add-in registry path, and JSON requests to
 * another service through RpcClient. Each RPC helper builds a payload object, wraps it in a
 * Request with a contract and command name, sends it, and, where a result matters, reads a
 * ResponseSupportPayload from the reply. Exceptions in these helpers are logged and turned into
 * false. Other checks look at an installed package's version, an XML file's trust status, and WMI
 * device lists to decide whether supported audio hardware is present. P/Invoke declarations for
 * events, waits and registry change notification are also kept here.
 */
using Evritra.CertificateValidation;
using GarneVel;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.CommandParams;
using Evritra.VantageService.Utilities.Contract;
using Microsoft.Win32;
using MultimediaAddin.ContractHandlers.Dolby.CoreDolby;
using MultimediaAddin.PayloadTypes;
using MultimediaAddin.PayloadTypes.Dolby;
using System;
using System.Management;
using System.Runtime.InteropServices;
using Windows.ApplicationModel;
using Windows.Management.Deployment;

namespace MultimediaAddin.ContractHandlers.Dolby.DolbyAudio
{
    class DolbyHelper
    {
        #region win32 para & struct
        /// <summary>
        /// Passed as dwMilliseconds to WaitForSingleObject or WaitForMultipleObjects, this means
        /// wait with no time limit.
        /// </summary>
        public const uint INFINITE = 0xFFFFFFFF;
        /// <summary>
        /// Predefined root key handle values; this is why RegOpenKeyEx takes hKey as a uint rather
        /// than an IntPtr.
        /// </summary>
        public static uint HKEY_CURRENT_USER = 0x80000001;
        public static uint HKEY_LOCAL_MACHINE = 0x80000002;
        /// <summary>
        /// Filter bits for RegNotifyChangeKeyValue; they can be combined with bitwise OR.
        /// </summary>
        public static int REG_NOTIFY_CHANGE_NAME = 1;// key name changed
        public static int REG_NOTIFY_CHANGE_ATTRIBUTES = 2;//attribute changed 
        public static int REG_NOTIFY_CHANGE_LAST_SET = 4;//value changed
        public static int REG_NOTIFY_CHANGE_SECURITY = 8;
        /// <summary>
        /// Values for the dwOptions argument of RegOpenKeyEx.
        /// </summary>
        public enum RegOption
        {
            NonVolatile = 0x00000000,
            Volatile = 0x00000001,
            CreateLink = 0x00000002,
            BackupRestore = 0x00000004,
            OpenLink = 0x00000008
        }

        /// <summary>
        /// Access mask for RegOpenKeyEx. Read and Execute share the same value, and the WOW64 bits
        /// pick the registry view and are OR'ed with an access right.
        /// </summary>
        [Flags]
        public enum RegSAM
        {
            QueryValue = 0x00000001,
            SetValue = 0x00000002,
            CreateSubKey = 0x00000004,
            EnumerateSubKeys = 0x00000008,
            Notify = 0x00000010,
            CreateLink = 0x00000020,
            WOW64_32Key = 0x00000200,
            WOW64_64Key = 0x00000100,
            WOW64_Res = 0x00000300,
            Read = 0x00020019,
            Write = 0x00020006,
            Execute = 0x00020019,
            AllAccess = 0x000f003f
        }

        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [DllImport(@"kernel32.dll")]
        internal static extern UInt32 WaitForMultipleObjects(UInt32 nCount, IntPtr[] lpHandles, bool bWaitAll, UInt32 dwMilliseconds);

        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern UInt32 WaitForSingleObject(IntPtr hHandle, UInt32 dwMilliseconds);

        /// <summary>
        /// With asynchronous true the call returns at once and hEvent is signalled on the next
        /// change. It returns a Win32 error code, 0 on success.
        /// </summary>
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [DllImport("Advapi32.dll")]
        internal static extern int RegNotifyChangeKeyValue(IntPtr hKey, bool watchSubtree, int notifyFilter, IntPtr hEvent, bool asynchronous);

        /// <summary>
        /// Returns 0 on success and fills phkResult, which must later be released with RegCloseKey.
        /// </summary>
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern int RegOpenKeyEx(uint hKey, string lpSubKey, RegOption dwOptions, RegSAM samDesired, ref IntPtr phkResult);

        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern int RegCloseKey(IntPtr hKey);
        #endregion
        /// <summary>
        /// Produces exactly "True" or "False", the same strings that WriteRegStringTrue and
        /// WriteRegStringFalse store.
        /// </summary>
        public static string BoolStr(bool b)
        {
            if (b)
                return "True";
            return "False";
        }

        /// <summary>
        /// Case-sensitive, culture-aware comparison; two nulls count as equal, and null against a
        /// non-null string does not.
        /// </summary>
        public static bool StrCompareEqual(string strA, string strB)
        {
            return string.Compare(strA, strB) == 0;
        }

        /// <summary>
        /// Case-insensitive, so with the default argument both "TRUE" and "true" match, while null
        /// does not.
        /// </summary>
        public static bool StrCompareTrue(string strA, string strB = "True")
        {
            return string.Compare(strA, strB, true) == 0;
        }

        /// <summary>
        /// The log lines are labelled C for the caller's text, T for type and P for payload, then E
        /// twice, for error code and error description. A null response is logged and gives an
        /// empty string.
        /// </summary>
        public static string FormatResponseLogger(Response response, string com = "")
        {
            if (null == response)
            {
                LogUtil.Logger.Info("Format Response Logger null.");
                return "";
            }
            string log = "\r\nC:" + com + "\r\nT:" + response.Type.ToString() + "\r\nP:" + response.Payload + "\r\nE:" + response.ErrorCode.ToString() + "\r\nE:" + response.ErrorDesc;
            LogUtil.Logger.Info(log);
            return log;
        }

        /// <summary>
        /// Sends a feature status request holding one setting named Audio, switched to "Open" or
        /// "Close". It returns true as soon as the call comes back, whatever the reply says; only
        /// an exception gives false.
        /// </summary>
        public static bool SetEntertainmentSettings(bool enabled)
        {
            try
            {
                var request = new EntertainmentSettingList();
                var item = new EntertainmentSetting();
                item.Name = "Audio";
                item.Switch = enabled ? "Open" : "Close";
                request.Setting.Add(item);
                LogUtil.Logger.Info(request.ToJson());
                var rpcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
                var requestJson = new Request
                {
                    Contract = "SystemManagement.AppScenario",
                    Command = "Set-FeatureStatus",
                    Payload = request.ToJson()
                }.ToJson();
                var responseJson = rpcClient.MakeRequest(requestJson);
                LogUtil.Logger.Info(responseJson);
                return true;
            }
            catch (Exception e) {
                LogUtil.Logger.Info(e.ToString());
                return false;
            }
            
        }
        
        /// <summary>
        /// Both settings use the endpoint as their key and a "name|value" string as their value;
        /// for example, value2 = 3 gives K2_KEY + "|3". The result is true only when the reply has
        /// a payload whose Status() is true. A null payload or any exception gives false.
        /// </summary>
        public static bool SetForteMicSettings(string endpoint, int value2, int value7)
        {
            try
            {
                var request = new DolbySettingsRequest();
                var item2 = new Setting();
                item2.Key = endpoint;
                item2.Value = DolbyForteMicControl.K2_KEY + "|" + value2.ToString();

                var item7 = new Setting();
                item7.Key = endpoint;
                item7.Value = DolbyForteMicControl.K7_KEY + "|" + value7.ToString();

                // The list entry is created here first so that index 0 exists for both settings.
                request.SettingList.Add(new SettingList());
                request.SettingList[0].Setting.Add(item2);
                request.SettingList[0].Setting.Add(item7);
                var rpcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
                var requestJson = new Request
                {
                    Contract = "SystemManagement.Regedit",
                    Command = "Set-ForteMic",
                    Payload = request.ToJson()
                }.ToJson();
                var responseJson = rpcClient.MakeRequest(requestJson);
                LogUtil.Logger.Info(responseJson);
                bool status = false;
                var responsePayload = Response.FromJson(responseJson).Payload;
                if (null != responsePayload)
                {
                    var responseSupportPayload = SerializeUtil.Serialization<ResponseSupportPayload>.FromJson(responsePayload);
                    status = responseSupportPayload.Status();
                }
                LogUtil.Logger.Info(status.ToString());
                return status;
            }
            catch(Exception e)
            {
                LogUtil.Logger.Info(e.ToString());
                return false;
            }
        }
        
        /// <summary>
        /// Same request pattern, with an empty payload, asking whether the three-mode capability is
        /// present; a null payload or any exception gives false.
        /// </summary>
        public static bool GetDolbyThreeModeCapability()
        {
            try
            {
                bool support = false;
                var rpcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
                var request = new Request
                {
                    Contract = "SystemManagement.WMI",
                    Command = "Get-DolbyThreeMode",
                    Payload = string.Empty
                };
                var responseJson = rpcClient.MakeRequest(request.ToJson());
                LogUtil.Logger.Info(responseJson);
                var responsePayload = Response.FromJson(responseJson).Payload;
                if (null != responsePayload)
                {
                    var responseSupportPayload = SerializeUtil.Serialization<ResponseSupportPayload>.FromJson(responsePayload);
                    support = responseSupportPayload.Support();
                }
                LogUtil.Logger.Info(support.ToString());
                return support;
            }
            catch(Exception e)
            {
                LogUtil.Logger.Info(e.ToString());
                return false;
            }
        }
        
        /// <summary>
        /// The literal strings are stored so that readers can test them with StrCompareTrue.
        /// </summary>
        public static void WriteRegStringFalse(string path, string item)
        {
            CommonRequest.WriteRegString(path, item, "False");
        }

        public static void WriteRegStringTrue(string path, string item)
        {
            CommonRequest.WriteRegString(path, item, "True");
        }
        
        /// <summary>
        /// Both overloads write the same VoIPEnabled DWORD; the bool version maps true to 1 and
        /// false to 0.
        /// </summary>
        public static void WriteRegVoIP(int VoIPEnabledValue)
        {
            CommonRequest.WriteRegDword(@"Software\Evritra\VantageService\AddinData\MultimediaAddin\Dolby", "VoIPEnabled", VoIPEnabledValue);
        }

        public static void WriteRegVoIP(bool bVoIPEnabledValue)
        {
            int VoIPEnabledValue = bVoIPEnabledValue ? 1 : 0;
            CommonRequest.WriteRegDword(@"Software\Evritra\VantageService\AddinData\MultimediaAddin\Dolby", "VoIPEnabled", VoIPEnabledValue);
        }

        /// <summary>
        /// The value is stored exactly as given; no range is checked.
        /// </summary>
        public static void WriteRegECourse(int ECourseStatusValue)
        {
            CommonRequest.WriteRegDword(@"Software\Evritra\VantageService\AddinData\MultimediaAddin\Dolby", "ECourseStatus", ECourseStatusValue);
        }

        /// <summary>
        /// Returns true only for the single package name compared below, when an installed copy
        /// with a healthy status has a version below 10.2006. For example, 10.2005.x or 9.x gives
        /// true, while 10.2006.0 gives false. The empty user id asks for the current user's
        /// packages. Any other name, or any error, gives false.
        /// </summary>
        public static bool OldUICheck(string packageName)
        {
            try
            {
                PackageManager pkgMgrAppx = new PackageManager();
                var pkg = pkgMgrAppx.FindPackagesForUser("", packageName);
                foreach (Package item in pkg)
                {
                    // Packages whose status check fails are skipped, so a damaged install never
                    // counts as old.
                    if (item.Status.VerifyIsOK())
                    {
                        LogUtil.Logger.Info("Current UI version: " + item.Id.Version.Major.ToString() + "." + item.Id.Version.Minor.ToString() + "." + item.Id.Version.Build.ToString());

                        if (StrCompareEqual(packageName, "E046963F.EvritraCompanion_k1h2ywk1493x8"))
                        {
                            if (item.Id.Version.Major < 10 || (item.Id.Version.Major == 10 && item.Id.Version.Minor < 2006))
                                return true;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                LogUtil.Logger.Error("OldUICheck failed: " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// True only when the validator reports VALID. Any other status is logged and gives false,
        /// as does an exception.
        /// </summary>
        public static bool XmlValidate(string path)
        {
            try
            {
                XMLFileValidator xmlFileValidator = new XMLFileValidator();

                TrustStatus trustStatusObject = xmlFileValidator.GetTrustStatus(path);
                if (trustStatusObject != TrustStatus.VALID)
                {
                    LogUtil.Logger.Info(string.Format("*** {0} is not valid ： {1} !***", path, trustStatusObject));
                    return false;
                }
                return true;
            }
            catch(Exception e)
            {
                LogUtil.Logger.Error("XmlValidate failed: " + e.Message);
            }
            return false;
        }

        // 判断硬件是否存在
        public static bool GetDriverAvaliable()
        {
            // Two WMI passes. The first looks at sound devices whose lower-cased caption or name
            // contains one of four vendor substrings. The second, run only if the first finds
            // nothing, looks at PnP entities whose caption or name contains one of two fixed
            // markers, compared case-sensitively. A matching device counts if Status is "OK" or
            // StatusInfo is 3. The first match returns true; no match or any exception returns
            // false.
            try
            {
                using (var searcher = new ManagementObjectSearcher("select * from Win32_SoundDevice"))
                {
                    foreach (var item in searcher.Get())
                    {
                        // ToString on a missing property throws here, and the catch then returns
                        // false for the whole scan, not just for this device.
                        var caption = item["Caption"].ToString().ToLowerInvariant();
                        var name = item["Name"].ToString().ToLowerInvariant();
                        if (caption.Contains("realtek") ||
                            name.Contains("realtek") ||
                            caption.Contains("synaptics") ||
                            name.Contains("synaptics") ||
                            caption.Contains("conexant") ||
                            name.Contains("conexant") ||
                            caption.Contains("senary") ||
                            name.Contains("senary"))
                        {
                            // Status "OK" is enough on its own; otherwise StatusInfo must parse to
                            // 3, and a non-numeric StatusInfo throws and ends the scan with false.
                            if (StrCompareEqual(item["Status"].ToString(), "OK") ||
                                int.Parse(item["StatusInfo"].ToString()) == 3)
                            {
                                LogUtil.Logger.Info("GetDriverAvaliable: avaliable!");
                                return true;
                            }
                        }
                    }
                }

                using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity"))
                {
                    foreach (var item in searcher.Get())
                    {
                        // Here each property is null-checked, so a missing value skips the device
                        // instead of ending the scan.
                        var caption = item["Caption"]?.ToString();
                        var name = item["Name"]?.ToString();
                        if ((caption != null && caption.Contains("SoundWire DSP Streaming Device")) ||
                            (name != null && name.Contains("SoundWire DSP Streaming Device")) ||
                            (caption != null && caption.Contains("DolbyAPO")) ||
                            (name != null && name.Contains("DolbyAPO")))
                        {
                            var status = item["Status"]?.ToString();
                            var statusinfo = item["StatusInfo"]?.ToString();
                            if ((status != null && StrCompareEqual(status, "OK")) ||
                                (statusinfo != null && int.Parse(statusinfo) == 3))
                            {
                                LogUtil.Logger.Info("GetDriverAvaliable: avaliable!");
                                return true;
                            }
                        }

                    }
                }
            }
            catch(Exception e)
            {
                LogUtil.Logger.Error("GetDriverAvaliable failed:" + e.Message);
            }
            return false;
        }

        //专用于Dolby AudioSetting的generateResponse，与其他sa_module通用的generateResponse不同的是payload将直接传入,不用转成json.
        public static Response GenerateResponse(string payload, ResponseType type = ResponseType.Contract, int errorCode = 0, string error = "")
        {
            // The payload string goes in unchanged. The defaults give error code 0 and "Succeed".
            // A non-zero errorCode and non-empty error text replace them separately, so errorCode
            // 5 with no text gives 5 with "Succeed".
            var response =  new Response
            {
                ErrorCode = 0x00,
                ErrorDesc = "Succeed",
                Payload = payload,
                Type = type
            };
            if(errorCode != 0)
            {
                response.ErrorCode = errorCode;
            }
            if (error != "")
            {
                response.ErrorDesc = error;
            }

            return response;
        }
    }
}
