using System;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Evritra.Account.SSO.Interfaces;

namespace Evritra.Account.SSO.Utilities
{
    /// <summary>
    /// CredWorker is a helper class to read and write sensitive information in the
    /// Windows Credential Vault. The framework uses this class to store the device token.
    /// The target argument is a general string that contains a unique identifier for a credential.
    /// It is placed in the CREDENTIAL structure's target name field.
    /// 
    /// Once data is obtained through the credential mechanism
    /// the CredFree must be called in order to reclaim this memory.
    /// </summary>
    internal class CredWorker : ICredWorker
    {
        #region ICredentialWorker functions
        /// <summary>
        /// Gets the credential from the vault.
        /// Windows Credential Vault stores Credentials with separate Target Names,and avoids Middleware Field issues.
        /// </summary>
        /// <param name="target">The key used to store the previously set password.</param>
        /// <returns>Returns an empty string if the password was not read successfully, otherwise returns the password.</returns>
        public string GetCredential(string target, out string username)
        {
            // Both outputs start empty, so a missing target or a swallowed exception returns ""
            // rather than null.
            string userPassword = "";
            username = "";
            try
            {
                //Read from the Target Name
                IntPtr credentialPtr;
                // Only generic-type credentials are read, matching the type PutCredential writes
                // (type = 1).
                if (NativeMethods.CredRead(target, CRED_TYPE.GENERIC, 0, out credentialPtr))
                {
                    //Marshal to a CREDENTIAL object.
                    NativeMethods.CREDENTIAL userCredential = (NativeMethods.CREDENTIAL)Marshal.PtrToStructure(credentialPtr, typeof(NativeMethods.CREDENTIAL));

                    username = userCredential.userName;
                    //Marshal the credential blob back into a string.
                    userPassword = Marshal.PtrToStringUni(userCredential.credentialBlob, userCredential.credentialBlobSize / 2);
                    // Freed only after the blob has been copied into a managed string. Every
                    // pointer CredRead returns needs this call.
                    NativeMethods.CredFree(credentialPtr);
                }
            }
            catch { }

            //return the obtained password.
            return userPassword;
        }

        /// <summary>
        /// Writes credentials into the Windows Vault.
        /// </summary>
        /// <param name="username">a general string that contains the username to associate with the target Name.(Ex: Email)</param>
        /// <param name="target">a general string that contains a unique identifier for a credential.</param>
        /// <param name="value">the string to write into the vault.</param>
        public void PutCredential(string username, string target, string value)
        {
            // A null value writes nothing, so any credential already stored under the target is
            // left in place.
            if (value == null) return;

            // The blob size is in bytes. UTF-16 uses two bytes per char, so "abc" stores 6 bytes,
            // and GetCredential divides by 2 to get back 3 chars.
            NativeMethods.CREDENTIAL userCredential = new NativeMethods.CREDENTIAL
            {
                type = (int)CRED_TYPE.GENERIC,
                targetName = target, //use the target name to store the password
                credentialBlob = Marshal.StringToCoTaskMemUni(value), //write the string into the vault
                credentialBlobSize = System.Text.Encoding.Unicode.GetByteCount(value), //data size
                persist = (int)CredentialPersistence.LocalMachine,
                attributeCount = 0,
                userName = username
            };

            NativeMethods.CredWrite(ref userCredential, 0);

            // The buffer from StringToCoTaskMemUni belongs to this method and is released right
            // after the write.
            Marshal.FreeCoTaskMem(userCredential.credentialBlob);
            userCredential.credentialBlob = IntPtr.Zero;
        }

        /// <summary>
        /// Deletes entries from the Windows Vault using the target name.
        /// </summary>
        /// <param name="target">The key used to store the previously set password.</param>
        public void DeleteCredential(string target)
        {
            // Removes only the generic-type entry for the target.
            NativeMethods.CredDelete(target, CRED_TYPE.GENERIC, 0);
        }
        #endregion
    }

    /// <summary>
    /// Values are passed straight to the Win32 credential functions and must keep their numeric
    /// values.
    /// </summary>
    internal enum CRED_TYPE : int
    {
        GENERIC = 1,
        DOMAIN_PASSWORD = 2,
        DOMAIN_CERTIFICATE = 3,
        DOMAIN_VISIBLE_PASSWORD = 4,
        GENERIC_CERTIFICATE = 5,
        DOMAIN_EXTENDED = 6,
        MAXIMUM = 7,      // Maximum supported cred type
        MAXIMUM_EX = (MAXIMUM + 1000),  // Allow new applications to run on old OSes

    }

    /// <summary>
    /// Written into CREDENTIAL.persist, so the numeric values must stay as they are.
    /// </summary>
    internal enum CredentialPersistence : uint
    {
        Session = 0x00000001,
        LocalMachine = 0x00000002,
        Enterprise = 0x00000003
    }
}
