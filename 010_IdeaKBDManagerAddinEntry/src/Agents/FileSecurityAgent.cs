using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using Evritra.CertificateValidation;
using Microsoft.Win32;

namespace IdeaKBDManagerAddin.Entry.Agents
{
    /// <summary>
    /// How a stored launch file was verified; stored as the entry's ValidationType. 0 is a plain
    /// document that needs no check.
    /// </summary>
    public enum SecurtityType
    {
        None = 0,
        Signature = 1,
        TrustedInstaller = 2,
        UserConsent = 3,
        Others = 4,
        UAP = 5
    }

    public class SecurityInfo
    {
        public byte[] DpApiValue { get; set; }

        public byte[] SHA256HashValue { get; set; }

        public SecurtityType Type { get; set; }

        public SelectApplicationMethod SelectApplicationMethod { get; set; }
    }

    /// <summary>
    /// Decides how far a picked file can be trusted and stores that proof beside the launch entry,
    /// so the key can later check the file it runs is the one the user chose.
    /// </summary>
    public class FileSecurityAgent
    {
        private const string KeyValidationType = "ValidationType";
        private const string KeyDpApiValue = "DpApiValue";
        private const string KeySHA256 = "SHA256";
        private const string KeySelectApplicationMethod = "SelectApplicationMethod";
        // NT SERVICE\TrustedInstaller owns the files Windows itself protects.
        private static readonly SecurityIdentifier TrustedInstallerSid =
            new SecurityIdentifier("S-1-5-80-956008885-3418522649-1831038044-1853292631-2271478464");

        /// <summary>
        /// True when the file carries a trusted signature.
        /// </summary>
        public bool CVlibrary(string filePath)
        {
            return FileValidator.GetTrustStatus(filePath) == TrustStatus.Trusted;
        }

        /// <summary>
        /// True when the file is owned by TrustedInstaller, i.e. lies in a protected location.
        /// </summary>
        public bool IsTrustedInstallerAvailable(string filePath)
        {
            try
            {
                var owner = File.GetAccessControl(filePath, AccessControlSections.Owner).GetOwner(typeof(SecurityIdentifier));
                return TrustedInstallerSid.Equals(owner);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public byte[] GetSHA256Hash(string filePath)
        {
            using (var sha256 = SHA256.Create())
            using (var stream = File.OpenRead(filePath))
            {
                return sha256.ComputeHash(stream);
            }
        }

        public void GetSecurityInfoFromFile(string filePath, ref SecurityInfo securityInfo)
        {
            if (CVlibrary(filePath))
            {
                securityInfo.Type = SecurtityType.Signature;
            }
            else if (IsTrustedInstallerAvailable(filePath))
            {
                securityInfo.Type = SecurtityType.TrustedInstaller;
            }
            else
            {
                securityInfo.Type = SecurtityType.Others;
                securityInfo.SHA256HashValue = GetSHA256Hash(filePath);
            }
        }

        public void WriteSecurityInfoToRegistry(ref RegistryKey registryKey, SecurityInfo securityInfo)
        {
            registryKey.SetValue(KeyValidationType, (int)securityInfo.Type, RegistryValueKind.DWord);
            registryKey.SetValue(KeySelectApplicationMethod, (int)securityInfo.SelectApplicationMethod, RegistryValueKind.DWord);
            if (securityInfo.DpApiValue != null)
            {
                registryKey.SetValue(KeyDpApiValue, securityInfo.DpApiValue, RegistryValueKind.Binary);
            }
            if (securityInfo.SHA256HashValue != null)
            {
                registryKey.SetValue(KeySHA256, securityInfo.SHA256HashValue, RegistryValueKind.Binary);
            }
        }
    }

    /// <summary>
    /// Asks the keyboard utility library whether a file is a Windows executable.
    /// </summary>
    public class BaseUtilityAgent
    {
        public bool IsExecutable(string filePath)
        {
            return BaseUtilityAPI.IsExecutable(filePath) == BaseUtilErrorCode.SUCCESS;
        }
    }
}
