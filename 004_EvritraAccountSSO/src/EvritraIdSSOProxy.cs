/*
 * Wraps the single sign-on server's authorize-client endpoints for a desktop client. Through
 * ICredWorker it keeps a device id (DId), a UD token with its user id, and a Lid user name and
 * GUID in a credential store. It sends every request as a signed, form-encoded POST through
 * IHttpWorker. A session normally starts with RequestTokenSilently, which trades the stored UD
 * token for a UAD token and otherwise falls back to RequestToken, which gets or reuses a DId and
 * returns a login URL; after that login, EnableSSO fetches and stores the UD token and Lid data.
 * The secret and profile calls then need the stored DId and user id, and they use the caller's UAD
 * only inside the signature. Server failures come back as numeric codes inside response objects
 * rather than as exceptions, and the last login time is kept under the current user's registry
 * key.
 */
using System;
using System.Net;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Evritra.Account.SSO.Response;
using Evritra.Account.SSO.Utilities;
using Evritra.Account.SSO.Models;
using Evritra.Account.SSO.Interfaces;
using Microsoft.Win32;
using System.Globalization;
using System.Reflection;

namespace Evritra.Account.SSO
{
    /// <summary>
    /// The base URL and credential-name prefix are fixed at construction and no field changes
    /// afterwards, so every public method rereads the credential store instead of caching anything
    /// between calls.
    /// </summary>
    internal class EvritraIdSSOProxy
    {
        /// <summary>
        /// Sent as aid in every request except the device-clearing logout, and placed first in
        /// those requests' signatures.
        /// </summary>
        private readonly string applicationId;

        /// <summary>
        /// Endpoint paths, each appended to baseUrl to form a request URL; for example getUADUrl
        /// gives baseUrl followed by /authorizeclient/v1/getUAD.
        /// </summary>
        public const string getDasessionByDeviceInfoUrl = "/authorizeclient/v1/getDasessionByDeviceinfo";
        public const string getDasessionByDid = "/authorizeclient/v1/getDasessionByDid";
        public const string getUDUrl = "/authorizeclient/v1/getUD";
        public const string getUADUrl = "/authorizeclient/v1/getUAD";
        public const string logoutUrl = "/authorizeclient/v1/logout";
        public const string getUserProfileUrl = "/authorizeclient/v1/getUserProfile";  
        public const string setUserProfile = "/authorizeclient/v1/setUserProfile";
        public const string setUserAddressProfile = "/authorizeclient/v1/setUserAddressProfile";
        public const string setUserEmailProfile = "/authorizeclient/v1/setUserEmailProfile";
        public const string setUserTelProfile = "/authorizeclient/v1/setUserTelProfile";
        public const string setUserAppdataProfile = "/authorizeclient/v1/setUserAppdataProfile";
        public const string generateUserSecret = "/authorizeclient/v1/generateUserSecret";
        public const string getUserSecret = "/authorizeclient/v1/getUserSecret";
        public const string setUserSecret = "/authorizeclient/v1/setUserSecret";
        /// <summary>
        /// Passed to httpWorker.Request on every call; bodies are built as aid=...&amp;did=...
        /// strings, and only the name, value and info fields are escaped with Uri.EscapeDataString.
        /// </summary>
        public const string ContentTypeFormUrlEncoded = "application/x-www-form-urlencoded";

        /// <summary>
        /// Registry value name for the last login time, read and written only under the
        /// current-user keys below.
        /// </summary>
        private const string LastLoginTimeKeyName = "LastLoginTime";
        /// <summary>
        /// Both values must be non-empty in the same local-machine key for the constructor to
        /// replace the defaults.
        /// </summary>
        private const string BaseUrlKeyName = "BaseURL";
        private const string CredMgrPrefixKeyName = "CredMgrPrefix";
        /// <summary>
        /// The constructor reads KeyPath32 first and falls back to KeyPath64, the WOW6432Node view,
        /// only when the first key does not supply both values.
        /// </summary>
        private const string KeyPath32 = @"HKEY_LOCAL_MACHINE\SOFTWARE\Evritra\LID_SSO";
        private const string KeyPath64 = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Evritra\LID_SSO";
        /// <summary>
        /// The login-time key is chosen by System.Environment.Is64BitOperatingSystem alone, not by
        /// which local-machine key held the configuration.
        /// </summary>
        private const string CurrentUserKeyPath32 = @"HKEY_CURRENT_USER\SOFTWARE\Evritra\LID_SSO";
        private const string CurrentUserKeyPath64 = @"HKEY_CURRENT_USER\SOFTWARE\WOW6432Node\Evritra\LID_SSO";
        /// <summary>
        /// Performs each request and returns the response body; most callers catch a WebException
        /// from it and hand it to ParseServerError.
        /// </summary>
        private readonly Evritra.Account.SSO.Interfaces.IHttpWorker httpWorker;
        /// <summary>
        /// Credential store that holds the DId, UD token and Lid entries under the names below.
        /// </summary>
        private readonly Evritra.Account.SSO.Interfaces.ICredWorker credWorker;

        /// <summary>
        /// Server root used when neither the constructor arguments nor the registry supply a base
        /// URL.
        /// </summary>
        private string baseUrl = "https://sso.vendor.example/ssoserver";
        private string ukiRealm = "appsso.vendor.example";
        /// <summary>
        /// Sent as source in the secret and profile requests; the constructor appends the assembly
        /// version to it.
        /// </summary>
        private string ukiSource = "windows:evritra:sso.sdk:";
        private string dllVersion = string.Empty;
        /// <summary>
        /// Credential-name prefix that stays empty when no override is found. Because this field is
        /// named Environment, the code reaches the framework class as System.Environment.
        /// </summary>
        private string Environment = string.Empty;

