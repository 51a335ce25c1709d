/*
 * Serves a host app's JSON calls for sign-in, profile and secret operations. Most entry points
 * deserialize inputJson into a request type, create a fresh EvritraIdSSO for that request's app
 * id, make one call, and copy the returned fields into a response payload that is serialized back.
 * No state is kept between calls, and each call builds its own client. The secret and profile
 * writers go through two private dispatchers that pick the service call by an API-name string.
 * Browser-login requests get an immediate fixed reply and queue a telemetry report on the thread
 * pool, while browser login user info is kept in per-user add-in settings instead. For most entry
 * points a true return means only that the reply was built; the outcome of the operation is in the
 * payload's Success and Status.
 */
using System;
using System.Reflection;
using Evritra.Account.SSO;
using Evritra.Account.SSO.Response;
using Evritra.VantageService.Utilities;
using VeldeVik.PayloadTypes.Request;
using VeldeVik.PayloadTypes.Response;
using Newtonsoft.Json;
using RequestTokenResponse = VeldeVik.PayloadTypes.Response.RequestTokenResponse;
using SSOResponse = VeldeVik.PayloadTypes.Response.SSOResponse;
using UserProfileResponse = VeldeVik.PayloadTypes.Response.UserProfileResponse;
using CheckTokenResponse = VeldeVik.PayloadTypes.Response.CheckTokenResponse;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using Evritra.VantageService.Utilities.TelemetryClient;
using VeldeVik.Helper;
using Evritra.VantageService.Utilities.Addin;

namespace VeldeVik
{
    /// <summary>
    /// Entry points called by the host app. Each one takes a JSON request, forwards it to
    /// EvritraIdSSO for the app id in the request, and returns a bool with the reply in
    /// outputJson. On an exception the reply is an object holding only the exception message, and
    /// the return is false.
    /// </summary>
    public class AddinInterface : IAddinInterface
    {
        /// <summary>
        /// Reads the file version of VeldeVik.dll from the folder that holds the executing
        /// assembly, for use in telemetry. Nothing is cached, so each read goes to the file system
        /// again.
        /// </summary>
        private string AppVersion
        {
            get
            {
                // A null directory falls back to an empty string, so the path becomes the bare
                // relative name "VeldeVik.dll" and File.Exists resolves it against the current
                // working directory.
                var file = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, 
                    "VeldeVik.dll");
                if (File.Exists(file))
                {
                    // The version comes from the file's version resource, so a file without one
                    // yields null here rather than the fallback below.
                    return FileVersionInfo.GetVersionInfo(file).FileVersion;
                }

                LogUtil.Logger.Info("Get AppVersion file does not exist: " + file);
                return "0.0.0.0";
            }
        }

        /// <summary>
        /// Answers without reading inputJson or calling EvritraIdSSO. The reply is a fixed list of
        /// 16 capability keys wrapped in a CapabilityResponse, and the catch only runs if building
        /// or serializing that list throws.
        /// </summary>
        public bool GetCapability(string inputJson, out string outputJson)
        {
            bool success = false;
            outputJson = "{}";
            // Environment.TickCount is the number of milliseconds since the system started, held
            // in an int, and here it only ties together the log lines of one call. Two calls
            // within the same millisecond share an id such as 5234871, and after about 24.9 days
            // of uptime the value wraps to negative numbers.
            var id = Environment.TickCount.ToString();

            LogUtil.Logger.Info("ID:" + id + " GetCapability entry...");

            try
            {
                // Every Keyvalue is the string "false", not a JSON boolean. No other method reads
                // this list, so changing an entry changes only this reply.
                var capabilityList = new[]
                {
                    new Capability { Key = "Get-TokenSilently", Keyvalue = "false" },
                    new Capability { Key = "Get-Token", Keyvalue = "false" },
                    new Capability { Key = "Set-EnableSSO", Keyvalue = "false" },
                    new Capability { Key = "Get-UserProfile", Keyvalue = "false" },
                    new Capability { Key = "Set-SignOut", Keyvalue = "false" },
                    new Capability { Key = "Clear-Credentials", Keyvalue = "false" },
                    new Capability { Key = "Check-TokenExists", Keyvalue = "false" },
                    new Capability { Key = "Set-UserProfile", Keyvalue = "false" },
                    new Capability { Key = "Set-UserAddressProfile", Keyvalue = "false" },
                    new Capability { Key = "Set-UserEmailProfile", Keyvalue = "false" },
                    new Capability { Key = "Set-UserTelProfile", Keyvalue = "false" },
                    new Capability { Key = "Set-UserAppdataProfile", Keyvalue = "false" },
                    new Capability { Key = "Generate-UserSecret", Keyvalue = "false" },
                    new Capability { Key = "Get-UserSecret", Keyvalue = "false" },
                    new Capability { Key = "Set-UserSecret", Keyvalue = "false" },
                    new Capability { Key = "Get-LastLoginTime", Keyvalue = "false" }
                };
                var capabilityResponse = new CapabilityResponse();
                capabilityResponse.CapabilityList = capabilityList;

                outputJson = capabilityResponse.ToJson();
                success = true;
            }
            catch (Exception ex)
            {
                var jsonObject = new Newtonsoft.Json.Linq.JObject();
                jsonObject.Add("Message", ex.Message);
                outputJson = jsonObject.ToString();
            }

            return success;
        }

