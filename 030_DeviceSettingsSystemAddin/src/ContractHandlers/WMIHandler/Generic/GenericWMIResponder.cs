/*
 * Serves generic WMI-backed device queries: precision touchpad support, a Dolby mode flag and the
 * Fn/Ctrl key swap. GenericWMIResponder.HandleCommand dispatches each command to a private helper
 * that builds a payload object and returns it as JSON, and unknown commands get
 * CommandNotSupported. The touchpad and Dolby helpers ask HotKeyUtilityAgent and DolbyAudioAgent,
 * which query the same WMI utility class with different datatype arguments and test the returned
 * number. The Fn/Ctrl helpers go through FnCtrlAgent, whose static fields cache whether support
 * was probed, the probe result and the last known status. GetSupport must run before GetStatus or
 * SetStatus will reach the firmware.
 */
using DeviceSettingsSystemAddin.PayloadTypes;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Management;

namespace DeviceSettingsSystemAddin.ContractHandlers.WMIHandler.Generic
{
    /// <summary>
    /// Wraps a BIOS WMI class whose methods return a 32-bit word with bit 31 as the call's status
    /// flag. Its three static fields are shared by every caller in the process.
    /// </summary>
    public class FnCtrlAgent
    {
        /// <summary>
        /// Set once GetSupport has probed the firmware, even when that probe failed; GetStatus and
        /// SetStatus refuse to act until it is true.
        /// </summary>
        static bool init = false;
        /// <summary>
        /// Cached result of the capability probe; it is false both when the feature is unsupported
        /// and when the probe failed.
        /// </summary>
        static bool support = false;
        /// <summary>
        /// Last known swap state: 0 after an off write or a read of bit 0 clear, 1 for on, and -1
        /// when unknown or after a failed write. Returned unchanged whenever a call is refused.
        /// </summary>
        static int status = -1;

        /// <summary>
        /// Namespace and class joined by a colon, so ManagementPath addresses the class directly.
        /// </summary>
        private const string WMIPath = @"root\WMI:EVRITRA_BIOS_ASSISTANT";

        /// <summary>
        /// Returns bit number bitIndex of flags; for example 0x80000008 gives 1 for bits 31 and 3.
        /// </summary>
        static int GetIntegerSomeBit(UInt32 flags, int bitIndex)
        {
            // The cast comes after the shift, so a value with bit 31 set can become negative, but
            // masking with 1 still yields only 0 or 1.
            return (int)(flags >> bitIndex) & 1;
        }

