using Evritra.Account.SSO.Interfaces;
using Evritra.Account.SSO.Response;
using Evritra.Account.SSO.Utilities;
using System.Net;

namespace Evritra.Account.SSO
{
    /// <summary>
    /// This is the entry point class of library. Only this class would be exposed to consumer.
    /// </summary>
    public class EvritraIdSSO : IEvritraIdSSO
    {

        /// <summary>
        /// This is assigned only in the constructor and never replaced. Every public method
        /// forwards to it, so all instances behave according to the AppId, workers and environment
        /// given at construction.
        /// </summary>
        private EvritraIdSSOProxy proxy;

        /// <summary>
        /// Default constructor of class
        /// </summary>
        /// <param name="AppId">Evritra App ID which need be matched with UAD ID</param>
        public EvritraIdSSO(string AppId) : this(AppId, new HttpWorker(), new CredWorker())
        {
        }

        /// <summary>
        /// UAT Constructor 
        /// </summary>
        /// <param name="AppId">Evritra App ID which need be matched with UAD ID</param>
        /// <param name="ssoEnvironment">uat or prod</param>
        /// <param name="ssoUrl">UAT is Http, non is Https</param>
        internal EvritraIdSSO(string AppId, string ssoEnvironment, string ssoUrl) : this(AppId, new HttpWorker(), new CredWorker(), ssoEnvironment, ssoUrl)
        {
        }
 
        /// <summary>
        /// Overriden constructor with logging module and HTTP worker.
        /// Used for mocking library in unit testing
        /// </summary>
        /// <param name="AppId">Evritra App ID which need be matched with UAD ID</param>
        /// <param name="worker">HTTP worker</param>
        /// <param name="credWorker">Credential manager worker</param>
        internal EvritraIdSSO(string AppId, IHttpWorker worker, ICredWorker credWorker, string ssoEnvironment = null, string ssoUrl = null)
        {
            //Set the supported security protocol
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // Certificate pinning is turned on before the proxy is created, so it is already
            // active before any call through the proxy can open a connection. Keep this order if
            // more setup is added. CertificateValidator.Instance is shared, so every EvritraIdSSO
            // constructed in the process makes this call again on the same object.
            EnableCertificatePinning();
            // Through the public constructor, ssoEnvironment and ssoUrl arrive here as null.
            // Whatever environment and endpoint are used in that case is decided by the proxy, not
            // by this class.
            proxy = new EvritraIdSSOProxy(AppId, worker, credWorker, ssoEnvironment, ssoUrl);
        }

        /// <summary>
        /// See this.RequestToken()
        /// </summary>
        /// <returns>RequestTokenResponse</returns>
        public RequestTokenResponse RequestTokenSilently()
        {
            // The silent variant is a separate proxy call from RequestToken. Callers choose
            // between them, and nothing here falls back from one to the other.
            return proxy.RequestTokenSilently();
        }

        /// <summary>
        /// See detailed explanation in interface IEvritraIdSSO
        /// </summary>
        /// <returns>RequestTokenResponse</returns>
        public RequestTokenResponse RequestToken()
        {
            // The result is returned straight from the proxy, with no retry or caching at this
            // level.
            return proxy.RequestToken();
        }

        /// <summary>
        /// See detailed explanation in interface IEvritraIdSSO
        /// </summary>
        /// <param name="UAD">Incoming UAD to mask the result data if it is NOT matched with their own UAD in encrypted storage.</param>
        /// <param name="clearDeviceToken"> Bool flag to set whether to clear device token from system. default is true. 
        /// if it is set to true, after consumer sign out, the UCS user session data will be NULL. false will not clear that. 
        /// these 2 modes were designed for some special use case(e.g.  China UCS iCoud sync). Usually consumer should use default value. </param>
        /// <returns>SSO response shows result of sign out</returns>
        public SSOResponse SignOut(string UAD, bool clearDeviceToken = true)
        {
            // The clearDeviceToken value, including its default of true, is passed on unchanged.
            // Whether the stored device token survives sign out is therefore decided by the proxy
            // from this flag.
            return proxy.SignOut(UAD, clearDeviceToken);
        }

        /// <summary>
        /// See detailed explanation in interface IEvritraIdSSO
        /// </summary>
        /// <param name="UAD">Incoming UAD to mask the result data if it is NOT matched with their own UAD in encrypted storage.</param>
        public SecretResponse GenerateUserSecret(string UAD, string key, long ttl)
        {
            // The ttl is forwarded without any range check here, so zero or negative values reach
            // the proxy as they are. Unlike SetUserSecret, no value is supplied, so the secret
            // content comes from the proxy side.
            return proxy.GenerateUserSecret(UAD, key, ttl);
        }

        /// <summary>
        /// See detailed explanation in interface IEvritraIdSSO
        /// </summary>
        /// <param name="UAD">Incoming UAD to mask the result data if it is NOT matched with their own UAD in encrypted storage.</param>
        public SecretResponse GetUserSecret(string UAD, string key)
        {
            // The UAD is passed through so the proxy can mask the result when it does not match
            // the stored one. This class performs no comparison itself.
            return proxy.GetUserSecret(UAD, key);
        }