        /// <summary>
        /// Takes one of two paths. A request with LaunchBrowser set goes straight to
        /// HandleBrowserLoginRequest; otherwise RequestToken runs for the request's app id and its
        /// result is copied field by field into a RequestTokenResponse.
        /// </summary>
        public bool GetToken(string inputJson, out string outputJson)
        {
            bool success = false;
            outputJson = "{}";
            var id = Environment.TickCount.ToString();

            LogUtil.Logger.Info("ID:" + id + " GetToken entry...");

            var ssoResponse = new RequestTokenResponse();
            try
            {
                // inputJson must deserialize to an SSORequest. A failure here or in any later step
                // lands in the catch, so the reply never holds a partly filled
                // RequestTokenResponse.
                var request = SerializeUtil.Serialization<SSORequest>.FromJson(inputJson);

                // A browser-login request returns before any EvritraIdSSO is created, and its
                // outputJson comes entirely from HandleBrowserLoginRequest.
                if (request.LaunchBrowser)
                {
                    return HandleBrowserLoginRequest(inputJson, out outputJson);
                }

                var authService = new EvritraIdSSO(request.StrAppID);
                var requestTokenResponse = authService.RequestToken();
                // LogonURL is set only when the service returned a URL, so a reply without one
                // keeps the payload's default for that field.
                if (requestTokenResponse.logonURL != null)
                {
                    ssoResponse.LogonURL = requestTokenResponse.logonURL.ToString();
                    LogUtil.Logger.Info("ID:" + id + " Uri:" + ssoResponse.LogonURL);
                }

                // The identity fields and the token are copied even when success is false, so the
                // host receives whatever the service filled in.
                ssoResponse.StrUserID = requestTokenResponse.userId;
                ssoResponse.StrUserName = requestTokenResponse.userName;
                ssoResponse.StrUserGuid = requestTokenResponse.userGuid;
                ssoResponse.UadToken = requestTokenResponse.uadToken;

                ssoResponse.Success = requestTokenResponse.success;
                ssoResponse.Status = requestTokenResponse.status;

                LogUtil.Logger.Info("ID:" + id + " userName:" + ssoResponse.StrUserName + ", userID:" + ssoResponse.StrUserID + ", userGuid:" + ssoResponse.StrUserGuid);
                LogUtil.Logger.Info("ID:" + id + " Call GetToken, success:" + ssoResponse.Success + ", status:" + ssoResponse.Status);

                outputJson = ssoResponse.ToJson();

                success = true;
            }
            catch (Exception ex)
            {
                var jsonObject = new Newtonsoft.Json.Linq.JObject();
                jsonObject.Add("Message", ex.Message);
                outputJson = jsonObject.ToString();

                LogUtil.Logger.Error("ID:" + id + " Failed to call GetToken, " + ex.Message);
            }
            return success;
        }

