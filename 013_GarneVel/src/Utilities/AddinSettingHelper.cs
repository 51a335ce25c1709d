/*
 * Reads and writes per-user key/value settings by sending them through an RPC client to a service
 * contract and interpreting the reply. Each public call builds a LocalSetting tagged with the
 * current Windows user (short account name plus SID), serializes it into a Request whose command
 * names the operation, and deserializes the Response. Failures of any kind, including a reply
 * carrying error code 498, are logged and returned to callers as false or null rather than thrown.
 */
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.Contract.LocalConfig;
using Evritra.VantageService.Utilities.Impersonate;
using Evritra.VantageService.Utilities.SerializeUtil;
using System;
using System.Security.Principal;

namespace GarneVel.Utilities
{
    public class AddinSettingHelper
    {
        /// <summary>
        /// Returns true only when the service replies with a payload equal to "true", ignoring
        /// case. Any other payload, or an exception, gives false.
        /// </summary>
        public static bool WriteCurrentUser(string key, string value)
        {
            try
            {
                var result = MakeRpcRequest(GenerateLocalSetting(key, value), "WriteSetting");
                return result.Payload.Equals("true", StringComparison.CurrentCultureIgnoreCase);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while WriteCurrentUser({key}, {value}). ErrMsg:{ex.Message}");
            }

            return false;
        }

        /// <summary>
        /// Returns the payload as is when it is not JSON. Otherwise it reads the payload as a
        /// serialized LocalSetting and returns its Value. An exception also gives null, so a null
        /// result can mean either an empty value or a failed call.
        /// </summary>
        public static string? ReadCurrentUser(string key)
        {
            try
            {
                var response = MakeRpcRequest(GenerateLocalSetting(key), "ReadSetting");
                return !JsonUtil.IsJson(response.Payload) ? response.Payload :
                    Serialization<LocalSetting>.FromJson(response.Payload).Value;
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Exception while ReadCurrentUser(" + key + ". ErrMsg:" + ex.Message);
            }

            return null;
        }

        private static LocalSetting GenerateLocalSetting(string key, string? value = null, bool isGlobal = false)
        {
            return new LocalSetting
            {
                Key = key,
                Value = value,
                Component = "VantageShell",
                UserName = isGlobal ? "Global" : GetCurrentUser()
            };
        }

        private static string GetCurrentUser()
        {
            try
            {
                using (new ImpersonateHelper())
                {
                    using (var identity = WindowsIdentity.GetCurrent())
                    {
                        var fullName = identity.Name;
                        var fullSid = string.Empty;
                        var name = fullName.Substring(fullName.LastIndexOf('\\') + 1);

                        if (identity.User != null)
                        {
                            fullSid = identity.User.Value;
                        }

                        return name + ":" + fullSid;

                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error(ex.Message);
                return "UNKNOWN";
            }
        }

        /// <summary>
        /// Creates a new client on each call. Error code 498 is raised as an exception carrying
        /// ErrorDesc, so the public callers' catch blocks handle it. Other error codes are returned
        /// unchanged.
        /// </summary>
        private static Response MakeRpcRequest(LocalSetting localSetting, string command)
        {
            var client = new GarneVel.RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");


            var request = new Request
            {
                Contract = "GarneVel.AddinSetting",
                Command = command,
                Payload = localSetting.ToJson(),
            };

            var responseStr = client.MakeRequest(request.ToJson());
            var response = Serialization<Response>.FromJson(responseStr);
            if (response.ErrorCode == 498)
            {
                throw new Exception(request.Command + " exception:" + response.ErrorDesc);
            }
            return response;
        }
    }
}
