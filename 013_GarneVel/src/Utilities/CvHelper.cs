/*
 * Decides whether file and XML trust checks may be skipped, and checks files and XML documents
 * against an expected trust status or hash. ShouldBypassCv passes three gates in order: a registry
 * flag, DNS resolving a fixed host to a 10.x address, and a developer license that is still
 * unexpired and whose XML passes the same check as IsXmlStringTrusted. IsBypassCertpin reuses the
 * last two gates and adds a config value. The license is read from a local cache file first, and
 * is downloaded and written back only when the cached copy fails validation. The static _bypass
 * flag is changed only through SetBypassCv, and makes IsAssemblyTrusted, CheckFileHash and
 * IsXmlStringTrusted report success; ShouldBypassCv does not set it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Evritra.CertificateValidation;
using Evritra.VantageService.Utilities;
using Microsoft.Win32;
using GarneVel.InjectionObject;

namespace GarneVel.Utilities
{
    public static class CvHelper
    {
        /// <summary>
        /// Registry key read by IsRegistryValid; the path is under the WOW6432Node view used for
        /// 32-bit software.
        /// </summary>
        private const string ByPassCvSetting = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Evritra\VantageService";

        /// <summary>
        /// Source that GetOnlineLicense downloads the license XML from when the cached copy fails
        /// validation.
        /// </summary>
        private const string DevLicenseAddress = "https://files.example/enm/vantage30/developerLicense.xml";

        /// <summary>
        /// Computed once during type initialization, so VantageAPI.Instance.Shell must be usable
        /// the first time any CvHelper member is touched.
        /// </summary>
        private static readonly string DevLicenseStore = VantageAPI.Instance.Shell.RootFolder + @"\developLicense\developerLicense.xml";

        /// <summary>
        /// Shared by every caller in the process. When true, IsAssemblyTrusted and CheckFileHash
        /// return true before checking anything, and IsXmlStringTrusted returns true even after
        /// validation fails.
        /// </summary>
        private static bool _bypass = false; // always false by default

        /// <summary>
        /// Shape of the license document that IsValidLicense reads through FromXml; only the expiry
        /// date is used.
        /// </summary>
        public class VantageDeveloperLicense : Evritra.VantageService.Utilities.SerializeUtil.Serialization<VantageDeveloperLicense>
        {
            [System.Xml.Serialization.XmlIgnore]
            public DateTime ExpiredAt { get; set; }

            /// <summary>
            /// Maps the ExpiredAt XML element as text in the exact invariant form of a four-digit
            /// year, two-digit month and two-digit day joined by hyphens. Any other shape makes
            /// ParseExact throw, which IsValidLicense catches and treats as an invalid license. The
            /// time of day is dropped when the value is written.
            /// </summary>
            [System.Xml.Serialization.XmlElement("ExpiredAt")]
            public string ExpiresAtString
            {
                get
                {
                    return ExpiredAt.ToString("yyyy-MM-dd");
                }
                set
                {
                    ExpiredAt = DateTime.ParseExact(value, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Only sets the process-wide flag; nothing here consults ShouldBypassCv, so the caller
        /// decides when bypassing applies.
        /// </summary>
        public static void SetBypassCv(bool bypass)
        {
            _bypass = bypass;
        }

        /// <summary>
        /// whether to bypass CommonValidation on prerequisite:
        ///     1. HKLM\SOFT\WOW\...\VantageService must set "Disabled"
        ///     2. the CV server host must be resolved to domain addresses(10.x.x.x)
        ///     3. developer license(developLicense/developerLicense.xml) must be valid
        /// </summary>
        /// <returns>whether to bypass CommonValidation</returns>
        public static bool ShouldBypassCv()
        {
            // The gates run in order and the first failure returns false, so the DNS lookup and
            // any license download happen only when the registry flag is present. An exception
            // from any gate is logged and yields false.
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
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while ShouldBypassCv. ErrMsg: {ex.Message}");
            }

            return false;
        }

        /// <summary>
        /// whether to bypass Certpin on prerequisite:
        ///     1. the CV server host must be resolved to domain addresses(10.x.x.x)
        ///     2. developer license(developLicense/developerLicense.xml) must be valid
        ///     3. CertPin must be set to "off" in the config
        /// </summary>
        /// <returns>whether to bypass Certpin</returns>
        public static bool IsBypassCertpin()
        {
            // Unlike ShouldBypassCv, the registry flag is not checked. The && short-circuits, so
            // license work runs only when the host is internal. A null config or CertPin compares
            // unequal to "off", and the comparison is case-sensitive, so "Off" does not enable the
            // bypass.
            try
            {
                if (IsInternalHost() && IsDevLicenseValid())
                {
                    if (GarneVel.Config.ConfigAgent.Config?.CertPin == "off")
                    {
                        LogUtil.Logger.Trace("Bypass Certpin Mode Enabled");
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while IsBypassCertpin. ErrMsg: {ex.Message}");
            }
            return false;
        }

        /// <summary>
        /// Check whether CV server is within internal host
        /// </summary>
        /// <returns>whether CV server is within internal host</returns>
        public static bool IsInternalHost()
        {
            try
            {
                // Only the first resolved address is tested, so the result depends on the order
                // DNS returns the addresses. A resolution failure is logged as a warning and
                // returns false.
                var addresses = System.Net.Dns.GetHostAddresses("files.example");

                if (addresses.Length == 0)
                {
                    return false;
                }

                string ip = $"{addresses[0]}";

                return Regex.IsMatch(ip, @"10\.\b((25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)(\.|$)){3}\b");
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn($"Get Host Addresses Failed! exception:{ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// verify if the file is trusted
        /// </summary>
        public static bool IsAssemblyTrusted(string filePath, out string debugInfo, string fileHash = null)
        {
            // debugInfo is filled only on the empty-path and signature paths; the bypass and hash
            // paths leave it empty.
            debugInfo = string.Empty;

            // The bypass is checked before the path, so even a null path returns true.
            if (_bypass)
            {
                return true;
            }

            if (string.IsNullOrEmpty(filePath))
            {
                debugInfo = "empty filepath for Validation, returning false";
                return false;
            }

            // Without a hash, the file's signature trust status from FileValidator decides. With a
            // hash, the case-insensitive SHA-256 hex comparison decides, and an unreadable file
            // gives a null hash that never equals the expected value.
            if (string.IsNullOrEmpty(fileHash))
            {
                var checkResult = FileValidator.GetTrustStatus(filePath);
                debugInfo = $"fileTrust status to {filePath}:{checkResult}";
                return checkResult == TrustStatus.Success;
            }
            else
            {
                return fileHash.Equals(GetFileHash(filePath), StringComparison.InvariantCultureIgnoreCase);
            }
        }

        /// <summary>
        /// Unlike IsAssemblyTrusted, a missing file returns false even when _bypass is set. A null
        /// hash from an unreadable file becomes false through the ?? operator.
        /// </summary>
        public static bool CheckFileHash(string filePath, string hash)
        {
            if (!File.Exists(filePath))
            {
                return false;
            }

            if (_bypass)
            {
                return true;
            }

            return GetFileHash(filePath)?.Equals(hash, StringComparison.InvariantCultureIgnoreCase) ?? false;
        }

        /// <summary>
        /// verify if xml content is trusted
        /// </summary>
        public static bool IsXmlStringTrusted(string xmlContent, out string debugInfo)
        {
            // Parses the text with DTDs prohibited and no resolver, then hands the parsed document
            // to XMLFileValidator. Malformed XML makes Load throw, and the exception reaches the
            // caller; IsValidLicense catches it.
            debugInfo = string.Empty;

            if (string.IsNullOrEmpty(xmlContent))
            {
                debugInfo = "empty xmlContent for Validation, returning false";
                return false;
            }

            var sw = Stopwatch.StartNew();
            // PreserveWhitespace keeps whitespace nodes as they appear in the text, so the
            // validator sees the document content unchanged.
            var xml = new XmlDocument
            {
                PreserveWhitespace = true,
                XmlResolver = null         // disable DTD loading, avoid XXE
            };
            var settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };

            // Characters that are not valid XML are removed before parsing. The logged first lines
            // come from the original, unsanitized text.
            using (var sr = new StringReader(SanitizeXmlString(xmlContent)))
            using (var xr = XmlReader.Create(sr, settings))
            {
                xml.Load(xr);
                // The ?.Invoke form skips building and logging the preview when Trace() returns
                // null.
                LogUtil.Logger.Trace()?.Invoke("First 3 lines: " + ReadFirst3Line(xmlContent));
            }
            sw.Stop();

            LogUtil.Logger.Trace($"LoadXml on cost: {sw.ElapsedMilliseconds} ms");
            sw = Stopwatch.StartNew();
            var checkValue = new XMLFileValidator().GetTrustStatus(xml);
            debugInfo = $"fileTrust status :{checkValue}";

            sw.Stop();
            LogUtil.Logger.Trace($"FileValidation cost: {sw.ElapsedMilliseconds} ms, fileTrust status :{checkValue}");
            // _bypass is applied only after the validator has run, so the validation cost and the
            // log line still occur.
            return checkValue == TrustStatus.Success || _bypass;
        }

        private static string SanitizeXmlString(string text)
        {
            return new string(text.Where(XmlConvert.IsXmlChar).ToArray());
        }

        /// <summary>
        /// Joins up to three trimmed lines with no separator between them. When there are fewer
        /// lines, ReadLine returns null and appending null adds nothing.
        /// </summary>
        private static string ReadFirst3Line(string xmlDoc)
        {
            StringBuilder sb = new StringBuilder();
            using (var reader = new StringReader(xmlDoc))
            {
                for (var i = 0; i < 3; i++)
                {
                    sb.Append(reader.ReadLine()?.Trim());
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns an empty string on any download failure. IsXmlStringTrusted rejects empty text,
        /// and CacheLicense skips it.
        /// </summary>
        private static string GetOnlineLicense()
        {
            try
            {
                using (System.Net.WebClient webClient = new System.Net.WebClient())
                {
                    return webClient.DownloadString(DevLicenseAddress);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn($"Failed to get online license, message: {ex.Message}");
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns null on any failure, including a missing file, and IsValidLicense treats null as
        /// invalid.
        /// </summary>
        private static string GetCachedLicense()
        {
            try
            {
                return File.ReadAllText(DevLicenseStore);

            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn($"Failed to get cached license, message: {ex.Message}");
            }
            return null;
        }

        /// <summary>
        /// Creates the cache directory when the file is absent so that CacheLicense can write;
        /// CreateDirectory does nothing if the directory already exists. Nothing is memoized, so
        /// every call rereads the cache and may download again. The downloaded text is written to
        /// the cache before it is validated.
        /// </summary>
        private static bool IsDevLicenseValid()
        {
            // if no license cached or valid, try get from online
            FileInfo cachePath = new FileInfo(DevLicenseStore);
            if (cachePath != null && !cachePath.Exists && cachePath.DirectoryName != null)
            {
                Directory.CreateDirectory(cachePath.DirectoryName);
            }

            string licenseString = GetCachedLicense();
            if (!IsValidLicense(licenseString))
            {
                licenseString = GetOnlineLicense();
                CacheLicense(licenseString);
            }
            return IsValidLicense(licenseString);
        }

        /// <summary>
        /// Checks null first, then XML trust, then deserializes the license and compares its expiry
        /// with local time. ExpiredAt has no time part and stands for midnight, so a license stops
        /// being valid as its expiry day begins.
        /// </summary>
        private static bool IsValidLicense(string licenseString)
        {
            try
            {
                if (licenseString == null)
                {
                    return false;
                }

                // When _bypass is set, any well-formed XML passes this step and only the expiry
                // check remains.
                if (!IsXmlStringTrusted(licenseString, out _))
                {
                    return false;
                }

                VantageDeveloperLicense license = VantageDeveloperLicense.FromXml(licenseString);
                return license.ExpiredAt > DateTime.Now;
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn($"Failed to parse license, message: {ex.Message}");
            }
            return false;
        }

        /// <summary>
        /// Null or empty text is not written, so a failed download leaves an existing cache file as
        /// it was. Write errors are only logged.
        /// </summary>
        private static void CacheLicense(string licenseString)
        {
            try
            {
                if (!string.IsNullOrEmpty(licenseString))
                {
                    File.WriteAllText(DevLicenseStore, licenseString);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn($"Failed to cache license, message: {ex.Message}");
            }
        }

        private static bool IsRegistryValid()
        {
            // The value must be stored as binary; any other type makes the as cast yield null,
            // which returns false. The bytes are decoded as ASCII and must equal "Disabled"
            // exactly, case-sensitive, so a trailing zero byte also fails.
            byte[] flag = Registry.GetValue(ByPassCvSetting, "{578E2471-CFB9-4C42-8A4F-930E5304DD21}", null) as byte[];
            if (flag == null)
            {
                return false;
            }

            string flagStr = Encoding.ASCII.GetString(flag);
            return "Disabled".Equals(flagStr);
        }

        /// <summary>
        /// Returns 64 uppercase hex characters with the dashes removed, or null on any error such
        /// as a missing or locked file.
        /// </summary>
        private static string GetFileHash(string filePath)
        {
            try
            {
                using (var sha256 = SHA256.Create())
                {
                    using (var stream = File.OpenRead(filePath))
                    {
                        return BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-", string.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while GetFileHash. ErrMsg: {ex.Message}");
            }

            return null;
        }
    }
}