        /// <summary>
        /// Builds a fixed reply without reading inputJson: OpenedInBrowser false, WinHandle 0 and
        /// Success false. It then returns that Success, so on the normal path the result is false.
        /// The telemetry task is queued after the try/catch, so it starts whether or not building
        /// the reply threw.
        /// </summary>
        public bool HandleBrowserLoginRequest(string inputJson, out string outputJson)
        {
            var ssoResponse = new RequestTokenResponse();
            try
            {
                ssoResponse.OpenedInBrowser = false;
                ssoResponse.WinHandle = 0;
                ssoResponse.Success = false;
                outputJson = ssoResponse.ToJson();

            }
            catch (Exception ex)
            {
                 var jsonObject = new Newtonsoft.Json.Linq.JObject();
                jsonObject.Add("Message", ex.Message);
                outputJson = jsonObject.ToString();

                LogUtil.Logger.Error("Exception: " + ex.Message);
            }

            //Report Browser Login Status
            Task.Run(() => ReportBrowserStatus());

            // Returns the payload's Success field rather than a separate flag. In the catch path
            // this is whatever value Success held when the exception was raised.
            return ssoResponse.Success;
        }

        /// <summary>
        /// Follows the same flow as GetToken's non-browser path but calls RequestTokenSilently.
        /// There is no LaunchBrowser branch, so a browser flag in the request has no effect here.
        /// </summary>
        public bool GetTokenSilently(string inputJson, out string outputJson)
        {
            bool success = false;
            outputJson = "{}";
            var id = Environment.TickCount.ToString();

            LogUtil.Logger.Info("ID:" + id + " GetTokenSilently entry...");

            var ssoResponse = new RequestTokenResponse();
            try
            {
                var request = SerializeUtil.Serialization<SSORequest>.FromJson(inputJson);

                var authService = new EvritraIdSSO(request.StrAppID);
                var requestTokenResponse = authService.RequestTokenSilently();
                if (requestTokenResponse.logonURL != null)
                {
                    ssoResponse.LogonURL = requestTokenResponse.logonURL.ToString();
                    LogUtil.Logger.Info("ID:" + id + " Uri:" + ssoResponse.LogonURL);
                }

                ssoResponse.StrUserID = requestTokenResponse.userId;
                ssoResponse.StrUserName = requestTokenResponse.userName;
                ssoResponse.StrUserGuid = requestTokenResponse.userGuid;
                ssoResponse.UadToken = requestTokenResponse.uadToken;

                ssoResponse.Success = requestTokenResponse.success;
                ssoResponse.Status = requestTokenResponse.status;

                LogUtil.Logger.Info("ID:" + id + " userName:" + ssoResponse.StrUserName + ", userID:" + ssoResponse.StrUserID + ", userGuid:" + ssoResponse.StrUserGuid);
                LogUtil.Logger.Info("ID:" + id + " Call GetTokenSilently, success:" + ssoResponse.Success + ", status:" + ssoResponse.Status);

                outputJson = ssoResponse.ToJson();

                success = true;
            }
            catch (Exception ex)
            {
                 var jsonObject = new Newtonsoft.Json.Linq.JObject();
                jsonObject.Add("Message", ex.Message);
                outputJson = jsonObject.ToString();

                LogUtil.Logger.Error("ID:" + id + " Failed to call GetTokenSilently, " + ex.Message);
            }
            return success;
        }

        /// <summary>
        /// Deserializes an SSOSharedAuthorityRequest and forwards the token and the user id, name
        /// and guid to EvritraIdSSO.EnableSSO. Only success and status come back, in an
        /// SSOResponse.
        /// </summary>
        public bool EnableSSO(string inputJson, out string outputJson)
        {
            bool success = false;
            outputJson = "{}";
            var id = Environment.TickCount.ToString();

            LogUtil.Logger.Info("ID:" + id + " EnableSSO entry...");

            var ssoResponse = new SSOResponse();
            try
            {
                var request = SerializeUtil.Serialization<SSOSharedAuthorityRequest>.FromJson(inputJson);

                var authService = new EvritraIdSSO(request.StrAppID);
                // The argument order is token, user id, user name, user guid. All four are
                // strings, so swapping two of them would still compile but send the wrong values.
                var enableSSOResponse = authService.EnableSSO(request.StrUADToken, request.StrUserID, request.StrUserName, request.StrUserGuid);
                ssoResponse.Success = enableSSOResponse.success;
                ssoResponse.Status = enableSSOResponse.status;

                LogUtil.Logger.Info("ID:" + id + " Call EnableSSO, success:" + ssoResponse.Success + ", status:" + ssoResponse.Status);

                outputJson = ssoResponse.ToJson();

                success = true;
            }
            catch (Exception ex)
            {
                var jsonObject = new Newtonsoft.Json.Linq.JObject();
                jsonObject.Add("Message", ex.Message);
                outputJson = jsonObject.ToString();

                LogUtil.Logger.Error("ID:" + id + " Failed to call EnableSSO, " + ex.Message);
            }
            return success;
        }

