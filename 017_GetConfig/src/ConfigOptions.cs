using Evritra.VantageService.Utilities.Addin;
using System;
using System.IO;
using System.Reflection;

namespace GetConfig
{
    /// <summary>
    /// Holds the device, app and sampling values used to decide whether to fetch and to build the
    /// request header. The sampling ratio and the uuid are read from per-user AddinSetting on
    /// access.
    /// </summary>
    public class ConfigOptions
    {
        // AddinSetting
        const string AddSettingPrefix = "OnlineConfig_";
        const string UuidAddSetting = "OnlineConfig_Uuid";
        /// <summary>
        /// Rate keys are formed as prefix + app name + suffix, so each app using this library keeps
        /// its own ratio under its own Name.
        /// </summary>
        const string RateNumeratorString = "_RateNumerator";
        const string RateDenominatorString = "_RateDenominator";

        // Device information
        public string Geo { get; set; } = string.Empty;
        public string Locale { get; set; } = string.Empty;
        public string DeviceId { get; set; } = string.Empty;
        public string Version { get; set; } = string.Empty;
        // Sample 'public'
        public string Category { get; set; } = string.Empty;
        public uint ExpiredMinutes { get; set; }

        /// <summary>
        /// Shared out-parameter for both rate getters. It only holds the result of the last
        /// TryParse.
        /// </summary>
        uint _result;
        uint _rateNumerator = 0;
        /// <summary>
        ///     Numerator of a sampling ratio.
        ///     Sampling ratio is expressed as a fraction [ Numerator / Denominator ].
        ///     Read the value from known location: AddinSetting.
        /// </summary>
        public uint RateNumerator
        {
            get
            {
                // A stored setting takes precedence over any value assigned through the setter,
                // and on every read it replaces the cached field. The key holds the app's Name.
                var ratioNumerator = AddinSetting.CurrentUser.Read(AddSettingPrefix + Name + RateNumeratorString);
                if (!string.IsNullOrEmpty(ratioNumerator))
                {
                    // An unparsable or negative setting keeps the previous value, which starts at
                    // 0. A numerator of 0 means no device is ever selected.
                    _rateNumerator = uint.TryParse(ratioNumerator, out _result) ? _result : _rateNumerator;
                }

                return _rateNumerator;
            }
            set => _rateNumerator = value;
        }

        uint _rateDenominator = 0;
        /// <summary>
        ///     Denominator of a sampling ratio.
        ///     Sampling ratio is expressed as a fraction [ Numerator / Denominator ].
        ///     Read the value from known location: AddinSetting.
        /// </summary>
        public uint RateDenominator
        {
            get
            {
                var ratioDenominator = AddinSetting.CurrentUser.Read(AddSettingPrefix + Name + RateDenominatorString);
                if (!string.IsNullOrEmpty(ratioDenominator))
                {
                    // Same rule as the numerator. A denominator of 0 disables sampling entirely,
                    // because the ratio check requires it to be positive.
                    _rateDenominator = uint.TryParse(ratioDenominator, out _result) ? _result : _rateDenominator;
                }

                return _rateDenominator;
            }
            set => _rateDenominator = value;
        }

        string _uuid = string.Empty;
        /// <summary>
        ///     Generate a uuid which will be used to identify device. All clients should be unique.
        ///     The uuid was created once by one calling of this function, and the next calling
        ///     will read the same value from AddinSetting.
        /// </summary>
        public string Uuid
        {
            get
            {
                if (string.IsNullOrEmpty(_uuid))
                {
                    // The uuid is loaded from AddinSetting once per instance and is only generated
                    // when nothing is stored, so a device keeps one identity across runs.
                    _uuid = GetUuid();
                    if (string.IsNullOrEmpty(_uuid))
                    {
                        // "N" gives 32 hex digits with no dashes. OnlineConfiger passes this value
                        // to Guid.Parse, so any stored or assigned value must also be a valid Guid
                        // string.
                        _uuid = Guid.NewGuid().ToString("N");
                        SaveUuid(_uuid);
                    }
                }
                return _uuid;
            }
            set
            {
                _uuid = value;
                SaveUuid(_uuid);
            }
        }

        string _appName = string.Empty;
        /// <summary>
        ///     Name of the app which uses this library.
        ///     By default it is the name of the folder holding this assembly.
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(_appName))
                {
                    // The folder of the executing assembly is used as the app name. Parent can be
                    // null at a drive root, in which case Name stays null.
                    _appName = new DirectoryInfo(Assembly.GetExecutingAssembly().Location).Parent?.Name;
                }
                return _appName;
            }
            set => _appName = value;
        }

        void SaveUuid(string uuid) => AddinSetting.CurrentUser.Write(UuidAddSetting, uuid);
        string GetUuid() => AddinSetting.CurrentUser.Read(UuidAddSetting);
    }
}