        // credential store identifiers
        private string CredentialUserName = "EvritraSsoSdk";
        /// <summary>
        /// Credential names: the DId token, the UD token stored as UD|token|userid, and the Lid
        /// entry stored as username|guid.
        /// </summary>
        private string EvritraSsoSdkDidToken = "EvritraSsoSdkDidToken";
        private string EvritraSsoSdkUDToken = "EvritraSsoSdkUDToken";
        private string EvritraSsoSdkLid = "EvritraSsoSdkLid";
        /// <summary>
        /// UTC format for clienttimestamp: four-digit year, month, day, a literal T, 24-hour hours,
        /// minutes, seconds and a literal Z, with no separators; the en-US culture passed at each
        /// use keeps the digits and calendar fixed.
        /// </summary>
        private const string DateTimeFormat = "yyyyMMdd'T'HHmmss'Z'";

        /// <summary>
        /// Picks the base URL and prefix in this order: both arguments non-blank, then both values
        /// from the 32-bit registry key, then both from the WOW6432Node key, else the field
        /// defaults with no prefix. A single non-blank argument is ignored, and a key holding only
        /// one of the two values is skipped.
        /// </summary>
        public EvritraIdSSOProxy(string applicationId, IHttpWorker worker, Evritra.Account.SSO.Interfaces.ICredWorker credWorker, string ssoEnvironment, string ssoUrl)
        {
            this.applicationId = applicationId;
            this.httpWorker = worker;
            this.credWorker = credWorker;

            if (!string.IsNullOrWhiteSpace(ssoEnvironment) && !string.IsNullOrWhiteSpace(ssoUrl))
            {
                this.baseUrl = ssoUrl;
                this.Environment = ssoEnvironment;
            }
            else
            {
                // Registry.GetValue returns null when the key is missing and the empty-string
                // default when only the value is missing, so both cases fail the check below.
                string path = (string)Registry.GetValue(KeyPath32, BaseUrlKeyName, String.Empty);
                string prefix = (string)Registry.GetValue(KeyPath32, CredMgrPrefixKeyName, String.Empty);

                if (path != null && !string.IsNullOrEmpty(path) && prefix != null && !string.IsNullOrEmpty(prefix))
                {
                    this.baseUrl = path;
                    this.Environment = prefix;
                }
                else
                {
                    path = (string)Registry.GetValue(KeyPath64, BaseUrlKeyName, String.Empty);
                    prefix = (string)Registry.GetValue(KeyPath64, CredMgrPrefixKeyName, String.Empty);

                    if (path != null && !string.IsNullOrEmpty(path) && prefix != null && !string.IsNullOrEmpty(prefix))
                    {
                        this.baseUrl = path;
                        this.Environment = prefix;
                    }
                }
            }

            if (!string.IsNullOrEmpty(Environment))
            {
                // Only these three names get the environment prefix, so each environment keeps its
                // own DId and UD token. For example, Environment "dev" gives
                // "dev-EvritraSsoSdkDidToken". EvritraSsoSdkLid keeps its unprefixed name, so
                // one Lid entry is read and written whatever the environment.
                CredentialUserName = string.Format("{0}-{1}", Environment, CredentialUserName);
                EvritraSsoSdkDidToken = string.Format("{0}-{1}", Environment, EvritraSsoSdkDidToken);
                EvritraSsoSdkUDToken = string.Format("{0}-{1}", Environment, EvritraSsoSdkUDToken);
            }

            dllVersion = new AssemblyName(Assembly.GetExecutingAssembly().FullName).Version.ToString();
            ukiSource += dllVersion;
        }

        /// <summary>
        /// Tries to get a UAD token without user interaction. It reads the UD token and user id
        /// from the stored UD|token|userid value, plus the DId. Only when both the token and the
        /// DId are present does it post to getUAD. A reply carrying both a new UD token and a UAD
        /// token replaces the stored UD token and returns the UAD token with the Lid data. Every
        /// other outcome, including any exception, ends in RequestToken, so callers get a login URL
        /// instead of an error.
        /// </summary>
        public RequestTokenResponse RequestTokenSilently()
        {

            try
            {
                string credentialUserName = CredentialUserName;
                string udTokenJson = this.credWorker.GetCredential(EvritraSsoSdkUDToken, out credentialUserName);
                string udToken = string.Empty;
                string userId = string.Empty;

                // A missing or malformed UD value yields empty strings here, which skips the
                // server call entirely.
                udToken = this.ExtractUDToken(udTokenJson);
                userId = this.ExtractUserId(udTokenJson);

                string dId = this.credWorker.GetCredential(EvritraSsoSdkDidToken, out credentialUserName);

                // The Lid values are loaded before the call so they can be put into the successful
                // response.
                string lidUserName = this.LoadLidUserName();
                string lidGuid = this.LoadLidGuid();

                if (!string.IsNullOrEmpty(udToken) && !string.IsNullOrEmpty(dId))
                {
                    var pUrl = this.baseUrl + EvritraIdSSOProxy.getUADUrl;

                    string timestamp = DateTime.UtcNow.ToString(EvritraIdSSOProxy.DateTimeFormat, new CultureInfo("en-US"));

                    // The UD token goes into the signature but not into the body; the server
                    // receives only aid, did, userid, clienttimestamp and sign.
                    string sign = HashingUtils.GetSaltedHashOfString(this.applicationId + dId + userId + udToken + timestamp);

                    var queryString = $"aid={this.applicationId}&did={dId}&userid={userId}&clienttimestamp={timestamp}&sign={sign}";
                    GetUADResponse uadJson = null;

                    // A WebException from the request is handled below; any other exception,
                    // including a JSON parse failure, is swallowed by the bare catch and leads to
                    // RequestToken.
                    uadJson = JsonConvert.DeserializeObject<GetUADResponse>(this.httpWorker.Request(pUrl, "POST", ContentTypeFormUrlEncoded, queryString));

                    if (uadJson != null && (uadJson.Body != null) && (!string.IsNullOrEmpty(uadJson.Body.UDToken)) && (!string.IsNullOrEmpty(uadJson.Body.UADToken)))
                    {
                        // The refreshed token is stored in the same three-part form that
                        // ExtractToken reads, keeping the user id from the previous value.
                        string udTokenValue = $"UD|{uadJson.Body.UDToken}|{userId}";
                        this.credWorker.PutCredential(CredentialUserName, EvritraSsoSdkUDToken, udTokenValue);

                        // Records a login time only when none is stored, so a silent refresh
                        // leaves an existing time unchanged.
                        if (!this.CheckLoginTimeExists())
                        {
                            this.SaveCurrentLoginTime();
                        }

                        // Int32.Parse throws on a non-numeric status, and the bare catch below
                        // turns that into the RequestToken fallback.
                        return new RequestTokenResponse(uadJson.Body.UADToken, null, userId, lidUserName, lidGuid, dId, true, Int32.Parse(uadJson.Status));
                    }
                }
            }
            catch (WebException web)
            {
                SSOBaseResponse serverError = this.ParseServerError(web);

                if (serverError != null)
                {
                    // Server statuses 4 and 6 delete all stored credentials; after a successful
                    // clear no DId remains, so the RequestToken call below starts again from
                    // device info.
                    if (serverError.Status == "4" || serverError.Status == "6")
                    {
                        this.ClearCredential();
                    }
                }
            }
            catch
            {
            }

            // Reached on every path that did not return a UAD token.
            return this.RequestToken();
        }

