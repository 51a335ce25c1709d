using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Evritra.Account.SSO.Utilities
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Provider signature passed to GetSystemFirmwareTable to select the raw SMBIOS table.
        /// </summary>
        public const UInt32 RSMB = 0x52534D42;  //Identifier for MSFT Raw SMBIOS Data

        /// <summary>
        /// Writes a name-password pair into the credential vault.
        /// </summary>
        /// <param name="userCredential">The name-password pair that should be written.</param>
        /// <param name="flags">Flags are not used, should be zero.</param>
        /// <returns></returns>
        [DllImport("Advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "CredWriteW")]
        public static extern bool CredWrite([In] ref CREDENTIAL userCredential, [In] uint flags);

        /// <summary>
        /// Writes a name-password pair into the credential vault.
        /// </summary>
        /// <param name="userCredential">The name-password pair that should be written.</param>
        /// <param name="flags">Flags are not used, should be zero.</param>
        /// <returns></returns>
        [DllImport("Advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "CredWriteW")]
        public static extern bool CredWrite2(ref CREDENTIAL2 userCredential, uint flags);


        /// <summary>
        /// Reads a name-password pair from the credential vault.
        /// </summary>
        ///<param name="target">The name of the target.</param>
        ///<param name="type">The type of the credential to retrieve.</param>
        ///<param name="credential">(Receives) A pointer to the retrieved credential. This memory is allocated by the system and must be freed.</param>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "CredReadW")]
        public static extern bool CredRead([In] string target, [In] CRED_TYPE type, [In] int reservedFlag, out IntPtr credentialPtr);


        /// <summary>
        /// Deletes an entry from the password vault.
        /// </summary>
        /// <param name="target">The name of the target.</param>
        /// <param name="type">The type of the credential to retrieve.</param>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "CredDeleteW")]
        public static extern bool CredDelete([In] string target, [In] CRED_TYPE type, [In] int flags);

        /// <summary>
        /// Releases memory returned by CredRead. It must run once for each such pointer, and only
        /// once.
        /// </summary>
        [DllImport("Advapi32.dll", SetLastError = true, EntryPoint = "CredFree")]
        public static extern void CredFree([In] IntPtr credentialPtr);

        /// <summary>
        /// Enum the each credential in the Windows Vault.
        /// </summary>
        [DllImport("advapi32", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CredEnumerate(string filter, int flag, out int count, out IntPtr pCredentials);

        /// <summary>
        /// Prompts the consumer for the credentials.
        /// </summary>
        [DllImport("credui.dll", CharSet = CharSet.Unicode)]
        public static extern CredUIReturnCodes CredUIPromptForWindowsCredentials(ref CREDUI_INFO uiInfo, int authError, ref int authPackage, IntPtr InAuthBuffer, int InAuthBufferSize, out IntPtr refOutAuthBuffer, out int refOutAuthBufferSize, ref bool fSave, PromptForWindowsCredentialsFlags flags);

        /// <summary>
        /// Unpacks the authentication buffer into user name, domain and password.
        /// </summary>
        /// <returns></returns>
        [DllImport("credui.dll", CharSet = CharSet.Unicode)]
        public static extern bool CredUnPackAuthenticationBuffer(int dwFlags, IntPtr pAuthBuffer, int cbAuthBuffer, StringBuilder pszUserName, ref int pcchMaxUserName, StringBuilder pszDomainName, ref int pcchMaxDomainame, StringBuilder pszPassword, ref int pcchMaxPassword);

        /// <summary>
        /// Packs the supplied credentials into an authentication buffer.
        /// </summary>
        /// <returns></returns>
        [DllImport("credui.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CredPackAuthenticationBuffer(int dwFlags, string pszUserName, string pszPassword, IntPtr pPackedCredentials, ref int pcbPackedCredentials);

        /// <summary>
        /// Provides information to CredUIPromptForWindowsCredentials
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CREDUI_INFO
        {
            /// <summary>
            /// Must be set to Marshal.SizeOf of this struct before the call.
            /// </summary>
            public int cbSize;
            public IntPtr hwndParent;
            public string pszMessageText;
            public string pszCaptionText;
            public IntPtr hbmBanner;
        }

        /// <summary>
        /// Same field order as CREDENTIAL, but with raw pointers, so any strings must be marshaled
        /// by the caller.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CREDENTIAL2
        {
            public UInt32 Flags;
            public CRED_TYPE Type;
            public IntPtr TargetName;
            public IntPtr Comment;
            /// <summary>
            /// The field order and types must match the native layout exactly, or every later field
            /// is read at the wrong offset.
            /// </summary>
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
            public UInt32 CredentialBlobSize;
            public IntPtr CredentialBlob;
            public UInt32 Persist;
            public UInt32 AttributeCount;
            public IntPtr Attributes;
            public IntPtr TargetAlias;
            public IntPtr UserName;
        }

        /// <summary>
        /// A credential.
        /// </summary>
        //https://msdn.microsoft.com/en-us/library/windows/desktop/aa374804(v=vs.85).aspx
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CREDENTIAL
        {
            /// <summary>
            /// Bit member that identifies characteristics of the credential.
            /// </summary>
            public int flags;

            /// <summary>
            /// Type of the credential. This member cannot be changed after the credential is created
            /// For a list of the defined types, see Credential Types.
            /// </summary>
            public int type;

            /// <summary>
            /// Name of the target for the credential. The target name must be unique.
            /// It is recommended that one of the following formats be used:
            /// 
            /// Generic
            /// The recommended format for the string is Target where Target is a string that is unique to the target user or target system.
            /// 
            /// Domain Password
            /// The recommended format for the string is Domain:{service=Service;domain=Domain} where Domain is the DNS or flat-name of the domain, and Service is the type of service provided by that domain. 
            /// 
            /// Domain Certificate
            /// The recommended format for the string is Domain:{class=certificate;target=Identity} where Identity is the user identity found in the certificate being read. 
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string targetName;

            /// <summary>
            /// Comment associated with the credential. Users may see this comment when viewing the properties of a credential. The comment cannot be longer than 256 characters.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string comment;

            /// <summary>
            /// Date and time of the last modification of the credential.
            /// </summary>
            public System.Runtime.InteropServices.ComTypes.FILETIME lastWritten;

            /// <summary>
            /// Number of bytes in the CredentialBlob member. This queried value may differ from the set value, if the credential type is CRED_TYPE_DOMAIN_EXTENDED. 
            /// However, the queried value will not be greater than CRED_MAX_CREDENTIAL_BLOB_SIZE.
            /// </summary>
            public int credentialBlobSize;

            /// <summary>
            /// Secret data for the credential. The CredentialBlob member can be both read and written, and the value will be available for callers that have the CRED_ENUMERATE_ALL_CREDENTIALS privilege or made the credential. 
            /// User interface (UI) elements should not be enabled to modify the value of this member unless the CRED_FLAGS_USERNAME_TARGET flag is set or the credential type is CRED_TYPE_GENERIC. 
            /// An application can use CRED_TYPE_DOMAIN_EXTENDED to store application-defined data in this member. The secret data can be retrieved by calling the CredRead function and examining the CredentialBlob member of the returned CREDENTIAL structure. 
            /// If the credential type is CRED_TYPE_DOMAIN_VISIBLE_PASSWORD, use LsaLogonUser to retrieve the secret data.
            /// If the credential type is CRED_TYPE_DOMAIN_PASSWORD, use NetUserEnum to retrieve the secret data. 
            /// If the credential type is CRED_TYPE_DOMAIN_CERTIFICATE, use CertFindCertificateInStore to retrieve the secret data. 
            /// If the credential type is CRED_TYPE_DOMAIN_EXTENDED, use CredIsMarshaledCredential to determine what type of name is in the credential's TargetName. 
            /// If CredIsMarshaledCredential returns TRUE, call UnmarshalCredential to retrieve the user name and call the function represented by the Namespace in the target name.
            /// If CredIsMarshaledCredential returns FALSE, call the function represented by the Namespace in the target name. 
            /// </summary>
            public IntPtr credentialBlob;

            /// <summary>
            /// Defines the persistence of this credential. This member can be one of the following values:
            /// 0x1 CRED_PERSIST_SESSION
            /// -The credential persists for the life of the logon session. It will not be visible to other logon sessions of this same user.
            /// It will not exist after this user logs off and back on.
            /// 0x2 CRED_PERSIST_LOCAL_MACHINE
            /// -The credential persists for all subsequent logon sessions on this same computer. It is visible to other logon sessions of this same user on this same computer and not visible to logon sessions for this user on other computers. 
            /// 0x3 CRED_PERSIST_ENTERPRISE(Breaks applications on 8.1+)
            /// -The credential persists for all subsequent logon sessions on this same computer. It is visible to other logon sessions of this same user on this same computer and to logon sessions for this user on other computers.
            /// *This option can be implemented as locally persisted credential if the administrator or user configures the user account to not have this capability. Applications that write a credential with this persistence should be prepared for the credential to be written to the local_machine persistence instead of enterprise. */
            /// </summary>
            public int persist;

            /// <summary>
            /// Number of application-defined attributes to be associated with the credential. This member cannot be changed after the credential is created. Its value will not exceed CRED_MAX_ATTRIBUTES.
            /// </summary>
            public int attributeCount;

            /// <summary>
            /// Application-defined attributes that are associated with the credential. This member can be read and written. If not NULL, the buffer pointed to by this member must be freed by using CredFree. When this structure is embedded in a CREDENTIAL_TARGET_INFORMATION structure, the string pointed to by the TargetNames and NetbiosTargetName members must be contained in the buffer pointed to by this member.
            /// </summary>
            public IntPtr credAttribute;

            /// <summary>
            /// Alias for the TargetName member. This member is ignored if set on input to CredWrite and will be ignored on output from a CredRead or CredEnumerate.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string targetAlias;

            /// <summary>
            /// User name of the account used to connect to TargetName.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string userName;
        }

        /// <summary>
        /// The return codes for the CredUIPromptForWindowsCredentials function.
        /// </summary>
        public enum CredUIReturnCodes
        {
            /// <summary>
            /// Win32 error codes as returned by the prompt function.
            /// </summary>
            NO_ERROR = 0,
            ERROR_CANCELLED = 1223,
            ERROR_NO_SUCH_LOGON_SESSION = 1312,
            ERROR_NOT_FOUND = 1168,
            ERROR_INVALID_ACCOUNT_NAME = 1315,
            ERROR_INSUFFICIENT_BUFFER = 122,
            ERROR_INVALID_PARAMETER = 87,
            ERROR_INVALID_FLAGS = 1004,
        }

        /// <summary>
        /// Various flags that can be set for the CredUIPromptForWindowsCredentials function.
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/bb775605(v=vs.85).aspx
        /// </summary>
        [Flags]
        public enum PromptForWindowsCredentialsFlags
        {
            /// <summary>
            /// The caller is requesting that the credential provider return the user name and password in plain text.
            /// </summary>
            CREDUIWIN_GENERIC = 0x1,
            /// <summary>
            /// The Save check box is displayed in the dialog box.
            /// </summary>
            CREDUIWIN_CHECKBOX = 0x2,
            /// <summary>
            /// Only credential providers that support the authentication package specified by the ulAuthPackage parameter should be enumerated.
            /// </summary>
            CREDUIWIN_AUTHPACKAGE_ONLY = 0x10,
            /// <summary>
            /// Only credential providers registered for logon should be shown.
            /// </summary>
            CREDUIWIN_IN_CRED_ONLY = 0x20,
            /// <summary>
            /// The Administrator is enumerated as a user name in the credentials dialog box.
            /// </summary>
            CREDUIWIN_ENUMERATE_ADMINS = 0x100,
            CREDUIWIN_ENUMERATE_CURRENT_USER = 0x200,
            /// <summary>
            /// The credential dialog box should be displayed on the secure desktop.
            /// This value cannot be combined with CREDUIWIN_GENERIC.
            /// </summary>
            CREDUIWIN_SECURE_PROMPT = 0x1000,
            /// <summary>
            /// The credential provider should pack the credentials for a 32-bit caller on 64-bit Windows.
            /// </summary>
            CREDUIWIN_PACK_32_WOW = 0x10000000,
        }

        /// <summary>
        /// Wrapper to GetSystemFirmwareTable API
        /// This function retrieves the specified system firmware table.
        /// https://msdn.microsoft.com/en-in/library/windows/desktop/ee632838(v=vs.85).aspx
        /// </summary>
        /// <param name="signature">Firmware table provider signature. This is same the ACPI signature(unsigned long acpiSig) if the provider is an ACPI system.</param>
        /// <param name="tableID">Identifier of the table to be retrieved. Note that the combination of Signature and TableID determines the identity of the firmware table.</param>
        /// <param name="buffer">Pointer to a buffer allocated by the caller to receive the firmware table data. The buffer should be 0 (NULL) if the bufferSize passed is 0</param>
        /// <param name="bufferSize">Size of the buffer, in bytes. If BufferSize = 0 function returns the size of the firmware table buffer.</param>
        /// <returns>The size of buffer required if bufferSize is 0 else returns the number of bytes written to the buffer parameter. If the field pointed by the buffer is lesser than the retreived firmware table, then the buffer is filled with only the number of bytes as the size of buffer. </returns>
        [DllImport("kernel32.dll", EntryPoint = "GetSystemFirmwareTable")]
        public static extern uint GetSystemFirmwareTable(
            [In]UInt32 signature,
            [In] UInt32 tableID,
            [Out]IntPtr buffer,
            [In]UInt32 bufferSize);
        /// <summary>
        /// Returns the SMBIOS structure data without the 8-byte header. Returns null on any
        /// failure, on a zero size, or when the two calls disagree on the size.
        /// </summary>
        public static Byte[] GetSMBiosTable()
        {
            Byte[] smBiosData = null;
            IntPtr buffer = IntPtr.Zero;
            try
            {
                // With a null buffer and zero size, the call only reports how large the table is.
                UInt32 tableSize = GetSystemFirmwareTable(RSMB, 0, IntPtr.Zero, 0/*do not pass buffer*/); /*This will return size of the required buffer*/

                if (0 < tableSize)
                {//method call success. Now get appropriate size
                    buffer = Marshal.AllocHGlobal((int)tableSize);// Allocate buffer of the size required to get the SMBios table.
                    UInt32 rc = GetSystemFirmwareTable(RSMB, 0, buffer, tableSize); // Now get the Raw SMBIOS firmware data of an ACPI system
                    // A returned size different from the first call is treated as failure, and
                    // smBiosData stays null.
                    if (0 < rc && tableSize == rc)
                    {//method call success and table size matched
                        // The first 8 bytes are skipped. For example, a tableSize of 1032 gives a
                        // 1024-byte array.
                        smBiosData = new Byte[tableSize - 8];// firmware table will return with the Provider Signature, TableID, and Reserved - all of 4 bytes size(total 8 bytes)
                        Marshal.Copy(new IntPtr(buffer.ToInt64() + 8), smBiosData, 0, (int)tableSize - 8);//Copying the actual Raw SMBIOS buffer after  the 4 byte Signature, TableID and Reserved fields
                    }
                    // The buffer is freed and set to zero here, so the finally block does not free
                    // it a second time.
                    Marshal.FreeHGlobal(buffer);//freeing allocated heap
                    buffer = IntPtr.Zero;
                }
            }
            catch//if any exception is caught
            {
                // Any exception discards partial data, so callers see either the full table or
                // null.
                smBiosData = null;
            }
            finally//Free memory if it is still in scope.
            {
                try
                {
                    // Only runs when an exception occurred after the buffer was allocated.
                    if (IntPtr.Zero != buffer)
                    {
                        Marshal.FreeHGlobal(buffer);
                        buffer = IntPtr.Zero;
                    }
                }
                catch { }
            }
            return smBiosData;
        }
    }
}
