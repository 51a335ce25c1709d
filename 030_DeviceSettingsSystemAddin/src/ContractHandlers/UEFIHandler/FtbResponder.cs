/*
 * Answers flip-to-boot requests by reading or writing a UEFI setting through UEFIProxy.
 * HandleCommand logs the request, builds a synchronous success Response and dispatches on the
 * command. Capability queries go to GetCapability, enable and disable go to SetSettings, and any
 * other command returns CommandNotSupported with an empty payload. Each helper returns a
 * SettingsResponse whose JSON becomes the payload, so for known commands the outer ErrorCode stays
 * 0 and the real outcome travels in the error-code setting. Both helpers raise the privilege with
 * UEFIProxy.SetPrivilege(true) before the UEFI call and lower it again afterwards.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DeviceSettingsSystemAddin.ContractHandlers.UEFIHandler.FlipToBoot;
using DeviceSettingsSystemAddin.Helper;
using DeviceSettingsSystemAddin.PayloadTypes;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;

namespace DeviceSettingsSystemAddin.ContractHandlers.UEFIHandler
{
    class FtbResponder
    {
        public static Response HandleCommand(Request request, Action<Response> reportProgress)
        {
            LogUtil.Logger.Info($"ftb {request.ToIntentedJson()}");
            // The defaults describe success, and only the default branch overrides ErrorCode and
            // ErrorDesc, so helper failures show up inside the payload rather than in the Response
            // itself.
            Response response = new Response
            {
                ErrorCode = 0,
                ErrorDesc = "Succeed",
                Payload = string.Empty,
                Type = ResponseType.Sync
            };

            switch (request.Command)
            {
                case DeviceSettings.GetCapabilityCommand:
                    response.Payload = GetCapability().ToJson();
                    break;
                case DeviceSettings.EnableFeatureStateCommand:
                    response.Payload = SetSettings(true).ToJson();
                    break;
                case DeviceSettings.DisableFeatureStateCommand:
                    response.Payload = SetSettings(false).ToJson();
                    break;
                default:
                    response.ErrorCode = (int)MethodResult.CommandNotSupported;
                    response.ErrorDesc = "CommandNotSupported";
                    break;
            }

            LogUtil.Logger.Info($"ftb {response.ToIntentedJson()}");
            return response;
        }

        #region Private Method
        [ExcludeFromCodeCoverage]
        private static SettingsResponse GetCapability()
        {
            // The settings start pessimistic: error code OperationFailed, Supported "0" and mode
            // OperationFailed. An ARM machine or a failed privilege elevation returns them
            // unchanged.
            Setting cmdRetCode = new Setting { Key = DeviceSettings.ErrorCodeToString(), Value = ((int)MethodResult.OperationFailed).ToString() };
            Setting isSupported = new Setting { Key = DeviceSettings.Supported, Value = "0" };
            Setting currentMode = new Setting { Key = DeviceSettings.CurrentMode, Value = ((int)MethodResult.OperationFailed).ToString() };
            try
            {
                if (Processor.IsARMArchitecture())
                {
                    LogUtil.Logger.Error("This is ARM architecture. Not support FlipToBoot now");
                }
                else
                {
                    // UEFI data is only read once the privilege is enabled; if enabling fails,
                    // nothing is queried and the defaults are returned.
                    if (!UEFIProxy.SetPrivilege(true))
                    {
                        LogUtil.Logger.Error($"UEFI SetPrivilege error");
                    }
                    else
                    {
                        LogUtil.Logger.Info("SetPrivilege success");

                        if (!UEFIProxy.IsUefiMode())
                        {
                            LogUtil.Logger.Warn("legacy bios");
                            isSupported.Value = "0";
                            cmdRetCode.Value = ((int)MethodResult.NotSupport).ToString();
                        }
                        else
                        {
                            LogUtil.Logger.Info("UEFI BIOS");
                            int ret = UEFIProxy.GetDataFromUefi();
                            // Only 0 or 1 counts as a valid current mode and marks the feature
                            // supported. Any other value, e.g. -1, is still copied into
                            // currentMode but with Supported "0". In both cases the error code
                            // becomes Success because the read itself completed.
                            if (ret == 1 || ret == 0)
                            {
                                isSupported.Value = "1";
                                currentMode.Value = ret.ToString();
                            }
                            else
                            {
                                isSupported.Value = "0";
                                currentMode.Value = ret.ToString();
                            }
                            cmdRetCode.Value = ((int)MethodResult.Success).ToString();
                        }
                        // The privilege is lowered on both the legacy-BIOS path and the UEFI path
                        // once the query is done.
                        UEFIProxy.SetPrivilege(false);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception replaces only the error code with UnhandledException and keeps
                // whatever Supported and mode values were already set.
                cmdRetCode.Value = ((int)MethodResult.UnhandledException).ToString();
                LogUtil.Logger.Error($"UEFI GetCapability error {e.Message}");
            }

            // The three settings always appear in this fixed order: error code, Supported, current
            // mode.
            return new SettingsResponse { SettingList = { cmdRetCode, isSupported, currentMode } };
        }

        private static SettingsResponse SetSettings(bool enable)
        {
            // Defaults to NotSupport; SetDataFromUefi returning 0 is the only case mapped to
            // Success, and any other return keeps NotSupport.
            Setting cmdRetCode = new Setting { Key = DeviceSettings.ErrorCodeToString(), Value = ((int)MethodResult.NotSupport).ToString() };
            try
            {
                // The result of SetPrivilege does not gate the write here; SetDataFromUefi is
                // called whether or not elevation succeeded.
                UEFIProxy.SetPrivilege(true);
                cmdRetCode.Value = UEFIProxy.SetDataFromUefi(enable) == 0 ? ((int)MethodResult.Success).ToString() : ((int)MethodResult.NotSupport).ToString();
                UEFIProxy.SetPrivilege(false);
                
            }
            catch (Exception e)
            {
                cmdRetCode.Value = ((int)MethodResult.UnhandledException).ToString();
                LogUtil.Logger.Error($"UEFI SetPrivilege error {e.Message}");
            }

            return new SettingsResponse { SettingList = { cmdRetCode } };
        }
        #endregion
    }
}