        /// <summary>
        /// Prepares an interactive login. Without a stored DId it asks getDasessionByDeviceinfo for
        /// one, using the model and serial number from SystemInfo; with a stored DId it calls
        /// getDasessionByDid instead. The returned DId is written to the credential store before
        /// the URL is built, so a later EnableSSO can find it. The result carries a URL of the form
        /// ResponseURL?aid=&amp;did=&amp;sid=&amp;sign= and no UAD token.
        /// </summary>
        public RequestTokenResponse RequestToken()
        {
            string signature = string.Empty;


            AuthorizeClientResponse json = null;

            string credentialUserName = CredentialUserName;
            string dId = this.credWorker.GetCredential(EvritraSsoSdkDidToken, out credentialUserName);

            if (string.IsNullOrEmpty(dId))
            {
                var pURL = this.baseUrl + EvritraIdSSOProxy.getDasessionByDeviceInfoUrl;

                string modelNumber = string.Empty;
                string serialNumber = string.Empty;

                try
                {
                    modelNumber = SystemInfo.Instance.modelNumber;
                    serialNumber = SystemInfo.Instance.serialNumber;

                    // Both the model and serial number must be non-empty because together they
                    // identify the device in the body and in the signature.
                    if (string.IsNullOrEmpty(modelNumber) || string.IsNullOrEmpty(serialNumber))
                    {
                        return new RequestTokenResponse(null, null, string.Empty, string.Empty, string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorGettingMTMOrSerialNumber));
                    }
                }
                catch
                {
                    return new RequestTokenResponse(null, null, string.Empty, string.Empty, string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorGettingMTMOrSerialNumber));
                }

                string timestamp = DateTime.UtcNow.ToString(EvritraIdSSOProxy.DateTimeFormat, new CultureInfo("en-US"));

                // Signed over aid, model number, serial number and timestamp, in the same order as
                // the body fields.
                signature = HashingUtils.GetSaltedHashOfString(this.applicationId + modelNumber + serialNumber + timestamp);

                var queryString = $"aid={this.applicationId}&mtm={modelNumber}&serialnumber={serialNumber}&clienttimestamp={timestamp}&sign={signature}";