        /// <summary>
        /// Invokes GetCapabilityValue on the first WMI instance and returns from inside the loop,
        /// so later instances are never consulted. Returns false when there are no instances or
        /// when any exception is thrown.
        /// </summary>
        private static bool GetCapabilityValue()
        {
            try
            {
                ManagementClass mc = new ManagementClass(new ManagementPath(WMIPath));
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    UInt32 result = Convert.ToUInt32(mo.InvokeMethod("GetCapabilityValue", null, null)["Data"]);
                    LogUtil.Logger.Info($"GetCapabilityValue: result : {result}");
                    // Bit 31 clear means the firmware call itself failed, so the support bit is
                    // not examined.
                    if (GetIntegerSomeBit(result, 31) == 0)
                    {
                        LogUtil.Logger.Info($"GetCapabilityValue: result status : Fail");
                        return false;
                    }
                    // Bit 3 is the support flag once the status bit is set: 0x80000000 returns
                    // false, while 0x80000008 returns true.
                    if (GetIntegerSomeBit(result, 3) != 1)
                    {
                        LogUtil.Logger.Info($"GetCapabilityValue: result support : Fail");
                        return false;
                    }
                    else
                    {
                        LogUtil.Logger.Info($"GetCapabilityValue: result support : Success");
                        return true;
                    }
                }
                LogUtil.Logger.Info("GetCapabilityValue: false");
                return false;
            }
            catch (ManagementException e)
            {
                LogUtil.Logger.Info("GetCapabilityValue ManagementException: " + e.Message);
                return false;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("GetCapabilityValue Exception: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads the swap state into st through the ref parameter; GetStatus passes the shared
        /// status field, so a successful read updates the cache directly. st is left untouched when
        /// the call fails.
        /// </summary>
        private static bool GetValue(ref int st)
        {
            try
            {
                ManagementClass mc = new ManagementClass(new ManagementPath(WMIPath));
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    ManagementBaseObject parametersToGetData = mo.GetMethodParameters("GetValue");
                    // IndexData 1 selects the value read here, and SetValue writes the same index.
                    parametersToGetData["IndexData"] = 1;
                    UInt32 result = Convert.ToUInt32(mo.InvokeMethod("GetValue", parametersToGetData, null)["Data"]);
                    LogUtil.Logger.Info($"GetValue: result : {result}");
                    if (GetIntegerSomeBit(result, 31) == 0)
                    {
                        LogUtil.Logger.Info($"GetValue: result status : Fail");
                        return false;
                    }
                    // With bit 31 set, bit 0 holds the state: 0x80000001 sets st to 1, and
                    // 0x80000000 sets it to 0. The two checks cover both values of bit 0, so the
                    // first instance always ends the loop.
                    if (GetIntegerSomeBit(result, 0) == 0)
                    {
                        LogUtil.Logger.Info($"GetValue: result support : Disabled");
                        st = 0;
                        return true;
                    }
                    if (GetIntegerSomeBit(result, 0) == 1)
                    {
                        LogUtil.Logger.Info($"GetValue: result support : Enabled");
                        st = 1;
                        return true;
                    }
                }
                LogUtil.Logger.Info("GetValue: false");
                return false;
            }
            catch (ManagementException e)
            {
                LogUtil.Logger.Info("GetValue ManagementException: " + e.Message);
                return false;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("GetValue Exception: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes on to index 1 and judges success only by bit 31 of ReturnData; the other bits are
        /// not examined.
        /// </summary>
        private static bool SetValue(int on)
        {
            try
            {
                ManagementClass mc = new ManagementClass(new ManagementPath(WMIPath));
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    ManagementBaseObject parametersToSetData = mo.GetMethodParameters("SetValue");
                    parametersToSetData["IndexData"] = 1;
                    parametersToSetData["ValueData"] = on;
                    UInt32 result = Convert.ToUInt32(mo.InvokeMethod("SetValue", parametersToSetData, null)["ReturnData"]);
                    LogUtil.Logger.Info($"SetValue: result : {result}");
                    if (GetIntegerSomeBit(result, 31) == 0)
                    {
                        LogUtil.Logger.Info($"SetValue: result status : Fail");
                        return false;
                    }
                    if (GetIntegerSomeBit(result, 31) == 1)
                    {
                        LogUtil.Logger.Info($"SetValue: result status : Success");
                        return true;
                    }
                }
                LogUtil.Logger.Info("SetValue: false");
                return false;
            }
            catch (ManagementException e)
            {
                LogUtil.Logger.Info("SetValue ManagementException: " + e.Message);
                return false;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("SetValue Exception: " + e.Message);
                return false;
            }
        }

        private static bool SetValueOff()
        {
            return SetValue(0);
        }

        private static bool SetValueOn()
        {
            return SetValue(1);
        }
        
        /// <summary>
        /// A one-shot probe: init is set before probing, so a failed probe is cached as
        /// unsupported. Later calls return the cached value without touching WMI again.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static bool GetSupport()
        {
            if (init)
            {
                return support;
            }
            try
            {
                init = true;
                support = GetCapabilityValue();
            }
            catch (ManagementException e)
            {
                LogUtil.Logger.Info("GetSupport ManagementException " + e.Message);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("GetSupport Exception " + e.Message);
            }
            return support;
        }

        /// <summary>
        /// Returns -1, the initial status, until GetSupport has run and found support. After that
        /// it re-reads the firmware on each call, and a failed read returns the previous status.
        /// </summary>
        public static int GetStatus()
        {
            if (!init)
            {
                LogUtil.Logger.Info("GetStatus not init.");
                return status;
            }
            if (!support)
            {
                LogUtil.Logger.Info("GetStatus not support.");
                return status;
            }
            GetValue(ref status);
            return status;
        }

        /// <summary>
        /// Only 0 and 1 reach the firmware. Any other value returns the current status unchanged,
        /// e.g. SetStatus(2) after a successful enable returns 1. A failed write resets the cached
        /// status to -1.
        /// </summary>
        public static int SetStatus(int value)
        {
            if (!init)
            {
                LogUtil.Logger.Info("SetStatus not init.");
                return status;
            }
            if (!support)
            {
                LogUtil.Logger.Info("SetStatus not support.");
                return status;
            }
            if (value == 0)
            {
                bool succ = SetValueOff();
                status = (succ) ? 0 : -1;
            }
            else if (value == 1)
            {
                bool succ = SetValueOn();
                status = (succ) ? 1 : -1;
            }
            return status;
        }
    }

    /// <summary>
    /// Dispatches the generic WMI commands; reportProgress is not used because every response is
    /// synchronous.
    /// </summary>
    public class GenericWMIResponder
    {
        public static Response HandleCommand(Request request, Action<Response> reportProgress)
        {
            LogUtil.Logger.Info($"Generic WMI handle command {request.Command}");
            Response response = new Response
            {
                ErrorCode = 0,
                ErrorDesc = "Succeed",
                Payload = string.Empty,
                Type = ResponseType.Sync
            };

            // Only the Set command reads request.Payload; the Get commands ignore it.
            switch (request.Command)
            {
                case DeviceSettings.GetPrecisionTouchPadCommand:
                    response.Payload = GetPrecisionTouchPad().ToJson();
                    break;
                case DeviceSettings.GetDolbyThreeModeCommand:
                    response.Payload = GetDolbyThreeMode().ToJson();
                    break;
                case DeviceSettings.GetFnCtrlSwapCommand:
                    response.Payload = GetFnCtrlSwap().ToJson();
                    break;
                case DeviceSettings.SetFnCtrlSwapCommand:
                    response.Payload = SetFnCtrlSwap(request.Payload).ToJson();
                    break;
                default:
                    response.ErrorCode = (int)MethodResult.CommandNotSupported;
                    response.ErrorDesc = "CommandNotSupported";
                    break;
            }
            return response;
        }

        /// <summary>
        /// The error code switches to Success before the agent call. The agent catches its own WMI
        /// errors and returns false, so a failing query still yields Success with Supported "0".
        /// </summary>
        private static SettingsResponse GetPrecisionTouchPad()
        {
            var response = new SettingsResponse();

            var cmdRetCode = new Setting { Key = DeviceSettings.ErrorCodeToString(), Value = ((int)MethodResult.OperationFailed).ToString() };
            var isSupported = new Setting { Key = DeviceSettings.Supported, Value = "0" };

            try
            {
                cmdRetCode.Value = ((int)MethodResult.Success).ToString();

                bool supported = HotKeyUtilityAgent.GetPrecisionTouchPadSupport();
                isSupported.Value = supported ? "1" : "0";
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"GetPrecisionTouchPad error {e.Message}");
            }
            
            response.SettingList.Add(cmdRetCode);
            response.SettingList.Add(isSupported);
            return response;
        }

        /// <summary>
        /// Follows the same pattern as the touchpad query: Success, plus Supported "1" or "0" from
        /// the Dolby agent's check.
        /// </summary>
        private static SettingsResponse GetDolbyThreeMode()
        {
            var response = new SettingsResponse();

            var cmdRetCode = new Setting { Key = DeviceSettings.ErrorCodeToString(), Value = ((int)MethodResult.OperationFailed).ToString() };
            var isSupported = new Setting { Key = DeviceSettings.Supported, Value = "0" };

            try
            {
                cmdRetCode.Value = ((int)MethodResult.Success).ToString();

                bool supported = DolbyAudioAgent.GetDolbyThreeMode();
                isSupported.Value = supported ? "1" : "0";
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"GetDolbyThreeMode error {e.Message}");
            }

            response.SettingList.Add(cmdRetCode);
            response.SettingList.Add(isSupported);
            return response;
        }

        /// <summary>
        /// GetSupport is called first because GetStatus returns -1 until the one-time support probe
        /// has run. If anything throws, the response is returned as filled so far.
        /// </summary>
        private static FnCtrlResponse GetFnCtrlSwap()
        {
            var response = new FnCtrlResponse();
            try
            {
                response.Support = FnCtrlAgent.GetSupport();
                response.Status = FnCtrlAgent.GetStatus();
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"GetFnCtrlSwap error {e.Message}");
            }
            return response;
        }

