/*
 * Result of checking for a stored token, carrying user and device identity beside the base success
 * flag and status.
 */
namespace Evritra.Account.SSO.Response
{
    public class CheckTokenResponse : SSOResponse
    {
        /// <summary>
        /// Leaves success false and status -1 from the base constructor; userName stays null by
        /// default.
        /// </summary>
        public CheckTokenResponse() {
            tokenExists = false;
            userId = null;
            userGuid = null;
            deviceId = null;
         }

        /// <summary>
        /// userId comes before userName; both are strings, so swapped arguments still compile and
        /// silently mix the two.
        /// </summary>
        public CheckTokenResponse(bool tokenExists, string userId, string userName, string userGuid, string deviceId, bool success, int status)
            : base(success, status)
        {
            this.tokenExists = tokenExists;
            this.userId = userId;
            this.userName = userName;
            this.userGuid = userGuid;
            this.deviceId = deviceId;
        }

        public bool tokenExists { get; internal set; }
        public string userId { get; internal set; }
        public string userName { get; internal set; }
        public string userGuid { get; internal set; }
        public string deviceId { get; internal set; }
    }
}