                try
                {
					string retString = httpWorker.Request(pURL, "POST", ContentTypeFormUrlEncoded, queryString);
                    json = JsonConvert.DeserializeObject<AuthorizeClientResponse>(retString);

                    // A null result, as for an empty body, is reported as a communication error; a
                    // reply without a DId is reported as InvalidDId.
                    if (json == null)
                    {
                        return new RequestTokenResponse(null, null, string.Empty, string.Empty, string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorCommunicatingWithServer));
                    }
                    else if (string.IsNullOrEmpty(json.Body.DId))
                    {
                        return new RequestTokenResponse(null, null, string.Empty, string.Empty, string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.InvalidDId));
                    }
                }
                catch (WebException webEx)
                {
                    // When the error body parses, its own status is returned in place of the
                    // generic communication error.
                    SSOBaseResponse serverError = this.ParseServerError(webEx);
                    if (serverError != null)
                    {
                        return new RequestTokenResponse(null, null, string.Empty, string.Empty, string.Empty, string.Empty, false, Convert.ToInt32(serverError.Status));
                    }
                    return new RequestTokenResponse(null, null, string.Empty, string.Empty, string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorCommunicatingWithServer));
                }
                catch (Exception)
                {
                    return new RequestTokenResponse(null, null, string.Empty, string.Empty, string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorCommunicatingWithServer));
                }
            }
            else
            {
                // A stored DId is reused, so device info is read only the first time or after
                // ClearCredential has removed the DId.
                var pURL = this.baseUrl + EvritraIdSSOProxy.getDasessionByDid;
                string timestamp = DateTime.UtcNow.ToString(EvritraIdSSOProxy.DateTimeFormat, new CultureInfo("en-US"));

                signature = HashingUtils.GetSaltedHashOfString(this.applicationId + dId + timestamp);

                var queryString = $"aid={this.applicationId}&did={dId}&clienttimestamp={timestamp}&sign={signature}";

                try
                {
                    json = JsonConvert.DeserializeObject<AuthorizeClientResponse>(httpWorker.Request(pURL, "POST", ContentTypeFormUrlEncoded, queryString));
                    if (json == null)
                    {
                        return new RequestTokenResponse(null, null, string.Empty, string.Empty, string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorCommunicatingWithServer));
                    }
                    else if (string.IsNullOrEmpty(json.Body.DId))
                    {
                        return new RequestTokenResponse(null, null, string.Empty, string.Empty, string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.InvalidDId));
                    }
                }
                catch (WebException webEx)
                {
                    SSOBaseResponse serverError = this.ParseServerError(webEx);
                    if (serverError != null)
                    {
                        return new RequestTokenResponse(null, null, string.Empty, string.Empty, string.Empty, string.Empty, false, Convert.ToInt32(serverError.Status));
                    }
                    return new RequestTokenResponse(null, null, string.Empty, string.Empty, string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorCommunicatingWithServer));
                }
                catch (Exception)
                {
                    return new RequestTokenResponse(null, null, string.Empty, string.Empty, string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorCommunicatingWithServer));
                }
            }

            try
            {
                // The DId, whether new or reused, is written back under CredentialUserName; a
                // store failure returns ErrorAccessingCredentialManager and no URL.
                this.credWorker.PutCredential(CredentialUserName, EvritraSsoSdkDidToken, json.Body.DId);
            }
            catch
            {
                return new RequestTokenResponse(null, null, string.Empty, string.Empty, string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorAccessingCredentialManager));
            }

            // This signature has no timestamp: the login URL is signed only over aid, DId and the
            // session id.
            signature = HashingUtils.GetSaltedHashOfString(this.applicationId + json.Body.DId + json.Body.SessionId);

            return new RequestTokenResponse(null, new Uri(string.Format("{0}?aid={1}&did={2}&sid={3}&sign={4}", json.Body.ResponseURL, this.applicationId, json.Body.DId, json.Body.SessionId, signature)), string.Empty, string.Empty, string.Empty, json.Body.DId, true, Int32.Parse(json.Status));

        }

        /// <summary>
        /// Asks the server to create a secret named key with the given ttl. A blank UAD returns
        /// InvalidDId and a blank key returns InvalidParameter, both before the store is read. The
        /// stored DId and user id must both be present; otherwise ErrorAccessingCredentialManager
        /// is returned. On success only the secret value is returned, with an empty random number,
        /// unlike GetUserSecret and SetUserSecret.
        /// </summary>
        public SecretResponse GenerateUserSecret(string UAD, string key, long ttl)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(UAD))
                {
                    return new SecretResponse(string.Empty, string.Empty, false, (Convert.ToInt32(ResponseStatus.InvalidDId)));
                }
                else if (String.IsNullOrWhiteSpace(key))
                {
                    return new SecretResponse(string.Empty, string.Empty, false, (Convert.ToInt32(ResponseStatus.InvalidParameter)));
                }

                string credentialUserName = CredentialUserName;
                string dId = this.credWorker.GetCredential(EvritraSsoSdkDidToken, out credentialUserName);
                string udTokenJson = this.credWorker.GetCredential(EvritraSsoSdkUDToken, out credentialUserName);
                string userId = string.Empty;

                userId = ExtractUserId(udTokenJson);

                if (!string.IsNullOrEmpty(dId) && !string.IsNullOrEmpty(userId))
                {
                    var pUrl = $"{baseUrl}{generateUserSecret}";

                    // UAD appears only in the signature; the secret and profile calls include no
                    // timestamp, unlike the token calls.
                    string signature = HashingUtils.GetSaltedHashOfString($"{applicationId}{dId}{userId}{UAD}");

                    var queryString = $"aid={applicationId}&did={dId}&userid={userId}&name={Uri.EscapeDataString(key)}&ttl={ttl}&source={this.ukiSource}&sign={signature}";
                    string responseJson = httpWorker.Request(pUrl, "POST", ContentTypeFormUrlEncoded, queryString);

                    // Each reply is first read as an error document; only when Error.Code is
                    // absent or empty is the same body read again as a secret.
                    ResponseErrorJson errorResponse = JsonConvert.DeserializeObject<ResponseErrorJson>(responseJson);

                    if (errorResponse != null && (errorResponse.Error != null) && !string.IsNullOrEmpty(errorResponse.Error.Code))
                    {
                        int errorCode = 0;
                        // A non-numeric error code leaves errorCode at 0, so the result is a
                        // failure reported with code 0.
                        int.TryParse(errorResponse.Error.Code, out errorCode);

                        return new SecretResponse(string.Empty, string.Empty, false, errorCode);
                    }
                    else
                    {
                        SSOSecretResponse responseObj = JsonConvert.DeserializeObject<SSOSecretResponse>(responseJson);
                        return new SecretResponse(responseObj.value, string.Empty, true, 0);
                    }
                }
                else
                {
                    return new SecretResponse(string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorAccessingCredentialManager));
                }
            }
            catch (WebException webEx)
            {
                SSOBaseResponse serverError = this.ParseServerError(webEx);
                if (serverError != null)
                {
                    return new SecretResponse(string.Empty, string.Empty, false, Convert.ToInt32(serverError.Status));
                }
                return new SecretResponse(string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorCommunicatingWithServer));
            }
            catch
            {
                return new SecretResponse(string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorCommunicatingWithServer));
            }
        }

        /// <summary>
        /// Reads the secret named key, with the same checks, signature and error handling as
        /// GenerateUserSecret but without ttl. It returns the server's value together with its
        /// randomnumber.
        /// </summary>
        public SecretResponse GetUserSecret(string UAD, string key)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(UAD))
                {
                    return new SecretResponse(string.Empty, string.Empty, false, (Convert.ToInt32(ResponseStatus.InvalidDId)));
                }
                else if (String.IsNullOrWhiteSpace(key))
                {
                    return new SecretResponse(string.Empty, string.Empty, false, (Convert.ToInt32(ResponseStatus.InvalidParameter)));
                }

                string credentialUserName = CredentialUserName;
                string dId = this.credWorker.GetCredential(EvritraSsoSdkDidToken, out credentialUserName);
                string udTokenJson = this.credWorker.GetCredential(EvritraSsoSdkUDToken, out credentialUserName);
                string userId = string.Empty;

                userId = ExtractUserId(udTokenJson);

                if (!string.IsNullOrEmpty(dId) && !string.IsNullOrEmpty(userId))
                {
                    var pUrl = $"{baseUrl}{getUserSecret}";

                    string signature = HashingUtils.GetSaltedHashOfString($"{applicationId}{dId}{userId}{UAD}");

                    var queryString = $"aid={applicationId}&did={dId}&userid={userId}&name={Uri.EscapeDataString(key)}&source={this.ukiSource}&sign={signature}";

                    string responseJson = httpWorker.Request(pUrl, "POST", ContentTypeFormUrlEncoded, queryString);

                    ResponseErrorJson errorResponse = JsonConvert.DeserializeObject<ResponseErrorJson>(responseJson);

                    if (errorResponse != null && (errorResponse.Error != null) && !string.IsNullOrEmpty(errorResponse.Error.Code))
                    {
                        int errorCode = 0;
                        int.TryParse(errorResponse.Error.Code, out errorCode);

                        return new SecretResponse(string.Empty, string.Empty, false, errorCode);
                    }
                    else
                    {
                        SSOSecretResponse responseObj = JsonConvert.DeserializeObject<SSOSecretResponse>(responseJson);
                        return new SecretResponse(responseObj.value, responseObj.randomnumber, true, 0);
                    }
                }
                else
                {
                    return new SecretResponse(string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorAccessingCredentialManager));
                }
            }
            catch (WebException webEx)
            {
                SSOBaseResponse serverError = this.ParseServerError(webEx);
                if (serverError != null)
                {
                    return new SecretResponse(string.Empty, string.Empty, false, Convert.ToInt32(serverError.Status));
                }
                return new SecretResponse(string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorCommunicatingWithServer));
            }
            catch
            {
                return new SecretResponse(string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorCommunicatingWithServer));
            }
        }

        /// <summary>
        /// Stores value under key with the given ttl. An empty value is rejected as
        /// InvalidParameter, but a value made only of spaces passes because value is checked with
        /// IsNullOrEmpty while key uses IsNullOrWhiteSpace. Both key and value are escaped in the
        /// body, and the reply is handled as in GetUserSecret.
        /// </summary>
        public SecretResponse SetUserSecret(string UAD, string key, long ttl, string value)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(UAD))
                {
                    return new SecretResponse(string.Empty, string.Empty, false, (Convert.ToInt32(ResponseStatus.InvalidDId)));
                }
                else if ((String.IsNullOrWhiteSpace(key)) || (String.IsNullOrEmpty(value)))
                {
                    return new SecretResponse(string.Empty, string.Empty, false, (Convert.ToInt32(ResponseStatus.InvalidParameter)));
                }

                string credentialUserName = CredentialUserName;
                string dId = this.credWorker.GetCredential(EvritraSsoSdkDidToken, out credentialUserName);
                string udTokenJson = this.credWorker.GetCredential(EvritraSsoSdkUDToken, out credentialUserName);
                string userId = string.Empty;

                userId = ExtractUserId(udTokenJson);

                if (!string.IsNullOrEmpty(dId) && !string.IsNullOrEmpty(userId))
                {
                    var pUrl = $"{baseUrl}{setUserSecret}";

                    string signature = HashingUtils.GetSaltedHashOfString($"{applicationId}{dId}{userId}{UAD}");
                    var queryString = $"aid={applicationId}&did={dId}&userid={userId}&name={Uri.EscapeDataString(key)}&ttl={ttl}&value={Uri.EscapeDataString(value)}&source={this.ukiSource}&sign={signature}";

                    string responseJson = httpWorker.Request(pUrl, "POST", ContentTypeFormUrlEncoded, queryString);

                    ResponseErrorJson errorResponse = JsonConvert.DeserializeObject<ResponseErrorJson>(responseJson);

                    if (errorResponse != null && (errorResponse.Error != null) && !string.IsNullOrEmpty(errorResponse.Error.Code))
                    {
                        int errorCode = 0;
                        int.TryParse(errorResponse.Error.Code, out errorCode);

                        return new SecretResponse(string.Empty, string.Empty, false, errorCode);
                    }
                    else
                    {
                        SSOSecretResponse responseObj = JsonConvert.DeserializeObject<SSOSecretResponse>(responseJson);
                        return new SecretResponse(responseObj.value, responseObj.randomnumber, true, 0);
                    }
                }
                else
                {
                    return new SecretResponse(string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorAccessingCredentialManager));
                }
            }
            catch (WebException webEx)
            {
                SSOBaseResponse serverError = this.ParseServerError(webEx);
                if (serverError != null)
                {
                    return new SecretResponse(string.Empty, string.Empty, false, Convert.ToInt32(serverError.Status));
                }
                return new SecretResponse(string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorCommunicatingWithServer));
            }
            catch
            {
                return new SecretResponse(string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorCommunicatingWithServer));
            }
        }

        /// <summary>
        /// Each of these five public setters only chooses the endpoint path and passes UAD and info
        /// on to sendUserProfile.
        /// </summary>
        public SSOResponse SetUserProfile(string UAD, string info)
        {
            return this.sendUserProfile(UAD, info, setUserProfile);
        }

        public SSOResponse SetUserAddressProfile(string UAD, string info)
        {
            return this.sendUserProfile(UAD, info, setUserAddressProfile);
        }

        public SSOResponse SetUserEmailProfile(string UAD, string info)
        {
            return this.sendUserProfile(UAD, info, setUserEmailProfile);
        }

        public SSOResponse SetUserTelProfile(string UAD, string info)
        {
            return this.sendUserProfile(UAD, info, setUserTelProfile);
        }

        public SSOResponse SetUserAppdataProfile(string UAD, string info)
        {
            return this.sendUserProfile(UAD, info, setUserAppdataProfile);
        }

        /// <summary>
        /// Posts a JSON document to one of the profile endpoints. UAD must be non-blank, and info
        /// must parse through ValidateJSON, before the store is read. The body carries info
        /// escaped, and the signature covers aid, DId, user id and UAD. A reply with a non-empty
        /// Error.Code fails with that code; any other reply counts as success with code 0.
        /// </summary>
        private SSOResponse sendUserProfile(string UAD, string info, string url)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(UAD))
                {
                    return new SSOResponse(false, (Convert.ToInt32(ResponseStatus.InvalidDId)));
                }


                if (!ValidateJSON(info))
                {
                    return new SSOResponse(false, (Convert.ToInt32(ResponseStatus.InvalidUserInfo)));
                }

                string credentialUserName = CredentialUserName;
                string dId = this.credWorker.GetCredential(EvritraSsoSdkDidToken, out credentialUserName);
                string udTokenJson = this.credWorker.GetCredential(EvritraSsoSdkUDToken, out credentialUserName);
                string userId = string.Empty;

                userId = ExtractUserId(udTokenJson);

                if (!string.IsNullOrEmpty(dId) && !string.IsNullOrEmpty(userId))
                {
                    var pUrl = baseUrl + url;

                    string signature = HashingUtils.GetSaltedHashOfString(applicationId + dId + userId + UAD);

                    var queryString = $"aid={applicationId}&did={dId}&userid={userId}&info={Uri.EscapeDataString(info)}&source={this.ukiSource}&sign={signature}";

                    string responseJson = httpWorker.Request(pUrl, "POST", ContentTypeFormUrlEncoded, queryString);

                    ResponseErrorJson errorResponse = JsonConvert.DeserializeObject<ResponseErrorJson>(responseJson);

                    if (errorResponse != null && (errorResponse.Error != null) && !string.IsNullOrEmpty(errorResponse.Error.Code))
                    {
                        int errorCode = 0;
                        int.TryParse(errorResponse.Error.Code, out errorCode);

                        return new SSOResponse(false, errorCode);
                    }
                    else
                    {
                        return new SSOResponse(true, 0);
                    }

                }
                else
                {
                    // When the stored credentials are incomplete, the code reports what is
                    // missing. With a DId present, the user id is missing (InvalidUserId); with
                    // only a user id present, the DId is missing (InvalidDId); with neither,
                    // InvalidUnknown is returned.
                    if (!string.IsNullOrEmpty(dId))
                    {
                        return new SSOResponse(false, Convert.ToInt32(ResponseStatus.InvalidUserId));
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(userId))
                        {
                            return new SSOResponse(false, Convert.ToInt32(ResponseStatus.InvalidDId));
                        }
                        else
                        {
                            return new SSOResponse(false, Convert.ToInt32(ResponseStatus.InvalidUnknown));
                        }
                    }
                }
            }
            catch (WebException webEx)
            {
                SSOBaseResponse serverError = this.ParseServerError(webEx);
                if (serverError != null)
                {
                    return new SSOResponse(false, Convert.ToInt32(serverError.Status));
                }
                return new SSOResponse(false, Convert.ToInt32(ResponseStatus.ErrorCommunicatingWithServer));
            }
            catch
            {
                return new SSOResponse(false, Convert.ToInt32(ResponseStatus.ErrorCommunicatingWithServer));
            }
        }

        /// <summary>
        /// Logs the user out at the server using the stored UD token; without one it returns
        /// ErrorAccessingCredentialManager. With clearDeviceToken the body omits aid, is signed
        /// over DId, user id, UD token and timestamp, and a status of 0 also deletes all stored
        /// credentials. Without it the body includes aid, the signature uses UAD in place of the UD
        /// token, and the store is left as it is.
        /// </summary>
        public SSOResponse SignOut(string UAD, bool clearDeviceToken)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(UAD))
                {
                    return new SSOResponse(false, (Convert.ToInt32(ResponseStatus.InvalidDId)));
                }

                var pUrl = baseUrl + EvritraIdSSOProxy.logoutUrl;

                string credentialUserName = CredentialUserName;
                string did = this.credWorker.GetCredential(EvritraSsoSdkDidToken, out credentialUserName);
                string udTokenJson = this.credWorker.GetCredential(EvritraSsoSdkUDToken, out credentialUserName);
                string udToken = this.ExtractUDToken(udTokenJson);
                string userId = this.ExtractUserId(udTokenJson);
                string timestamp = DateTime.UtcNow.ToString(EvritraIdSSOProxy.DateTimeFormat, new CultureInfo("en-US"));
                string queryString = string.Empty;

                if (!string.IsNullOrEmpty(udToken))
                {
                    if (clearDeviceToken)
                    {
                        queryString = $"did={did}&userid={userId}&clienttimestamp={timestamp}&sign={HashingUtils.GetSaltedHashOfString(did + userId + udToken + timestamp)}";
                    }
                    else
                    {
                        queryString = $"aid={applicationId}&did={did}&userid={userId}&clienttimestamp={timestamp}&sign={HashingUtils.GetSaltedHashOfString(this.applicationId + did + userId + UAD + timestamp)}";
                    }

                    GetUADResponse jsonObj = JsonConvert.DeserializeObject<GetUADResponse>(httpWorker.Request(pUrl, "POST", ContentTypeFormUrlEncoded, queryString));

                    if (jsonObj != null && jsonObj.Status != null)
                    {
                        if (clearDeviceToken && jsonObj.Status.Equals("0"))
                        {
                            this.ClearCredential();
                        }

                        // Success means the status equals the string 0, and the status is returned
                        // as the code either way; a non-numeric status makes int.Parse throw into
                        // the bare catch.
                        return new SSOResponse(jsonObj.Status.Equals("0"), int.Parse(jsonObj.Status));
                    }
                    else
                    {
                        return new SSOResponse(false, (Convert.ToInt32(ResponseStatus.InvalidResponse)));
                    }
                }
                else
                {
                    return new SSOResponse(false, (Convert.ToInt32(ResponseStatus.ErrorAccessingCredentialManager)));
                }
            }
            catch (WebException webEx)
            {
                SSOBaseResponse serverError = this.ParseServerError(webEx);
                if (serverError != null)
                {
                    return new SSOResponse(false, Convert.ToInt32(serverError.Status));
                }
                return new SSOResponse(false, Convert.ToInt32(ResponseStatus.ErrorCommunicatingWithServer));
            }
            catch
            {
                return new SSOResponse(false, Convert.ToInt32(ResponseStatus.ErrorCommunicatingWithServer));
            }
        }

        /// <summary>
        /// Completes a login made through the URL from RequestToken. Using the stored DId and the
        /// caller's UserId, it posts to getUD signed over aid, DId, UserId, UAD and timestamp. On a
        /// non-empty UD token it stores UD|token|UserId and UserName|UserGUID, then records the
        /// login time, overwriting any earlier one. A missing DId, for example before any
        /// RequestToken call, returns InvalidDId.
        /// </summary>
        public SSOResponse EnableSSO(string UAD, string UserId, string UserName, string UserGUID)
        {

            try
            {
                var pUrl = baseUrl + EvritraIdSSOProxy.getUDUrl;

                string credentialUserName = CredentialUserName;
                string dId = this.credWorker.GetCredential(EvritraSsoSdkDidToken, out credentialUserName);

                if (string.IsNullOrEmpty(dId))
                {
                    return new SSOResponse(false, Convert.ToInt32(ResponseStatus.InvalidDId));
                }
                else if (string.IsNullOrEmpty(UserId))
                {
                    return new SSOResponse(false, Convert.ToInt32(ResponseStatus.InvalidUserId));
                }

                string timestamp = DateTime.UtcNow.ToString(EvritraIdSSOProxy.DateTimeFormat, new CultureInfo("en-US"));
                string signature = HashingUtils.GetSaltedHashOfString(this.applicationId + dId + UserId + UAD + timestamp);

                var queryString = $"aid={this.applicationId}&did={dId}&userid={UserId}&clienttimestamp={timestamp}&sign={signature}";
                GetUDResponse udJson = JsonConvert.DeserializeObject<GetUDResponse>(httpWorker.Request(pUrl, "POST", ContentTypeFormUrlEncoded, queryString));

                // A reply without a Body throws here and ends in the bare catch as
                // ErrorCommunicatingWithServer.
                if (string.IsNullOrEmpty(udJson.Body.UDToken))
                {
                    return new SSOResponse(false, Convert.ToInt32(ResponseStatus.InvalidResponse));
                }
                else
                {
                    var udTokenValue = $"UD|{udJson.Body.UDToken}|{UserId}";
                    this.credWorker.PutCredential(CredentialUserName, EvritraSsoSdkUDToken, udTokenValue);

                    // LoadLidUserName and LoadLidGuid read this value back by splitting on | and
                    // taking the first and second parts.
                    var lidValue = $"{UserName}|{UserGUID}";
                    this.credWorker.PutCredential(CredentialUserName, EvritraSsoSdkLid, lidValue);

                    this.SaveCurrentLoginTime();

                    return new SSOResponse(true, Int32.Parse(udJson.Status));
                }
            }
            catch (WebException webEx)
            {
                SSOBaseResponse serverError = this.ParseServerError(webEx);
                if (serverError != null)
                {
                    return new SSOResponse(false, Convert.ToInt32(serverError.Status));
                }
                return new SSOResponse(false, Convert.ToInt32(ResponseStatus.ErrorCommunicatingWithServer));
            }
            catch
            {
                return new SSOResponse(false, Convert.ToInt32(ResponseStatus.ErrorCommunicatingWithServer));
            }
        }

        /// <summary>
        /// Fetches the profile JSON for the stored user, signed over aid, DId, user id and UAD. The
        /// raw reply is returned whether or not it succeeded, so callers can inspect an error
        /// document too; only a non-empty Error.Code marks a failure. Every exception, WebException
        /// included, maps to ErrorCommunicatingWithServer without reading the server's status.
        /// </summary>
        public UserProfileResponse GetUserProfile(string UAD)
        {
            try
            {
                string credentialUserName = CredentialUserName;
                string udTokenJson = this.credWorker.GetCredential(EvritraSsoSdkUDToken, out credentialUserName);
                string userId = this.ExtractUserId(udTokenJson);

                string dId = this.credWorker.GetCredential(EvritraSsoSdkDidToken, out credentialUserName);

                if (!string.IsNullOrEmpty(dId) && !string.IsNullOrEmpty(userId))
                {
                    var pUrl = baseUrl + getUserProfileUrl;

                    string signature = HashingUtils.GetSaltedHashOfString(this.applicationId + dId + userId + UAD);

                    var queryString = $"source={this.ukiSource}&aid={this.applicationId}&did={dId}&userid={userId}&sign={signature}";

                    string profileJson = httpWorker.Request(pUrl, "POST", ContentTypeFormUrlEncoded, queryString);

                    UserProfileErrorResponse profileError = JsonConvert.DeserializeObject<UserProfileErrorResponse>(profileJson);

                    if (profileError != null && (profileError.Error != null) && !string.IsNullOrEmpty(profileError.Error.Code))
                    {
                        int errorCode = 0;
                        int.TryParse(profileError.Error.Code, out errorCode);

                        return new UserProfileResponse(profileJson, false, errorCode);
                    }
                    else
                    {
                        return new UserProfileResponse(profileJson, true, 0);
                    }
                }
                else
                {
                    return new UserProfileResponse(string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorAccessingCredentialManager));
                }
            }
            catch
            {
                return new UserProfileResponse(string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorCommunicatingWithServer));
            }
        }

        /// <summary>
        /// Deletes the UD token, DId and Lid entries in that order and returns true only if none of
        /// the deletes threw; an exception stops the deletes that remain. The Lid name has no
        /// environment prefix, so a clear under one environment also removes the Lid entry used by
        /// every other environment.
        /// </summary>
        public bool ClearCredential()
        {
            try
            {
                this.credWorker.DeleteCredential(EvritraSsoSdkUDToken);
                this.credWorker.DeleteCredential(EvritraSsoSdkDidToken);
                this.credWorker.DeleteCredential(EvritraSsoSdkLid);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Checks only local storage, making no server call, for a stored UD token. When one exists
        /// it returns the user id, Lid data and DId, and records a login time if none is stored.
        /// When none exists it still reports Success, with empty fields. Only a failure while
        /// reading the store changes the status, to ErrorAccessingCredentialManager.
        /// </summary>
        public CheckTokenResponse TokenExists()
        {
            try
            {
                string credentialUserName = CredentialUserName;
                string udTokenJson = this.credWorker.GetCredential(EvritraSsoSdkUDToken, out credentialUserName);
                string udToken = this.ExtractUDToken(udTokenJson);
                string userId = this.ExtractUserId(udTokenJson);

                string lidUserName = this.LoadLidUserName();
                string lidGuid = this.LoadLidGuid();

                string dId = this.credWorker.GetCredential(EvritraSsoSdkDidToken, out credentialUserName);

                if (!string.IsNullOrWhiteSpace(udToken))
                {
                    if (!this.CheckLoginTimeExists())
                    {
                        this.SaveCurrentLoginTime();
                    }
                    return new CheckTokenResponse(true, userId, lidUserName, lidGuid, dId, true, Convert.ToInt32(ResponseStatus.Success));
                }
                else
                {
                    return new CheckTokenResponse(false, string.Empty, string.Empty, string.Empty, string.Empty, true, Convert.ToInt32(ResponseStatus.Success));
                }
            }
            catch
            {
                return new CheckTokenResponse(false, string.Empty, string.Empty, string.Empty, string.Empty, false, Convert.ToInt32(ResponseStatus.ErrorAccessingCredentialManager));
            }
        }

        /// <summary>
        /// True when the current-user key holds a non-empty LastLoginTime; a missing key makes
        /// GetValue return null, which counts as absent, and any exception also gives false.
        /// </summary>
        private bool CheckLoginTimeExists()
        {
            try
            {
                if (System.Environment.Is64BitOperatingSystem == true)
                {
                    return !string.IsNullOrEmpty((string)Registry.GetValue(CurrentUserKeyPath64, LastLoginTimeKeyName, String.Empty)); ;
                }
                else
                {
                    return !string.IsNullOrEmpty((string)Registry.GetValue(CurrentUserKeyPath32, LastLoginTimeKeyName, String.Empty));
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Returns the stored login-time string. If none is stored but a UD token exists, it saves
        /// the current time and returns it, so a user who signed in earlier gets a time on the
        /// first query. With neither, or on any error, it returns an empty string.
        /// </summary>
        public string GetLastLoginTime()
        {
            try
            {
                string loginTime = string.Empty;

                if (System.Environment.Is64BitOperatingSystem == true)
                {
                    loginTime = (string)Registry.GetValue(CurrentUserKeyPath64, LastLoginTimeKeyName, String.Empty);
                }
                else
                {
                    loginTime = (string)Registry.GetValue(CurrentUserKeyPath32, LastLoginTimeKeyName, String.Empty);
                }

                if (string.IsNullOrEmpty(loginTime))
                {
                    string credentialUserName = CredentialUserName;
                    string udTokenJson = this.credWorker.GetCredential(EvritraSsoSdkUDToken, out credentialUserName);
                    string udToken = this.ExtractUDToken(udTokenJson);

                    // Only a well-formed three-part UD value counts as signed in here, since
                    // ExtractUDToken returns empty for anything else.
                    if (!string.IsNullOrWhiteSpace(udToken))
                    {
                        return SaveCurrentLoginTime();
                    }
                }

                return loginTime;
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Both helpers read the UD|token|userid credential value through ExtractToken; index 0,
        /// the UD marker, is never returned.
        /// </summary>
        private string ExtractUDToken(string input) { return ExtractToken(input, 1); }
        private string ExtractUserId(string input) { return ExtractToken(input, 2); }

        /// <summary>
        /// Returns the UDtoken or the UserID dependent on the token index
        /// UD token || userid
        /// </summary>
        private string ExtractToken(string input, int index)
        {
            // The input must split into exactly three parts on |. For example, UD|abc|42 gives abc
            // for index 1 and 42 for index 2. Input with two or four parts gives an empty string,
            // and so do empty input and an index outside 1 to 2.
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }
            else if ((index < 1) || (index > 2))
            {
                return string.Empty;
            }
            var components = input.Split('|');
            if ((components != null) && (components.Length == 3))
            {
                return components[index];
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the part before the first | of the Lid entry, or the whole value when it has no
        /// |; an empty or missing entry gives an empty string.
        /// </summary>
        private string LoadLidUserName()
        {
            string credentialUserName = CredentialUserName;
            string lidJson = this.credWorker.GetCredential(EvritraSsoSdkLid, out credentialUserName);

            if (!string.IsNullOrEmpty(lidJson))
            {
                var components = lidJson.Split('|');
                return components[0];
            }
            return string.Empty;
        }

        /// <summary>
        /// Any text Json.NET can parse as a token passes, so a bare number or quoted string is
        /// accepted as well as an object. Only JsonReaderException is caught here; any other
        /// exception reaches the caller's catch.
        /// </summary>
        private static bool ValidateJSON(string s)
        {
            try
            {
                JToken.Parse(s);
                return true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the local time, in DateTime's default ToString format for the current culture,
        /// under the current user's key. It returns that same string, which GetLastLoginTime passes
        /// straight to its caller. Registry.SetValue creates the key when it is missing, and any
        /// failure returns an empty string.
        /// </summary>
        private string SaveCurrentLoginTime()
        {
            try
            {
                DateTime? loginTime = DateTime.Now;
                string loginTimeStr = loginTime.ToString();

                if (System.Environment.Is64BitOperatingSystem == true)
                {
                    Registry.SetValue(CurrentUserKeyPath64, LastLoginTimeKeyName, loginTimeStr);
                }
                else
                {
                    Registry.SetValue(CurrentUserKeyPath32, LastLoginTimeKeyName, loginTimeStr);
                }

                return loginTimeStr;
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the part after the first | of the Lid entry, which EnableSSO writes as
        /// UserName|UserGUID; an empty or missing entry gives an empty string.
        /// </summary>
        private string LoadLidGuid()
        {
            string credentialUserName = CredentialUserName;
            string lidJson = this.credWorker.GetCredential(EvritraSsoSdkLid, out credentialUserName);

            if (!string.IsNullOrEmpty(lidJson))
            {
                var components = lidJson.Split('|');
                return components[1];
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads the body of the error response carried by the WebException and deserializes it as
        /// SSOBaseResponse, whose Status callers return as their code. Any failure while reading or
        /// parsing returns null, which most callers turn into ErrorCommunicatingWithServer.
        /// </summary>
        private SSOBaseResponse ParseServerError(WebException ex)
        {
            try
            {
                var responseStream = ex.Response.GetResponseStream();
                var reader = new System.IO.StreamReader(responseStream);
                var text = reader.ReadToEnd();
                var serverError = JsonConvert.DeserializeObject<SSOBaseResponse>(text);

                return serverError;
            }
            catch (Exception)
            {
                return null;
            }
        }

    }
}