        /// <summary>
        /// Reads the profile for the token in an SSORequestWithToken. The service's jsonResponse is
        /// passed through as an opaque string inside UserProfileResponse and is not parsed here.
        /// </summary>
        public bool GetUserProfile(string inputJson, out string outputJson)
        {
            bool success = false;
            outputJson = "{}";
            var id = Environment.TickCount.ToString();

            LogUtil.Logger.Info("ID:" + id + " GetUserProfile entry...");

            var ssoResponse = new UserProfileResponse();
            try
            {
                var request = SerializeUtil.Serialization<SSORequestWithToken>.FromJson(inputJson);

                LogUtil.Logger.Info("ID:" + id + " Enter GetUserProfile, Appid:" + request.StrAppID);

                var authService = new EvritraIdSSO(request.StrAppID);

                var userProfileResponse = authService.GetUserProfile(request.StrUADToken);

                ssoResponse.JsonResponse = userProfileResponse.jsonResponse;

                ssoResponse.Success = userProfileResponse.success;
                ssoResponse.Status = userProfileResponse.status;

                // The full profile JSON is written to the info log on each successful call.
                LogUtil.Logger.Info("ID:" + id + " jsonResponse:" + ssoResponse.JsonResponse);
                LogUtil.Logger.Info("ID:" + id + " Call GetUserProfile, success:" + ssoResponse.Success + ", status:" + ssoResponse.Status);

                outputJson = ssoResponse.ToJson();

                success = true;
            }
            catch (Exception ex)
            {
                var jsonObject = new Newtonsoft.Json.Linq.JObject();
                jsonObject.Add("Message", ex.Message);
                outputJson = jsonObject.ToString();

                LogUtil.Logger.Error("ID:" + id + " Failed to call GetUserProfile, " + ex.Message);
            }
            return success;
        }

        /// <summary>
        /// ClearCredential returns only a bool, so Status is fixed at 0. The reply reuses
        /// UserProfileResponse with JsonResponse left at its default.
        /// </summary>
        public bool ClearCredentials(string inputJson, out string outputJson)
        {
            bool success = false;
            outputJson = "{}";
            var id = Environment.TickCount.ToString();

            LogUtil.Logger.Info("ID:" + id + " ClearCredentials entry...");

            var ssoResponse = new UserProfileResponse();
            try
            {
                var request = SerializeUtil.Serialization<SSORequest>.FromJson(inputJson);

                LogUtil.Logger.Info("ID:" + id + " Enter ClearCredentials, Appid:" + request.StrAppID);

                var authService = new EvritraIdSSO(request.StrAppID);

                ssoResponse.Success = authService.ClearCredential();
                ssoResponse.Status = 0;

                LogUtil.Logger.Info("ID:" + id + " Call ClearCredentials, success:" + ssoResponse.Success + ", status:" + ssoResponse.Status);

                outputJson = ssoResponse.ToJson();

                success = true;
            }
            catch (Exception ex)
            {
                var jsonObject = new Newtonsoft.Json.Linq.JObject();
                jsonObject.Add("Message", ex.Message);
                outputJson = jsonObject.ToString();

                LogUtil.Logger.Error("ID:" + id + " Failed to call ClearCredentials, " + ex.Message);
            }
            return success;
        }

