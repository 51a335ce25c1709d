/*
 * Base result carried by every public SSO response: a success flag and an integer status, which
 * default to false and -1 when the parameterless constructor is used. ResponseStatus lists 0 for
 * success and the codes 1001 to 1010 for failures.
 */
namespace Evritra.Account.SSO.Response
{
    public class SSOResponse
    {
        public SSOResponse()
        {
            success = false;
            status = -1;
        }

        public SSOResponse(bool success, int status)
        {
            this.success = success;
            this.status = status;
        }

        /// <summary>
        /// Setters are internal, so code outside this assembly can only read these values.
        /// </summary>
        public bool success { get; internal set; }
        public int status { get; internal set; }
    }

    public enum ResponseStatus
    {
        ErrorCommunicatingWithServer         = 1001,
        InvalidResponse                      = 1002,
        InvalidLogonURL                      = 1003,
        InvalidDId                           = 1004,
        ErrorAccessingCredentialManager      = 1005,
        ErrorGettingMTMOrSerialNumber        = 1006,
        InvalidUserId                        = 1007,
        InvalidUserInfo                      = 1008,
        InvalidParameter                     = 1009,
        InvalidUnknown                       = 1010,
        Success                              = 0,
    }
}
