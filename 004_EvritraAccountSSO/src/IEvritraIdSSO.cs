using System;           /* Exception Handling */
using System.Security;  /* Unmanaged Strings */
using Evritra.Account.SSO.Response;
using Evritra.Account.SSO.Utilities;

namespace Evritra.Account.SSO
{
    /// <summary>
    /// Public entry point. Each call returns a typed response whose success and status report the
    /// outcome.
    /// </summary>
    public interface IEvritraIdSSO
    {
        /// <summary>sets Device Token and returns a logon URL and UAD Token silently.  </summary>
        /// <returns><see cref="RequestTokenResponse"/></returns>
        /// <remarks>Returned parameters can be combined to create a UserProfile request.  
        /// All returned parameters: logonURL, uadtoken, userid, and username are required to create the Identify URL. **</remarks>
        RequestTokenResponse RequestTokenSilently();
        /// <summary>sets Device Token and returns a logon URL and UAD Token.  </summary>
        /// <returns><see cref="RequestTokenResponse"/></returns>
        /// <remarks>Returned parameters can be combined to create a UserProfile request.  
        /// All returned parameters: logonURL, uadtoken, userid, and username are required to create the Identify URL. **</remarks>
        RequestTokenResponse RequestToken();
        /// <summary>signs the user out of the service.</summary>
        /// <param name="UAD">It's the token used as a password.  The new authorization token must be provided to disable SSO.</param>
        /// <returns><see cref="SSOResponse"/></returns>
        /// <remarks>It's the token used as a password.  The new authorization token must be provided to disable SSO.</remarks>
        SSOResponse SignOut(string UAD, bool clearDeviceToken = true);
        /// <summary>enables the SSO feature of the framework.</summary>
        /// <returns><see cref="SSOResponse"/></returns>
        SSOResponse EnableSSO(string UAD, string UserId, string UserName, string UserGuid);
        /// <summary>Gets the User Profile information.</summary>
        /// <param name="UAD">The token required to request the profile.</param>
        /// <returns><see cref="UserProfileResponse"/></returns>
        UserProfileResponse GetUserProfile(string UAD);
        /// <summary>Deletes the ClientID key from the windows credential store.</summary>
        /// <returns>true if deleted, false if not found.</returns>
        bool ClearCredential();

        /// <summary>
        /// Reports whether a device token is stored, plus the identity fields returned with it.
        /// </summary>
        CheckTokenResponse TokenExists();
    }
}