        /// <summary>
        /// Wraps EvritraIdSSO.GetLastLoginTime. Once that call returns, Success is true and Status
        /// is 0 whatever string came back; only an exception makes the method return false.
        /// </summary>
        public bool GetLastLoginTime(string inputJson, out string outputJson)
        {
            bool success = false;
            outputJson = "{}";
            var id = Environment.TickCount.ToString();

            LogUtil.Logger.Info("ID:" + id + " GetLastLoginTime entry...");

            var lastLoginTimeResponse = new GetLastLoginTimeResponse();
            try
            {
                var request = SerializeUtil.Serialization<SSORequest>.FromJson(inputJson);

                var authService = new EvritraIdSSO(request.StrAppID);

                string lastLoginTimeStr = authService.GetLastLoginTime();
                lastLoginTimeResponse.Status = 0;
                lastLoginTimeResponse.Success = true;
                // A null or empty time string leaves StrLastLoginTime at its default, so the host
                // sees a successful reply with no time in it.
                if (!string.IsNullOrEmpty(lastLoginTimeStr))
                {
                    lastLoginTimeResponse.StrLastLoginTime = lastLoginTimeStr;       
                }

                LogUtil.Logger.Info("ID:" + id + " GetLastLoginTime:" + lastLoginTimeStr);

                outputJson = lastLoginTimeResponse.ToJson();

                success = true;
            }
            catch (Exception ex)
            {
                var jsonObject = new Newtonsoft.Json.Linq.JObject();
                jsonObject.Add("Message", ex.Message);
                outputJson = jsonObject.ToString();

                LogUtil.Logger.Error("ID:" + id + " Failed to call CheckTokenExist, " + ex.Message);
            }
            return success;
        }

        /// <summary>
        /// Reports whether a stored token exists for the app id, together with the stored user id,
        /// name, guid and device id, all taken from EvritraIdSSO.TokenExists.
        /// </summary>
        public bool CheckTokenExist(string inputJson, out string outputJson)
        {
            bool success = false;
            outputJson = "{}";
            var id = Environment.TickCount.ToString();

            LogUtil.Logger.Info("ID:" + id + " CheckTokenExist entry...");

            var checkTokenResponse = new CheckTokenResponse();
            try
            {
                var request = SerializeUtil.Serialization<SSORequest>.FromJson(inputJson);

                var authService = new EvritraIdSSO(request.StrAppID);

                var tokenExistResult = authService.TokenExists();
                checkTokenResponse.TokenExists = tokenExistResult.tokenExists;
                checkTokenResponse.Status = tokenExistResult.status;
                checkTokenResponse.StrUserID = tokenExistResult.userId;
                checkTokenResponse.StrUserName = tokenExistResult.userName;
                checkTokenResponse.StrUserGuid = tokenExistResult.userGuid;
                checkTokenResponse.StrDeviceId = tokenExistResult.deviceId;

                checkTokenResponse.Success = tokenExistResult.success;

                LogUtil.Logger.Info("ID:" + id + " userName:" + checkTokenResponse.TokenExists);
                LogUtil.Logger.Info("ID:" + id + " userName:" + checkTokenResponse.StrUserName + ", userID:" + checkTokenResponse.StrUserID + ", userGuid:" + checkTokenResponse.StrUserGuid);

                outputJson = checkTokenResponse.ToJson();

                success = true;
            }
            catch (Exception ex)
            {
                var jsonObject = new Newtonsoft.Json.Linq.JObject();
                jsonObject.Add("Message", ex.Message);
                outputJson = jsonObject.ToString();

                LogUtil.Logger.Error("ID:" + id + " Failed to call CheckTokenExist, " + ex.Message);
            }
            return success;
        }

        /// <summary>
        /// Signs out the token in a SignOutRequest, passing ClearDeviceToken through to
        /// EvritraIdSSO.SignOut. The reply is a CheckTokenResponse with only Success and Status
        /// set.
        /// </summary>
        public bool SetSignOut(string inputJson, out string outputJson)
        {
            bool success = false;
            outputJson = "{}";
            var id = Environment.TickCount.ToString();

            LogUtil.Logger.Info("ID:" + id + " SetSignOut entry...");

            var checkTokenResponse = new CheckTokenResponse();
            try
            {
                var request = SerializeUtil.Serialization<SignOutRequest>.FromJson(inputJson);

                LogUtil.Logger.Info("ID:" + id + " Enter SetSignOut, Appid:" + request.StrAppID);
                LogUtil.Logger.Info("ID:" + id + " clearDeviceToken:" + request.ClearDeviceToken);

                var authService = new EvritraIdSSO(request.StrAppID);

                var SignOutResult = authService.SignOut(request.StrUADToken, request.ClearDeviceToken);
                checkTokenResponse.Success = SignOutResult.success;
                checkTokenResponse.Status = SignOutResult.status;

                LogUtil.Logger.Info("ID:" + id + " Call SetSignOut, success:" + checkTokenResponse.Success + ", status:" + checkTokenResponse.Status);

                outputJson = checkTokenResponse.ToJson();

                success = true;
            }
            catch (Exception ex)
            {
                var jsonObject = new Newtonsoft.Json.Linq.JObject();
                jsonObject.Add("Message", ex.Message);
                outputJson = jsonObject.ToString();

                // Errors here are logged at Info level, unlike the Error level used by the token,
                // profile, credential and last-login methods above, so a log filter set to Error
                // will not show them.
                LogUtil.Logger.Info("ID:" + id + " Failed to call SetSignOut, " + ex.Message);
            }
            return success;
        }

