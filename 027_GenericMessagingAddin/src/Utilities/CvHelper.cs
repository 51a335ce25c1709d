/*
 * Checks files and XML documents against certificate or hash validation, with a process-wide
 * switch that turns every check into a pass. ShouldBypassCv only reports whether developer-mode
 * conditions hold: a registry marker, the file store host resolving to a 10.x address, and a
 * signed, unexpired developer license. It does not change the switch; only SetBypassCv does. The
 * license is read from a local cache first, and downloaded and re-cached only when the cached copy
 * fails validation. License validation itself goes through IsXmlStringTrusted, so while the switch
 * is on, any parseable unexpired license passes.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.ConstrainedExecution;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Evritra.CertificateValidation;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.SerializeUtil;
using Microsoft.Win32;
using ValidationRet = Evritra.CertificateValidation.TrustStatus;

namespace GenericMessagingAddin.Utilities
{
    public static class CvHelper
    {
        private const string ByPassCvSetting = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Evritra\VantageService";
        private const string DevLicenseAddress = "https://filestore.example/enm/vantage30/developerLicense.xml";
        private static readonly string DevLicenseStore = VantageConfigUtil.ServiceConfigRoot + @"\SystemData\developLicense\developerLicense.xml";

        /// <summary>
        /// Static and unlocked, false by default. IsAssemblyTrusted, IsXmlStringTrusted and
        /// CheckFileHash all read it.
        /// </summary>
        private static bool _bypass;

        public static void SetBypassCv(bool bypass)
        {
            _bypass = bypass;
        }

        /// <summary>
        /// The checks run in order and stop at the first failure, so DNS and the license download
        /// are reached only once the registry marker is set. Any exception, such as a DNS failure,
        /// gives false.
        /// </summary>
        public static bool ShouldBypassCv()
        {
            try
            {
                if (!IsRegistryValid())
                {
                    LogUtil.Logger.Trace("Reg not set correctly");
                    return false;
                }

                if (!IsInternalHost())
                {
                    LogUtil.Logger.Trace("Host not set correctly");
                    return false;
                }

                if (!IsDevLicenseValid())
                {
                    LogUtil.Logger.Trace("Developer license not acquired");
                    return false;
                }

                LogUtil.Logger.Trace("Developer Mode Enabled");
                return true;
            }
            catch (Exception)
            { }

            return false;
        }

        public static bool IsInternalHost()
        {
            var host = "filestore.example";
            var ipAddresses = Dns.GetHostAddresses(host);

            if (ipAddresses.Length == 0) return false;
            return Regex.IsMatch($"{ipAddresses[0]}", @"10\.\b((25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)(\.|$)){3}\b");
        }

        /// <summary>
        /// Without a hash, the file's signature trust status must be Trusted. With a hash, only the
        /// SHA-256 hex is compared, ignoring case, and the signature is not checked. An unreadable
        /// file hashes to null and so never matches.
        /// </summary>
        public static bool IsAssemblyTrusted(string filePath, out string debugInfo, string fileHash = null)
        {
            debugInfo = string.Empty;

            if (_bypass)
            {
                return true;
            }

            if (string.IsNullOrEmpty(filePath))
            {
                debugInfo = $"empty filepath for Validation, retruning false";
                return false;
            }

            if (string.IsNullOrEmpty(fileHash))
            {
                var fileTrustStatus = FileValidator.GetTrustStatus(filePath);
                debugInfo = $"fileTrust status to {filePath}:{fileTrustStatus}";
                return fileTrustStatus == ValidationRet.Trusted;
            }

            return fileHash.Equals(GetFileHash(filePath), StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool IsXmlStringTrusted(this string xmlContent, out string debugInfo)
        {
            debugInfo = string.Empty;

            if (_bypass)
            {
                return true;
            }

            if (string.IsNullOrEmpty(xmlContent))
            {
                debugInfo = $"empty xmlContent for Validation, retruning false";
                return false;
            }

            // Whitespace is preserved so the signed text is checked exactly as received, and a
            // null resolver stops external references from being fetched. Malformed XML makes
            // LoadXml throw to the caller.
            var xmlDoc = new XmlDocument()
            {
                PreserveWhitespace = true,
                XmlResolver = null
            };

            xmlDoc.LoadXml(xmlContent);
            var fileValidator = new XMLFileValidator();
            var fileTrustStatus = fileValidator.GetTrustStatus(xmlDoc);
            // The debug text includes at most the first 50 characters of the XML.
            debugInfo = $"fileTrust status to {xmlContent.Substring(0, Math.Min(50, xmlContent.Length))}:{fileTrustStatus}";
            return fileTrustStatus == ValidationRet.Trusted;
        }

        /// <summary>
        /// A missing file never matches; otherwise the bypass passes any file, else the SHA-256
        /// must equal hash, ignoring case.
        /// </summary>
        public static bool CheckFileHash(string filePath, string hash)
        {
            if (!File.Exists(filePath))
            {
                return false;
            }

            return _bypass || (GetFileHash(filePath)?.Equals(hash, StringComparison.InvariantCultureIgnoreCase) ?? false);
        }

        /// <summary>
        /// The SHA-256, in hex, of the parts joined in order (a null part counts as empty), e.g. to
        /// name a filter and version pair.
        /// </summary>
        public static string GetStringHash(params string[] parts)
        {
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                var bytes = Encoding.UTF8.GetBytes(string.Concat(parts));
                // BitConverter yields dash-separated uppercase pairs, so dropping the dashes gives
                // 64 uppercase hex characters.
                return BitConverter.ToString(sha256.ComputeHash(bytes)).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// Returns null on any failure, e.g. a missing or locked file, instead of throwing.
        /// </summary>
        private static string GetFileHash(string filePath)
        {
            try
            {
                using (var sha256 = System.Security.Cryptography.SHA256.Create())
                {
                    using (var stream = File.OpenRead(filePath))
                    {
                        return BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-", string.Empty);
                    }
                }
            }
            catch
            {

            }

            return null;
        }

        private static bool IsRegistryValid()
        {
            // The value must be stored as binary; any other registry type gives null through the
            // as cast and fails the check.
            var value = Registry.GetValue(ByPassCvSetting, "{578E2471-CFB9-4C42-8A4F-930E5304DD21}", null) as byte[];
            if (value == null)
            {
                return false;
            }

            // The whole byte value, read as ASCII, must equal "Disabled" exactly, with case
            // counted.
            var valueString = Encoding.ASCII.GetString(value);
            return "Disabled".Equals(valueString);
        }

        private static bool IsDevLicenseValid()
        {
            var localFile = new FileInfo(DevLicenseStore);
            // Creates the cache folder up front so the later write in CacheLicense can succeed.
            if (!localFile.Exists && localFile.DirectoryName != null)
            {
                Directory.CreateDirectory(localFile.DirectoryName);
            }

            var licenseString = GetCachedLicense();

            // A cached copy that still validates is reused, and the network is touched only when
            // it does not.
            if (!IsValidLicense(licenseString))
            {
                licenseString = GetOnlineLicense();
                // Any non-empty download is written to the cache, and the final check below
                // decides the result.
                CacheLicense(licenseString);
            }

            return IsValidLicense(licenseString);
        }

        private static void CacheLicense(string licenseString)
        {
            try
            {
                if (!string.IsNullOrEmpty(licenseString))
                {
                    File.WriteAllText(DevLicenseStore, licenseString);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn($"Failed to cache license, message: {e.Message}");
            }
        }

        private static string GetOnlineLicense()
        {
            try
            {
                using (var webClient = new WebClient())
                {
                    var content = webClient.DownloadString(DevLicenseAddress);
                    return content;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn($"Failed to get online license, message: {e.Message}");
            }

            return null;
        }

        /// <summary>
        /// The signature must be trusted before the content is parsed. ExpiredAt parses to
        /// midnight, so a license dated day D is valid only until D begins in local time. Any parse
        /// failure gives false.
        /// </summary>
        private static bool IsValidLicense(string licenseString)
        {
            try
            {
                if (!IsXmlStringTrusted(licenseString, out var debugInfo))
                {
                    return false;
                }
                
                var license = VantageDeveloperLicense.FromXml(licenseString);
                return license.ExpiredAt > DateTime.Now;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn($"Failed to parse license, message: {e.Message}");
            }

            return false;
        }

        private static string GetCachedLicense()
        {
            try
            {
                return File.ReadAllText(DevLicenseStore);
            }
            catch (System.Exception e)
            {
                LogUtil.Logger.Warn($"Failed to get cached license, message: {e.Message}");
            }

            return null;
        }
    }

    /// <summary>
    /// Expiry is carried in XML as the element ExpiredAt, in yyyy-MM-dd text. ExpiresAtString
    /// converts between that text and the ignored DateTime, and a value in any other format makes
    /// the setter throw.
    /// </summary>
    public class VantageDeveloperLicense : Serialization<VantageDeveloperLicense>
    {
        [System.Xml.Serialization.XmlIgnore]
        public DateTime ExpiredAt { get; set; }

        [System.Xml.Serialization.XmlElement("ExpiredAt")]
        public string ExpiresAtString
        {
            get => ExpiredAt.ToString("yyyy-MM-dd");
            set => ExpiredAt = DateTime.ParseExact(value, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
