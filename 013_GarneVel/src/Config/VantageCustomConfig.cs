/*
 * Resolves per-device configuration values from Custom.data XML files. GetCustomData reads the
 * copy beside the executable and the one in the package metadata folder, and returns whichever has
 * the later lastModified stamp. GetAllConfigsAsync turns that file's settings into a key-to-value
 * dictionary and caches it under a semaphore. Each key gets its setting's default, replaced by the
 * value of the first If filter that FilterProcessor matches against device attributes. The default
 * constructor registers those attributes with FilterProcessor; the registration is static and
 * shared by all instances, and before it happens every attribute check passes.
 */
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.DeviceInformation;
using Evritra.VantageService.Utilities.SerializeUtil;
using GarneVel.Config.VantageCustomSetting;
using GarneVel.InjectionObject;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace GarneVel.Config
{
    public class VantageCustomConfig : IDisposable
    {
        /// <summary>
        /// The two candidates: the copy beside the running executable and the one under the
        /// installed package's metadata folder.
        /// </summary>
        private readonly string _customDataPath = AppDomain.CurrentDomain.BaseDirectory + "\\Custom.data";
        private readonly string _provisionedCustomDataPath = VantageAPI.Instance.Shell.InstalledLocation + "\\microsoft.system.package.metadata\\Custom.data";
        /// <summary>
        /// One-slot gate, so only one caller builds or reads the cache at a time.
        /// </summary>
        private readonly SemaphoreSlim _configSemaphore = new(1);

        private const string CustomDataName = "Custom.data";
        /// <summary>
        /// Performs file reads. The constructor either receives it or creates the disk-backed
        /// implementation.
        /// </summary>
        private readonly IVantageOnlineConfigUtil _util;

        /// <summary>
        /// Built once by GetAllConfigsAsync, then returned as the same instance to every caller, so
        /// a change one caller makes to it is seen by all.
        /// </summary>
        private Dictionary<string, string> _cacheConfig;
        private bool _isDisposed;

        /// <summary>
        /// With no util given, builds a Filter from SMBIOS and OS values and registers it as the
        /// device to match. With an injected util, FilterProcessor keeps whatever device was
        /// registered earlier, or none; with none, every attribute comparison passes.
        /// </summary>
        public VantageCustomConfig(IVantageOnlineConfigUtil customUtil = null)
        {
            if (customUtil == null)
            {
                _util = new VantageOnlineConfigUtil();

                // Each property holds a raw device value, not a filter expression. IsArm is "True"
                // when the shell reports CPU architecture 5, ARM64 or ARM64_X86; IsSMode and Brand
                // are their ToString forms.
                Filter deviceInfo = new()
                {
                    Manufacturer = Device.Smbios.Manufacturer,
                    BiosVersion = Device.Smbios.BiosVersion,
                    BiosDate = Device.Smbios.BiosDate,
                    EcVersion = Device.Smbios.EcVersion,
                    Family = Device.Smbios.Family,
                    Sku = Device.Smbios.Sku,
                    EnclosureType = Device.Smbios.EvritraEnclosureType.ToString(),
                    Mtm = Device.Smbios.Mtm,
                    Mt = Device.Smbios.Mt,
                    Brand = Device.Smbios.Brand.ToString(),
                    SubBrand = Device.Smbios.SubBrand,
                    SerialNumber = Device.Smbios.EvritraSerialNumber,
                    Name = Device.Os.OsName,
                    Version = Device.Os.OsFullVersion,
                    Bitness = Device.Os.OsBitness,
                    Geo = Device.Os.CurrentGeo,
                    Locale = Device.Os.CurrentLocale,
                    IsSMode = Device.Os.IsSMode.ToString(),
                    IsArm = (VantageAPI.Instance.Shell.CpuArchitecture == 5 || VantageAPI.Instance.Shell.CpuArchitecture == GarneVel.Utilities.ProcessorArchitecture.ARM64 || VantageAPI.Instance.Shell.CpuArchitecture == GarneVel.Utilities.ProcessorArchitecture.ARM64_X86).ToString()
                };

                // Static, and the last write wins: a later default-constructed instance replaces
                // the device registered here.
                FilterProcessor.Setup(deviceInfo);
            }
            else
            {
                _util = customUtil;
            }
        }

        public VantageSettings GetCustomData()
        {
            try
            {
                // ReadFile yields null for a missing or unreadable file, and such a file is
                // treated as absent.
                string configXml = _util?.ReadFile(_customDataPath);
                string provisionedDataXml = _util?.ReadFile(_provisionedCustomDataPath);

                VantageSettings configSettings = null;
                VantageSettings provisionedSettings = null;

                if (!string.IsNullOrWhiteSpace(configXml))
                {
                    configSettings = VantageSettings.FromXml(configXml);
                }

                // A provisioned file that fails to parse is logged and treated as absent. A parse
                // failure of the embedded file instead reaches the outer catch, so the method
                // returns null.
                if (!string.IsNullOrWhiteSpace(provisionedDataXml))
                {
                    try
                    {
                        provisionedSettings = VantageSettings.FromXml(provisionedDataXml);
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Logger.Error("ProvisionedCustomData can not serialized to VantageSettings" + ex.Message);
                    }
                }

                // Stamps are compared after ConvertDateTime, which maps missing or unparseable
                // text to DateTime.MinValue. The provisioned settings win when there is no
                // embedded copy or their stamp is strictly later; equal stamps keep the embedded
                // copy. With neither file present, both are null and null is returned.
                if (configSettings == null || ConvertDateTime(provisionedSettings?.LastModiDateTime) > ConvertDateTime(configSettings.LastModiDateTime))
                {
                    LogUtil.Logger.Trace("use provisioned data.");
                    return provisionedSettings;
                }

                LogUtil.Logger.Trace("use embedded custom data.");
                return configSettings;
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("GetCustomData:" + ex.Message);
                return null;
            }
        }

        public async Task<Dictionary<string, string>> GetAllConfigsAsync()
        {
            try
            {
                await _configSemaphore.WaitAsync();

                // Once built, the cache is returned on every later call without reading the files
                // again.
                if (_cacheConfig != null)
                {
                    return _cacheConfig;
                }

                // The cache is assigned before reading. A failure partway through leaves an empty
                // or partial dictionary, which later calls return without retrying.
                _cacheConfig = new Dictionary<string, string>();

                var settings = GetCustomData();

                if (settings?.Settings != null)
                {
                    foreach (var setting in settings.Settings)
                    {
                        // Settings without a key or a Default element are skipped entirely, even
                        // if they carry If filters. A later setting with the same key overwrites
                        // an earlier one.
                        if (setting.Key != null && setting.DefaultValue != null)
                        {
                            _cacheConfig[setting.Key] = setting.DefaultValue.Trim();
                            // Filters are tried in document order, and the first whose Process
                            // result is non-null wins. For example, default " a " with one If of
                            // brand="in(X, Y)" and text "b" yields "b" on a device whose brand is
                            // Y, and "a" otherwise. An invalid regex in a match filter throws,
                            // which ends the loop and leaves the remaining settings unprocessed.
                            var filteredValue = setting.Filters?.FirstOrDefault(filter => filter.Process() != null);

                            if (filteredValue != null)
                            {
                                _cacheConfig[setting.Key] = filteredValue.Value != null ? filteredValue.Value.Trim() : string.Empty;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("GetAllConfigs failed:" + ex.Message);
            }
            finally
            {
                _configSemaphore.Release();
            }

            LogUtil.Logger.Trace($"Vantage config has {_cacheConfig?.Count ?? 0} found");

            // Never returns null; callers receive the cached instance itself.
            return _cacheConfig ?? new Dictionary<string, string>();
        }

        public async Task<string> GetValueAsync(string key)
        {
            // A key absent from the configuration yields an empty string, the same result as a key
            // configured with an empty value.
            if ((await GetAllConfigsAsync()).TryGetValue(key, out string value))
            {
                return value;
            }

            return string.Empty;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the semaphore at most once; later calls return at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                _configSemaphore.Dispose();
            }

            _isDisposed = true;
        }

        /// <summary>
        /// Parses with Convert.ToDateTime, which uses the current culture. Blank input silently
        /// yields DateTime.MinValue; unparseable input is logged and also yields MinValue. Either
        /// way the file counts as older than any file with a parseable stamp.
        /// </summary>
        private DateTime ConvertDateTime(string dateTimeString)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(dateTimeString))
                {
                    return Convert.ToDateTime(dateTimeString);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Date time string format error, string:" + dateTimeString + ",ex:" + ex.Message);
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Disk-backed default implementation. Each method logs IO errors and does not throw, and
        /// ReadFile returns null for a missing or unreadable file.
        /// </summary>
        private class VantageOnlineConfigUtil : IVantageOnlineConfigUtil
        {
            public string ReadFile(string path)
            {
                try
                {
                    if (File.Exists(path))
                    {
                        return File.ReadAllText(path);
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Logger.Warn("ReadFile " + path + ", " + ex.Message);
                }

                return null;
            }

            public void WriteFile(string path, string text)
            {
                try
                {
                    File.WriteAllText(path, text);
                }
                catch (Exception ex)
                {
                    LogUtil.Logger.Error(ex.Message);
                }
            }

            public void DeleteFile(string path)
            {
                try
                {
                    File.Delete(path);
                }
                catch (Exception ex)
                {
                    LogUtil.Logger.Error("Try delete " + path + ": " + ex.Message);
                }
            }
        }
    }
}

namespace GarneVel.Config.VantageCustomSetting
{
    /// <summary>
    /// The same class has two roles. Read from an If element, its attributes hold filter
    /// expressions and its text holds the value to use. Passed to FilterProcessor.Setup, its
    /// properties hold the device's actual values.
    /// </summary>
    [System.Xml.Serialization.XmlRoot(ElementName = "If")]
    public class Filter
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "manufacturer")]
        public string Manufacturer { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "biosVersion")]
        public string BiosVersion { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "biosDate")]
        public string BiosDate { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "ecVersion")]
        public string EcVersion { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "family")]
        public string Family { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "sku")]
        public string Sku { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "enclosureType")]
        public string EnclosureType { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "mtm")]
        public string Mtm { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "mt")]
        public string Mt { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "brand")]
        public string Brand { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "subBrand")]
        public string SubBrand { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "serialNumber")]
        public string SerialNumber { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "osName")]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "osVersion")]
        public string Version { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "bitness")]
        public string Bitness { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "geo")]
        public string Geo { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "locale")]
        public string Locale { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "isSMode")]
        public string IsSMode { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "isArm")]
        public string IsArm { get; set; }

        [System.Xml.Serialization.XmlText]
        public string Value { get; set; }

        /// <summary>
        /// Returns the trimmed Value when every attribute matches the registered device, otherwise
        /// null. A matching filter without text also returns null, so it is passed over.
        /// </summary>
        public string Process()
        {
            return FilterProcessor.Process(this);
        }
    }

    public static class FilterProcessor
    {
        private static Filter _deviceInfo;
        /// <summary>
        /// Each expression begins with one of these tokens. No token is a prefix of another, so at
        /// most one matches any attribute.
        /// </summary>
        private static Dictionary<string, Func<string, string, bool>> processFuncs = new()
        {
            //key = func token, value = process function
            ["eq"] = Equals,
            ["neq"] = NotEqual,
            ["in"] = In,
            ["nin"] = NotIn,
            ["match"] = IsMatch,
            ["nmatch"] = IsNotMatch
        };

        /// <summary>
        /// Replaces, for the whole process, the device values used by every later Process call.
        /// </summary>
        public static void Setup(Filter customDeviceInfo)
        {
            _deviceInfo = customDeviceInfo;
        }

        /// <summary>
        /// All nineteen attributes must pass. An attribute absent from the filter, or unknown for
        /// the device, is skipped, so a filter with no attributes always matches.
        /// </summary>
        public static string Process(Filter filter)
        {
            if (ProcessAttr(filter.Manufacturer, _deviceInfo?.Manufacturer) &&
                ProcessAttr(filter.BiosVersion, _deviceInfo?.BiosVersion) &&
                ProcessAttr(filter.BiosDate, _deviceInfo?.BiosDate) &&
                ProcessAttr(filter.EcVersion, _deviceInfo?.EcVersion) &&
                ProcessAttr(filter.Family, _deviceInfo?.Family) &&
                ProcessAttr(filter.Sku, _deviceInfo?.Sku) &&
                ProcessAttr(filter.EnclosureType, _deviceInfo?.EnclosureType) &&
                ProcessAttr(filter.Mtm, _deviceInfo?.Mtm) &&
                ProcessAttr(filter.Mt, _deviceInfo?.Mt) &&
                ProcessAttr(filter.Brand, _deviceInfo?.Brand) &&
                ProcessAttr(filter.SubBrand, _deviceInfo?.SubBrand) &&
                ProcessAttr(filter.SerialNumber, _deviceInfo?.SerialNumber) &&
                ProcessAttr(filter.Name, _deviceInfo?.Name) &&
                ProcessAttr(filter.Version, _deviceInfo?.Version) &&
                ProcessAttr(filter.Bitness, _deviceInfo?.Bitness) &&
                ProcessAttr(filter.Geo, _deviceInfo?.Geo) &&
                ProcessAttr(filter.Locale, _deviceInfo?.Locale) &&
                ProcessAttr(filter.IsArm, _deviceInfo?.IsArm) &&
                ProcessAttr(filter.IsSMode, _deviceInfo?.IsSMode))
            {
                return filter.Value?.Trim();
            }

            return null;
        }

        private static bool Equals(string filterAttr, string dataSourceAttr)
        {
            return filterAttr == null || filterAttr.Equals(dataSourceAttr, StringComparison.OrdinalIgnoreCase);
        }

        private static bool NotEqual(string filterAttr, string dataSourceAttr)
        {
            // If filter attribute does null, we just skip the compare check
            return filterAttr == null || !filterAttr.Equals(dataSourceAttr, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Tests the device value against the pattern ignoring case. An invalid pattern throws an
        /// ArgumentException, which propagates out of Process.
        /// </summary>
        private static bool IsMatch(string regex, string dataSourceAttr)
        {
            return regex == null || Regex.IsMatch(dataSourceAttr, regex, RegexOptions.IgnoreCase);
        }

        private static bool IsNotMatch(string regex, string dataSourceAttr)
        {
            return regex == null || !Regex.IsMatch(dataSourceAttr, regex, RegexOptions.IgnoreCase);
        }

        private static bool In(string filterAttr, string dataSourceAttr)
        {
            // The expression is split on commas and each item trimmed. For example, "A, b" passes
            // for device value "B" because the comparison ignores case.
            return filterAttr == null || filterAttr.Split(',').Any(o => o.Trim().Equals(dataSourceAttr, StringComparison.InvariantCultureIgnoreCase));
        }

        private static bool NotIn(string filterAttr, string dataSourceAttr)
        {
            return filterAttr == null || !filterAttr.Split(',').Any(o => o.Trim().Equals(dataSourceAttr, StringComparison.InvariantCultureIgnoreCase));
        }

        private static bool ProcessAttr(string filterAttr, string dataSourceAttr)
        {
            if (filterAttr == null || dataSourceAttr == null)
                return true;    // If filter attribute does null or data source does null, we just skip the compare check
            // For example, "in(X,Y)" gives token "in" and list "X,Y". "neq X" gives " X", because
            // parentheses are stripped only when both are present, and the leading space is then
            // compared as it is. A plain "X" has no token and is compared with eq unchanged. A
            // plain value that starts with a token word, such as one beginning with "in", is
            // parsed as that token; writing eq(...) keeps it literal.
            var token = processFuncs.Keys.FirstOrDefault(filterAttr.StartsWith);
            if (token == null)
            {
                // By default, the function is eq, we use eq(...) as the default format.
                token = "eq";
            }
            else
            {
                var tmp = filterAttr.Substring(token.Length);
                if (tmp.StartsWith("(") && tmp.EndsWith(")"))
                {
                    // Drops the closing and then the opening parenthesis, leaving the inner text
                    // untrimmed.
                    tmp = tmp.Remove(tmp.Length - 1).Remove(0, 1);
                }
                filterAttr = tmp;
            }
            return processFuncs[token](filterAttr, dataSourceAttr);
        }
    }

    [System.Xml.Serialization.XmlRoot(ElementName = "Setting")]
    public class Setting
    {
        /// <summary>
        /// If the matching of the Filters rule fails, for example due to a lack of a valid rule in the output for some devices,
        /// the app is able to get a default value.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "Default")]
        public string DefaultValue { get; set; }

        /// <summary>
        /// A rule to decide what value to get.
        /// If there are multiple "If" rules, when the output matching the rule of the first "if", the value of the setting
        /// will be given from the value of the first "If". When the output does not match the rule of the first "if",
        /// the value of the setting will be given from the value of the second "If" subsequently. If none matches, the default value will be given.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "If")]
        public List<Filter> Filters { get; set; }

        /// <summary>
        /// The name of the setting such as homepage or recommend.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "key")]
        public string Key { get; set; }
    }

    [System.Xml.Serialization.XmlRoot(ElementName = "VantageSettings")]
    public class VantageSettings : Serialization<VantageSettings>
    {
        [System.Xml.Serialization.XmlElement(ElementName = "Setting")]
        public List<Setting> Settings { get; set; }

        /// <summary>
        /// Kept as text and parsed only when GetCustomData compares the two files.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "lastModified")]
        public string LastModiDateTime { get; set; }
    }
}