        /// <summary>
        /// Stores the browser login user name and id in per-user add-in settings under LidUserName
        /// and LidUserId. No EvritraIdSSO call is made, and outputJson is set on both the normal
        /// and the exception path.
        /// </summary>
        public bool SetBrowserLoginUserInfo(string inputJson, out string outputJson)
        {
            bool success = false;
            try
            {
                var request = SerializeUtil.Serialization<BrowserLoginUserinfoRequest>.FromJson(inputJson);

                // && short-circuits, so if the LidUserName write returns false the LidUserId write
                // is not attempted. The method returns true only when both writes report success.
                if (AddinSetting.CurrentUser.Write("LidUserName", request.UserName) && AddinSetting.CurrentUser.Write("LidUserId", request.UserId))
                    success = true;

                // The reply text and its lowercase message key are the same whether or not the
                // writes succeeded, so only the return value tells the two cases apart. Hosts
                // reading this reply must expect "message", not "Message".
                var jsonObject = new Newtonsoft.Json.Linq.JObject();
                jsonObject.Add("message", "Save sucessed");
                outputJson = jsonObject.ToString();
            }
            catch (Exception ex)
            {
                var jsonObject = new Newtonsoft.Json.Linq.JObject();
                jsonObject.Add("message", ex.Message);
                outputJson = jsonObject.ToString();

                LogUtil.Logger.Info("Failed to Save Browser login info, " + ex.Message);
            }
            return success;
        }

        /// <summary>
        /// Removes both stored browser login values without reading inputJson.
        /// </summary>
        public bool ClearBrowserLoginUserInfo(string inputJson, out string outputJson)
        {
            bool success = false;
            try
            {

                // As with the save, a false from the first Delete skips the second, which leaves
                // LidUserId in place.
                if (AddinSetting.CurrentUser.Delete("LidUserName") && AddinSetting.CurrentUser.Delete("LidUserId"))
                    success = true;

                var jsonObject = new Newtonsoft.Json.Linq.JObject();
                jsonObject.Add("message", "Delete Browser login info sucessed");
                outputJson = jsonObject.ToString();
            }
            catch (Exception ex)
            {
                var jsonObject = new Newtonsoft.Json.Linq.JObject();
                jsonObject.Add("message", ex.Message);
                outputJson = jsonObject.ToString();

                LogUtil.Logger.Info("Failed to Delete Browser login info, " + ex.Message);
            }
            return success;
        }

        /// <summary>
        /// The three secret entry points differ only in the API name they pass. Each name must
        /// match a case in RequestUserSecret's switch exactly, or the call ends in the "Response is
        /// null" reply.
        /// </summary>
        public bool GenerateUserSecret(string inputJson, out string outputJson)
        {
            return RequestUserSecret(inputJson, "GenerateUserSecret", out outputJson);
        }

        public bool GetUserSecret(string inputJson, out string outputJson)
        {
            return RequestUserSecret(inputJson, "GetUserSecret", out outputJson);
        }

        public bool SetUserSecret(string inputJson, out string outputJson)
        {
            return RequestUserSecret(inputJson, "SetUserSecret", out outputJson);
        }

        /// <summary>
        /// The five profile setters share SetUserInfo and, like the secret methods, select the
        /// service call by its exact API name.
        /// </summary>
        public bool SetUserProfile(string inputJson, out string outputJson)
        {
            return SetUserInfo(inputJson, "SetUserProfile", out outputJson);
        }

