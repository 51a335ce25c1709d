using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace VeldeVik.PayloadTypes.Response
{
    /// <summary>
    /// Reply payloads; Success and Status carry the SSO library's result (Status 0 = success).
    /// </summary>
    public class SSOResponse : Serialization<SSOResponse>
    {
        [JsonProperty("success")]
        public bool Success { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }
    }

    /// <summary>
    /// The signed-in user ("userName", as 019 reads it).
    /// </summary>
    public class SSOUserResponse : SSOResponse
    {
        [JsonProperty("userId")]
        public string StrUserID { get; set; }

        [JsonProperty("userName")]
        public string StrUserName { get; set; }

        [JsonProperty("userGuid")]
        public string StrUserGuid { get; set; }
    }

    /// <summary>
    /// Get-Token / Get-TokenSilently reply.
    /// </summary>
    public class RequestTokenResponse : SSOUserResponse
    {
        [JsonProperty("logonURL")]
        public string LogonURL { get; set; }

        [JsonProperty("uadToken")]
        public string UadToken { get; set; }

        [JsonProperty("openedInBrowser")]
        public bool OpenedInBrowser { get; set; }

        [JsonProperty("winHandle")]
        public long WinHandle { get; set; }
    }

    public class UserProfileResponse : SSOResponse
    {
        [JsonProperty("jsonResponse")]
        public string JsonResponse { get; set; }
    }

    public class CheckTokenResponse : SSOUserResponse
    {
        [JsonProperty("tokenExists")]
        public bool TokenExists { get; set; }

        [JsonProperty("deviceId")]
        public string StrDeviceId { get; set; }
    }

    public class GetLastLoginTimeResponse : SSOResponse
    {
        [JsonProperty("lastLoginTime")]
        public string StrLastLoginTime { get; set; }
    }

    public class SSOUserSecretResponse : SSOResponse
    {
        [JsonProperty("secret")]
        public string StrSecret { get; set; }

        [JsonProperty("randomnumber")]
        public string StrRandomnumber { get; set; }
    }

    public class CapabilityResponse : Serialization<CapabilityResponse>
    {
        [JsonProperty("capabilityList")]
        public Capability[] CapabilityList { get; set; }
    }

    public class Capability
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("value")]
        public string Keyvalue { get; set; }
    }
}
