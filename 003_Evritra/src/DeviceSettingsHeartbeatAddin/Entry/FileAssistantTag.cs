/*
 * Keeps a per-user registry tag for File Assistant in step with a device filter hypothesis, and
 * exposes handlers that delete or set that tag. UpdateFileAssistantTagByHypothesis asks the device
 * filter contract over RPC to evaluate HypothesisGroups.FileAssistant, and only a parsed false
 * removes the tag. DeleteTagInRegistry is the shared removal step, used both by that check and by
 * DeleteFileAssitantTagHandler. EnableFileAssitantTagHandler writes the string "true" and creates
 * the key when it is missing. Both handlers return an Ok foreground Response on success, or a
 * Response carrying the exception's HResult and message on failure.
 */
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.SerializeUtil;
using Microsoft.Win32;
using System;
using DeviceSettingsHeartbeatAddin.Model;
using RpcClient = GarneVel.RpcClient;

namespace DeviceSettingsHeartbeatAddin.Entry
{
    internal class FileAssistantTag
    {
        /// <summary>
        /// Update The File Assistant Tag By Hypothesis
        /// </summary>
        public static void UpdateFileAssistantTagByHypothesis()
        {
            LogUtil.Logger.Info("UpdateFileAssistantTagByHypothesis enter");
            try
            {

                // The client is bound to the service identified by this fixed id; every request in
                // this method goes through it.
                RpcClient client = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
                // device filter
                Request request = new Request() { Contract = "Utilities.DeviceFilter", Command = "calc", Payload = @"{""var"": ""HypothesisGroups.FileAssistant""}" };
                // The reply is an envelope Response whose Payload holds the device filter's own
                // JSON, so it is parsed twice.
                string commandResult = client.MakeRequest(request.ToJson());
                Response jsonRes = Response.FromJson(commandResult);

                DevFilterResponse devFilterResponse = DevFilterResponse.FromJson(jsonRes.Payload);
                // Only a non-null result that parses as a boolean string counts as a hypothesis.
                // True leaves the registry untouched and false removes the tag, and both return
                // early. A null or unparsable result falls through to the "no hypothesis" log.
                if (devFilterResponse.Result != null && bool.TryParse((string)devFilterResponse.Result, out bool result))
                {
                    LogUtil.Logger.Info($"UpdateFileAssistantTagByHypothesis:: {result}");
                    if (!result)
                    {
                        DeleteTagInRegistry();
                    }
                    return;
                }
                LogUtil.Logger.Info($"UpdateFileAssistantTagByHypothesis:: no hypothsis");

            }
            catch (Exception ex)
            {
                // Failures in the RPC call, parsing or deletion are logged here and not rethrown,
                // so callers never see an exception from this method.
                LogUtil.Logger.Info($"UpdateFileAssistantTagByHypothesis has an exception");
            }
            return;
        }

        /// <summary>
        /// Delete the File Assistant Tag in Registry
        /// </summary>
        private static void DeleteTagInRegistry()
        {
            // Write Registry
            using (RegistryKey RegKey = Registry.CurrentUser.OpenSubKey(FILEASSISTANT_TAG_REGPATH, true))
            {
                // A missing key means there is no tag to remove, so nothing is done.
                if (RegKey != null)
                {
                    // DeleteValue with no second argument throws ArgumentException when the value
                    // is absent; callers rely on their own catch blocks for that case.
                    RegKey.DeleteValue(FILEASSISTANT_TAG_REGVALUE);
                    LogUtil.Logger.Log(LogUtil.Logger.Level.Info, "File Assistant is disabled");
                    RegKey.Close();
                }
            }
        }

        /// <summary>
        /// On success the Response gets ErrorCode Ok and Type Forground. On any exception,
        /// including an absent value, the Response carries the exception's HResult and message and
        /// leaves Type at its default.
        /// </summary>
        public static Response DeleteFileAssitantTagHandler(string payload, Action<Response> progressCallback)
        {
            try
            {
                DeleteTagInRegistry();
                return new Response
                {
                    ErrorDesc = string.Empty,
                    ErrorCode = (int)AddInConstants.ErrorCode.Ok,
                    Type = ResponseType.Forground
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Log(LogUtil.Logger.Level.Info, "Fatal error to load server file");
                return new Response
                {
                    ErrorCode = ex.HResult,
                    ErrorDesc = ex.Message
                };
            }
        }

        public static Response EnableFileAssitantTagHandler(string payload, Action<Response> progressCallback)
        {
            try
            {
                // Write Registry
                using (RegistryKey RegKey = Registry.CurrentUser.OpenSubKey(FILEASSISTANT_TAG_REGPATH, true))
                {
                    if (RegKey != null)
                    {
                        object value = RegKey.GetValue(FILEASSISTANT_TAG_REGVALUE);
                        // The comparison is an exact, case-sensitive string match. A stored
                        // "True", or a DWORD 1 whose ToString is "1", is overwritten with the
                        // string "true".
                        if (value != null && value.ToString() == "true")
                        {
                            LogUtil.Logger.Log(LogUtil.Logger.Level.Info, "File Assistant is already enabled");
                        }
                        else
                        {
                            RegKey.SetValue(FILEASSISTANT_TAG_REGVALUE, "true");
                            LogUtil.Logger.Log(LogUtil.Logger.Level.Info, "File Assistant is enabled");
                        }
                        RegKey.Close();
                    }
                    else
                    {
                        // CreateSubKey also creates any missing parent keys under
                        // HKEY_CURRENT_USER and returns a writable key.
                        RegistryKey RegKeyCreated = Registry.CurrentUser.CreateSubKey(FILEASSISTANT_TAG_REGPATH);
                        RegKeyCreated.SetValue(FILEASSISTANT_TAG_REGVALUE, "true");
                        LogUtil.Logger.Log(LogUtil.Logger.Level.Info, "File Assistant is enabled");
                        RegKeyCreated.Close();
                    }
                }

                return new Response
                {
                    ErrorDesc = string.Empty,
                    ErrorCode = (int)AddInConstants.ErrorCode.Ok,
                    Type = ResponseType.Forground
                };
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Log(LogUtil.Logger.Level.Info, "Fatal error to load server file");
                return new Response
                {
                    ErrorCode = ex.HResult,
                    ErrorDesc = ex.Message
                };
            }
        }

        #region private
        /// <summary>
        /// These are mutable public static fields, and both registry handlers and
        /// DeleteTagInRegistry read them on every call.
        /// </summary>
        public static string FILEASSISTANT_TAG_REGPATH = @"SOFTWARE\\Evritra\\VantageService\\UserTags";
        public static string FILEASSISTANT_TAG_REGVALUE = "System.Profile.FileAssistant";
        #endregion
    }
}