        public bool SetUserAddressProfile(string inputJson, out string outputJson)
        {
            return SetUserInfo(inputJson, "SetUserAddressProfile", out outputJson);
        }

        public bool SetUserEmailProfile(string inputJson, out string outputJson)
        {
            return SetUserInfo(inputJson, "SetUserEmailProfile", out outputJson);
        }

        public bool SetUserAppdataProfile(string inputJson, out string outputJson)
        {
            return SetUserInfo(inputJson, "SetUserAppdataProfile", out outputJson);
        }

        public bool SetUserTelProfile(string inputJson, out string outputJson)
        {
            return SetUserInfo(inputJson, "SetUserTelProfile", out outputJson);
        }

        /// <summary>
        /// Deserializes one SSOUserSecretRequet, picks the EvritraIdSSO secret call by strAPI, and
        /// copies status, success, secret value and random number into an SSOUserSecretResponse.
        /// </summary>
        private bool RequestUserSecret(string inputJson, string strAPI, out string outputJson)
        {
            bool success = false;
            outputJson = "{}";
            var id = Environment.TickCount.ToString();

            LogUtil.Logger.Info("ID:" + id + " RequestUserSecret(" + strAPI + ") entry...");

            var secretResponse = new SSOUserSecretResponse();
            try
            {
                var request = SerializeUtil.Serialization<SSOUserSecretRequet>.FromJson(inputJson);

                LogUtil.Logger.Info("ID:" + id + " Enter RequestUserSecret, Appid:" + request.StrAppID);
                LogUtil.Logger.Info("ID:" + id + " KeyValue:" + request.StrKeyValue);
                LogUtil.Logger.Info("ID:" + id + " TTL:" + request.TTL);

                var authService = new EvritraIdSSO(request.StrAppID);

                // Starting from null lets an unmatched strAPI fall through to the "Response is
                // null" branch and return false instead of throwing.
                SecretResponse requestResponse = null;
                switch (strAPI)
                {
                    case "GenerateUserSecret":
                        // Generate sends token, key and TTL. Get sends only token and key, so
                        // request.TTL and StrSecret have no effect there. Set also sends StrSecret
                        // after the TTL.
                        requestResponse = authService.GenerateUserSecret(request.StrUADToken, request.StrKeyValue, request.TTL);
                        break;
                    case "GetUserSecret":
                        requestResponse = authService.GetUserSecret(request.StrUADToken, request.StrKeyValue);
                        break;
                    case "SetUserSecret":
                        requestResponse = authService.SetUserSecret(request.StrUADToken, request.StrKeyValue, request.TTL, request.StrSecret);
                        break;
                }

                // A null here covers both an unknown API name and a service call that itself
                // returned null. The two cases produce the same reply.
                if (requestResponse != null)
                {
                    secretResponse.Status = requestResponse.status;
                    secretResponse.Success = requestResponse.success;
                    secretResponse.StrSecret = requestResponse.secretValue;
                    secretResponse.StrRandomnumber = requestResponse.randomnumber;

                    outputJson = secretResponse.ToJson();

                    success = true;

                    LogUtil.Logger.Info("ID:" + id + " Call RequestUserSecret, success:" + secretResponse.Success + ", status:" + secretResponse.Status);
                }
                else
                {
                    var jsonObject = new Newtonsoft.Json.Linq.JObject();
                    jsonObject.Add("Message", "Response is null");
                    outputJson = jsonObject.ToString();

                    LogUtil.Logger.Info("ID:" + id + "Call RequestUserSecret failed, response is null");
                }
            }
            catch (Exception ex)
            {
                var jsonObject = new Newtonsoft.Json.Linq.JObject();
                jsonObject.Add("Message", ex.Message);
                outputJson = jsonObject.ToString();

                LogUtil.Logger.Info("ID:" + id + " Failed to call RequestUserSecret, " + ex.Message);
            }
            return success;
        }

