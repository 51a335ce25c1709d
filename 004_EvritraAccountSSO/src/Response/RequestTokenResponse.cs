/*
 * Result of a token request: the UAD token, the logon Uri, and user and device identity, on top of
 * success and status.
 */
using System;
using Evritra.Account.SSO.Models;

namespace Evritra.Account.SSO.Response
{
    public class RequestTokenResponse : SSOResponse
    {
        /// <summary>
        /// All fields null, with success false and status -1 coming from the base constructor.
        /// </summary>
        public RequestTokenResponse() {
            uadToken = null;
            logonURL = null;
            userName = null;
            userId = null;
            userGuid = null;
            deviceId = null;
         }

        /// <summary>
        /// Arguments run userId then userName, although the body assigns userName first; positional
        /// callers must follow the parameter list, not the assignment order.
        /// </summary>
        public RequestTokenResponse(string uadToken, Uri logonURL, string userId, string userName, string userGuid, string deviceId, bool success, int status)
            : base(success, status)
        {
            this.uadToken = uadToken;
            this.logonURL = logonURL;
            this.userName = userName;
            this.userId = userId;
            this.userGuid = userGuid;
            this.deviceId = deviceId;
        }

        public string uadToken { get; internal set; }
        public Uri logonURL { get; internal set; }
        public string userName { get; internal set; }
        public string userId { get; internal set; }
        public string userGuid { get; internal set; }
        public string deviceId { get; internal set; }
    }
}