        /// <summary>
        /// Set Api Secret by encrypted/cipher text.   splited from GenerateUserSecret.
        /// Paired with IDSDK GenerateApiSecret()
        /// </summary>
        /// <param name="UAD">Incoming UAD to mask the result data if it is NOT matched with their own UAD in encrypted storage.</param>
        /// <param name="key">API private key, used as unique key</param>
        /// <param name="ttl">life cycle</param>
        /// <param name="value">Cipher text</param>
        public SecretResponse SetUserSecret(string UAD, string key, long ttl, string value)
        {
            // The value must already be cipher text. It is passed on as given, with no encryption
            // or decoding done in this class.
            return proxy.SetUserSecret(UAD, key, ttl, value);
        }

        /// <summary>
        /// Set web customize profile per UAD using the request.
        /// </summary>
        /// <param name="UAD">Incoming UAD to mask the result data if it is NOT matched with their own UAD in encrypted storage.</param>
        public SSOResponse SetUserProfile(string UAD, string info)
        {
            // The info string is forwarded unparsed. Its format is checked only further down the
            // call chain, if at all.
            return proxy.SetUserProfile(UAD, info);
        }

        /// <summary>
        /// Set user address profile.
        /// </summary>
        /// <param name="UAD">Incoming UAD to mask the result data if it is NOT matched with their own UAD in encrypted storage.</param>
        public SSOResponse SetUserAddressProfile(string UAD, string info)
        {
            // Same pass-through as SetUserProfile, but routed to the address-specific proxy call.
            return proxy.SetUserAddressProfile(UAD, info);
        }

        /// <summary>
        /// Set user email profile.
        /// </summary>
        /// <param name="UAD">Incoming UAD to mask the result data if it is NOT matched with their own UAD in encrypted storage.</param>
        public SSOResponse SetUserEmailProfile(string UAD, string info)
        {
            // Same pass-through as SetUserProfile, but routed to the email-specific proxy call.
            return proxy.SetUserEmailProfile(UAD, info);
        }

        /// <summary>
        /// Set user telephone profile.
        /// </summary>
        /// <param name="UAD">Incoming UAD to mask the result data if it is NOT matched with their own UAD in encrypted storage.</param>
        public SSOResponse SetUserTelProfile(string UAD, string info)
        {
            // Same pass-through as SetUserProfile, but routed to the telephone-specific proxy
            // call.
            return proxy.SetUserTelProfile(UAD, info);
        }

        /// <summary>
        /// Set user app data profile.
        /// </summary>
        /// <param name="UAD">Incoming UAD to mask the result data if it is NOT matched with their own UAD in encrypted storage.</param>
        public SSOResponse SetUserAppdataProfile(string UAD, string info)
        {
            // Same pass-through as SetUserProfile, but routed to the app data proxy call.
            return proxy.SetUserAppdataProfile(UAD, info);
        }

        /// <summary>
        /// See detailed explanation in interface IEvritraIdSSO
        /// </summary>
        /// <param name="UAD">Incoming UAD to mask the result data if it is NOT matched with their own UAD in encrypted storage.</param>
        /// <param name="UserId">Returned UserID from ID SDK login </param>
        /// <param name="UserName">Returned UserName from ID SDK login</param>
        /// <returns>SSO response shows if sso over enable function succeed</returns>
        public SSOResponse EnableSSO(string UAD, string UserId, string UserName, string UserGuid)
        {
            // All four identifiers are forwarded unchanged. They are expected to come from the
            // same ID SDK login.
            return proxy.EnableSSO(UAD, UserId, UserName, UserGuid);
        }

        /// <summary>
        /// See detailed explanation in interface IEvritraIdSSO
        /// Proxy to remote function to get a summary data of user
        /// </summary>
        /// <param name="UAD">Incoming UAD to mask the result data if it is NOT matched with their own UAD in encrypted storage.</param>
        /// <returns>UserProfileResponse shows a summary data including name,country,SSO,languageCode, etc.</returns>
        public UserProfileResponse GetUserProfile(string UAD)
        {
            // The returned summary is subject to the same UAD masking as the other UAD-taking
            // calls.
            return proxy.GetUserProfile(UAD);
        }

        /// <summary>
        /// See detailed explanation in interface IEvritraIdSSO
        /// </summary>
        /// <returns>True if the operation was successful, False otherwise.</returns>
        public bool ClearCredential()
        {
            // Unlike SignOut, this takes no UAD. The boolean result comes directly from the proxy.
            return proxy.ClearCredential();
        }

        /// <summary>
        /// See detailed explanation in interface IEvritraIdSSO
        /// </summary>
        /// <returns>CheckTokenResponse shows the state of current stored token</returns>
        public CheckTokenResponse TokenExists()
        {
            // This reports on the token that is currently stored. It does not request a new token.
            return proxy.TokenExists();
        }

        /// <summary>
        /// See detailed explanation in interface IEvritraIdSSO
        /// </summary>
        /// <returns>the string get from last login</returns>
        public string GetLastLoginTime()
        {
            // The string is returned exactly as the proxy gives it, with no parsing into a date
            // here.
            return proxy.GetLastLoginTime();
        }

        /// <summary>
        /// Enable the certificate pinning configurations
        /// </summary>
        private void EnableCertificatePinning()
        {
            // This acts on a process-wide singleton rather than on this instance. Its effect is
            // not limited to the lifetime of this object.
            CertificateValidator.Instance.EnableCertificateCheck();
        }
    }
}