        /// <summary>
        /// Has the same shape as RequestUserSecret but serves the profile writers. The StrUserInfo
        /// string from one SSOSetUserInfoRequest goes unchanged to the chosen EvritraIdSSO setter,
        /// and only status and success come back.
        /// </summary>
        private bool SetUserInfo(string inputJson, string strAPI, out string outputJson)
        {
            bool success = false;
            outputJson = "{}";
            var id = Environment.TickCount.ToString();

            LogUtil.Logger.Info("ID:" + id + " SetUserInfo(" + strAPI + ") entry...");

            var ssoResponse = new SSOResponse();
            try
            {
                var request = SerializeUtil.Serialization<SSOSetUserInfoRequest>.FromJson(inputJson);

                LogUtil.Logger.Info("ID:" + id + " Enter SetUserInfo, Appid:" + request.StrAppID);

                var authService = new EvritraIdSSO(request.StrAppID);

                // The type is fully qualified because the alias at the top of the file maps the
                // bare name SSOResponse to the payload type used for the reply.
                Evritra.Account.SSO.Response.SSOResponse requestResponse = null;
                switch (strAPI)
                {
                    case "SetUserProfile":
                        requestResponse = authService.SetUserProfile(request.StrUADToken, request.StrUserInfo);
                        break;
                    case "SetUserAddressProfile":
                        requestResponse = authService.SetUserAddressProfile(request.StrUADToken, request.StrUserInfo);
                        break;
                    case "SetUserEmailProfile":
                        requestResponse = authService.SetUserEmailProfile(request.StrUADToken, request.StrUserInfo);
                        break;
                    case "SetUserAppdataProfile":
                        requestResponse = authService.SetUserAppdataProfile(request.StrUADToken, request.StrUserInfo);
                        break;
                    case "SetUserTelProfile":
                        requestResponse = authService.SetUserTelProfile(request.StrUADToken, request.StrUserInfo);
                        break;
                }

                if (requestResponse != null)
                {
                    ssoResponse.Status = requestResponse.status;
                    ssoResponse.Success = requestResponse.success;

                    outputJson = ssoResponse.ToJson();

                    success = true;

                    LogUtil.Logger.Info("ID:" + id + " Call SetUserInfo, success:" + ssoResponse.Success + ", status:" + ssoResponse.Status);
                }
                else
                {
                    var jsonObject = new Newtonsoft.Json.Linq.JObject();
                    jsonObject.Add("Message", "Response is null");
                    outputJson = jsonObject.ToString();

                    LogUtil.Logger.Info("ID:" + id + "Call SetUserInfo failed, response is null");
                }
            }
            catch (Exception ex)
            {
                var jsonObject = new Newtonsoft.Json.Linq.JObject();
                jsonObject.Add("Message", ex.Message);
                outputJson = jsonObject.ToString();

                LogUtil.Logger.Info("ID:" + id + " Failed to call SetUserInfo, " + ex.Message);
            }
            return success;
        }

        /// <summary>
        /// Runs on the thread pool after a browser login request and sends one telemetry event
        /// describing the default browser. Nothing awaits the task, so its exceptions do not reach
        /// the host call.
        /// </summary>
        private void ReportBrowserStatus()
        {
            var status = new BrowserUtil.BrowserStatusMetric();

            // Each report creates a new TelemetryLogger and reads AppVersion, which checks
            // VeldeVik.dll on disk again. The braces that follow only form a scope block.
            var Logger = new TelemetryLogger("VeldeVik", AppVersion, "<TELEMETRY_APP_ID>");
            {
                var defaultBrowserName = BrowserUtil.GetDefaultBrowser();

                // For the value "others" the metric is sent with its default fields. For any other
                // name, IsChromium is set to true and the name is used as a process name.
                if (defaultBrowserName != "others")
                {
                    // GetProcessesByName matches names without the .exe extension and returns an
                    // empty array when none are running. For example, three matching processes
                    // give IsBrowserRunning true and pass three ids to HasActiveWindow.
                    Process[] processes = Process.GetProcessesByName(defaultBrowserName);

                    status.IsChromium = true;
                    status.IsBrowserRunning = processes.Any();
                    status.HasActiveWindow = BrowserUtil.HasWindowActive(processes.Select(p => p.Id).ToList());
                }
            }

            // The event is sent whichever branch ran, so every call to this method produces one
            // report, logged under the name "Info" with the status object as its data.
            Logger.LogEvent("Info", status, null);
        }
    }
}
