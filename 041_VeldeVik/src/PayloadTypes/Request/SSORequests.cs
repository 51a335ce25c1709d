using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace VeldeVik.PayloadTypes.Request
{
    /// <summary>
    /// Payload of the commands that need only the app id ("appId", as 019 sends it).
    /// </summary>
    public class SSORequest : Serialization<SSORequest>
    {
        [JsonProperty("appId")]
        public string StrAppID { get; set; }

        [JsonProperty("launchBrowser")]
        public bool LaunchBrowser { get; set; }
    }

    public class SSORequestWithToken : SSORequest
    {
        [JsonProperty("uadToken")]
        public string StrUADToken { get; set; }
    }

    public class SSOSharedAuthorityRequest : SSORequestWithToken
    {
        [JsonProperty("userId")]
        public string StrUserID { get; set; }

        [JsonProperty("userName")]
        public string StrUserName { get; set; }

        [JsonProperty("userGuid")]
        public string StrUserGuid { get; set; }
    }

    public class SignOutRequest : SSORequestWithToken
    {
        [JsonProperty("clearDeviceToken")]
        public bool ClearDeviceToken { get; set; } = true;
    }

    public class SSOUserSecretRequet : SSORequestWithToken
    {
        [JsonProperty("keyValue")]
        public string StrKeyValue { get; set; }

        [JsonProperty("ttl")]
        public long TTL { get; set; }

        [JsonProperty("secret")]
        public string StrSecret { get; set; }
    }

    public class SSOSetUserInfoRequest : SSORequestWithToken
    {
        [JsonProperty("userInfo")]
        public string StrUserInfo { get; set; }
    }

    public class BrowserLoginUserinfoRequest : Serialization<BrowserLoginUserinfoRequest>
    {
        [JsonProperty("userName")]
        public string UserName { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }
    }
}