        /// <summary>
        /// Expects a JSON FnCtrlRequest whose Status is the desired state. A payload that
        /// deserializes to null returns the new, unfilled response without probing support.
        /// </summary>
        private static FnCtrlResponse SetFnCtrlSwap(string payload)
        {
            var response = new FnCtrlResponse();
            try
            {
                var request = Evritra.VantageService.Utilities.SerializeUtil.Serialization<FnCtrlRequest>.FromJson(payload);
                if (request == null)
                {
                    LogUtil.Logger.Error("SetFnCtrlSwap json null.");
                    return response;
                }
                // Probing support first is required; without it, SetStatus would refuse and return
                // -1.
                response.Support = FnCtrlAgent.GetSupport();
                response.Status = FnCtrlAgent.SetStatus(request.Status);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"GetFnCtrlSwap error {e.Message}");
            }
            return response;
        }
    }

    public class DolbyAudioAgent
    {
        [ExcludeFromCodeCoverage]
        public static bool GetDolbyThreeMode()
        {
            bool result = false;
            try
            {
                // Each instance of the utility class is queried in turn until one reports the
                // expected value.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\wmi", "SELECT * FROM EVRITRA_UTILITY_DATA"))
                {
                    foreach (ManagementObject managementObject in searcher.Get())
                    {
                        ManagementBaseObject inParameters = managementObject.GetMethodParameters("GetIfSupportOrVersion");
                        // Only an exact Data of 21 for datatype 10 counts as supported. Any other
                        // value, a null result or an exception leaves the result false.
                        inParameters["datatype"] = 10;
                        ManagementBaseObject outParameters = managementObject.InvokeMethod("GetIfSupportOrVersion", inParameters, null);
                        if (outParameters != null)
                        {
                            // The unboxing cast needs Data to arrive as a UInt32; any other type
                            // throws InvalidCastException, which the general catch logs.
                            UInt32 retdata = (UInt32)outParameters["Data"];
                            if (retdata == 21)
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (ManagementException e)
            {
                 LogUtil.Logger.Error("GetDolbyThreeMode ManagementException " + e.Message);
            }
            catch (Exception e)
            {
                 LogUtil.Logger.Error("GetDolbyThreeMode Exception " + e.Message);
            }
            return result;
        }
    }

    public class HotKeyUtilityAgent
    {
        [ExcludeFromCodeCoverage]
        public static bool GetPrecisionTouchPadSupport()
        {
            bool result = false;
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\wmi", "SELECT * FROM EVRITRA_UTILITY_DATA"))
                {
                    foreach (ManagementObject managementObject in searcher.Get())
                    {
                        ManagementBaseObject inParameters = managementObject.GetMethodParameters("GetIfSupportOrVersion");
                        // Unlike the Dolby check, this is a threshold: Data of 24 or more means
                        // supported, so 23 gives false and 30 gives true.
                        inParameters["datatype"] = 18;
                        ManagementBaseObject outParameters = managementObject.InvokeMethod("GetIfSupportOrVersion", inParameters, null);
                        if (outParameters != null)
                        {
                            UInt32 retdata = (UInt32)outParameters["Data"];
                            if (retdata >= 24)
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (ManagementException e)
            {
                LogUtil.Logger.Error("GetPrecisionTouchPadSupport ManagementException " + e.Message);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("GetPrecisionTouchPadSupport Exception " + e.Message);

            }
            return result;
        }
    }
}
