using System.Linq;

namespace Evritra.Account.SSO.Interfaces
{
    /// <summary>
    /// Wrapper over the credential vault. Implementations return "" rather than null when a read
    /// fails.
    /// </summary>
    internal interface ICredWorker
    {
        /// <summary>
        /// Gets the credential from the vault.
        /// </summary>
        /// <param name="target">The key used to store the previously set password.</param>
        /// <returns>Returns an empty string if the password was not read successfully, otherwise returns the password.</returns>
        string GetCredential(string target, out string username);

        /// <summary>
        /// Writes credentials into the Windows Vault.
        /// </summary>
        /// <param name="username">a general string that contains the username to associate with the target.(Ex: Email)</param>
        /// <param name="target">a general string that contains a unique identifier for a credential.</param>
        /// <param name="value">the string to write.</param>
        void PutCredential(string username, string target, string value);


        /// <summary>
        /// Deletes entries from the Windows Vault using the target name.
        /// </summary>
        /// <param name="target">The key used to store the credential.</param>
        void DeleteCredential(string target);
    }
}
