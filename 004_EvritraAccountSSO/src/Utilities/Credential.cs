using Evritra.Account.SSO.Utilities;
using System.Security;

namespace Evritra.Account.SSO.Utilities
{
    /// <summary>
    /// Credential: An object representing a credential.
    /// </summary>
    internal class Credential
    {
        /// <summary>
        /// All fields are readonly and set once in the constructor.
        /// </summary>
        private readonly string _applicationName;
        private readonly string _userName;
        private readonly string _password;
        private readonly CRED_TYPE _credentialType;

        public CRED_TYPE CredentialType
        {
            get { return _credentialType; }
        }

        public string ApplicationName
        {
            get { return _applicationName; }
        }

        public string UserName
        {
            get { return _userName; }
        }

        public string Password
        {
            get { return _password; }
        }

        ///<summary>
        /// Creates a new Credential
        /// </summary>
        /// <param name="credentialType">Generic or domain type.</param>
        /// <param name="applicationName">The name it is stored under.</param>
        /// <param name="userName">Username of the account.</param>
        /// <param name="password">Password of the account.</param>
        public Credential(CRED_TYPE credentialType, string applicationName, string userName, string password)
        {
            // Values are stored as passed, with no null checks.
            _applicationName = applicationName;
            _userName = userName;
            _password = password;
            this._credentialType = credentialType;
        }

        public override string ToString()
        {
            return string.Format("CRED_TYPE: {0}, ApplicationName: {1}, UserName: {2}", CredentialType, ApplicationName, UserName);
        }

    }
}
