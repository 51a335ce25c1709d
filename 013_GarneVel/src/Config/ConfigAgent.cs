/*
 * Loads the app's JSON configuration once per process and exposes it through static members. The
 * static constructor starts from AppConfiguration's config or built-in defaults. When config.json
 * in the shell root folder holds valid JSON, it replaces that with the file's contents, repairs
 * the entry URL and missing header parameters, and writes the result back. Every later read shares
 * that one Config object, and SwitchServer changes it and rewrites the same file. VantageAppConfig
 * holds the serialized shape; its nested FrontEndSettings builds the x-ab-param values, creating
 * and saving a user identifier through SettingsAgent when none is stored.
 */
using GarneVel.InjectionObject;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.DeviceInformation;
using Evritra.VantageService.Utilities.SerializeUtil;
using GarneVel.Features.Storage;
using GarneVel.Utilities;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;

namespace GarneVel.Config
{
    public sealed class ConfigAgent
    {
        /// <summary>
        /// Shared by every caller for the life of the process, and SwitchServer changes its
        /// EntryUrl in place. It stays null only if the first assignment in the static constructor
        /// throws; the members below read it through ?. for that reason.
        /// </summary>
        public static readonly VantageAppConfig Config;

        private const string FileName = "config.json";

        /// <summary>
        /// Empty until the static constructor joins the shell root folder with config.json; it
        /// stays empty if that step is not reached.
        /// </summary>
        static readonly string ConfigFilePath = string.Empty;

        /// <summary>
        /// Cache for EntryApp. The empty string means "not computed yet", so a lookup that yields
        /// an empty string again is redone on the next read.
        /// </summary>
        private static string _entryApp = string.Empty;

        static ConfigAgent()
        {
            try
            {

                Config = AppConfiguration.Instance.AppConfig ?? new VantageAppConfig();
                ConfigFilePath = Path.Combine(VantageAPI.Instance.Shell.RootFolder, FileName);
                if (File.Exists(ConfigFilePath))
                {
                    var json = File.ReadAllText(ConfigFilePath);
                    if (JsonUtil.IsJson(json))
                    {
                        Config = VantageAppConfig.FromJson(json);
                        // Keeps the entry URL only if it equals, ignoring case, one of the file's
                        // own server URLs or a development URL; anything else falls back to the
                        // "prod" entry. If the file's ServerUrls has no "prod" key, the indexer
                        // throws, the catch logs it and the file is not rewritten.
                        if (!Config.ServerUrls.Values.Contains(Config.EntryUrl, StringComparer.OrdinalIgnoreCase) && !AppConfiguration.Instance.DevServerUrls.Values.Contains(Config.EntryUrl, StringComparer.OrdinalIgnoreCase))
                        {
                            Config.EntryUrl = Config.ServerUrls["prod"];
                        }
                        // frontEndSettings refers to the same object as Config, so this fills
                        // Config.Headers when the file left it out.
                        var frontEndSettings = Config;
                        frontEndSettings.Headers ??= new VantageAppConfig.FrontEndSettings();
                        // Each missing AbParam key is added separately, so values already in the
                        // file are kept. Only gaps are filled: with the device geo in upper case,
                        // with "false", and with the stored or a new user identifier.
                        if (!Config.Headers.AbParam.ContainsKey("Geo"))
                        {
                            Config.Headers.AbParam["Geo"] = Device.Os.CurrentGeo.ToUpperInvariant();
                        }

                        if (!Config.Headers.AbParam.ContainsKey("DirectBeta"))
                        {
                            Config.Headers.AbParam["DirectBeta"] = "false";
                        }

                        if (!Config.Headers.AbParam.ContainsKey("Uuid"))
                        {
                            Config.Headers.AbParam["Uuid"] = VantageAppConfig.FrontEndSettings.GetUuid();
                        }

                        // Rewrites the file with the repaired values, and any properties the file
                        // lacked are written at their defaults. This happens only when the file
                        // existed and held valid JSON.
                        File.WriteAllText(ConfigFilePath, Config.ToIntentedJson(), Encoding.UTF8);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure above is only logged; Config keeps whatever value it had when the
                // exception occurred.
                LogUtil.Logger.Warn(ex.Message);
            }
        }

        public static string RouteRoot => Config?.EntryUrl;

        /// <summary>
        /// True only when the feature switch allows it and CertPin is exactly "off". The comparison
        /// is case-sensitive, so "Off" leaves it false.
        /// </summary>
        public static bool IsCertPingOff => AppConfiguration.Instance.DisableCertPinSupported && Config?.CertPin == "off";

        public static string EntryApp
        {
            get
            {
                if (_entryApp == string.Empty)
                {
                    try
                    {
                        // Reads the 32-bit view of HKLM. When the System.Profile.Gaming value
                        // exists under the DeviceTags subkey, the entry app comes from
                        // HypothesisHelper. Without that value, or if the registry read throws,
                        // the config's EntryApp is used, or "consumer" when Config is null.
                        using var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                        using var subKey = key.OpenSubKey("SOFTWARE\\Evritra\\VantageService\\DeviceTags");
                        if (subKey?.GetValue("System.Profile.Gaming") != null)
                        {
                            _entryApp = HypothesisHelper.GetGamingEntryApp();
                        }
                        else
                        {
                            _entryApp = Config?.EntryApp ?? "consumer";
                        }
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Logger.Warn(ex.Message);
                        _entryApp = Config?.EntryApp ?? "consumer";
                    }
                }

                return _entryApp;
            }
        }

        /// <summary>
        /// Looks the name up in the development URLs first, so a dev entry beats a config entry
        /// with the same key; "beta" present in both resolves to the dev URL. An unknown name
        /// returns an empty string and changes nothing. On a hit, EntryUrl is updated (its setter
        /// adds a trailing slash) and config.json is rewritten. The returned string is the
        /// dictionary value as stored, not the normalized EntryUrl.
        /// </summary>
        public static string SwitchServer(string server)
        {
            var newServerUrl = string.Empty;
            if (AppConfiguration.Instance.DevServerUrls.ContainsKey(server))
            {
                newServerUrl = AppConfiguration.Instance.DevServerUrls[server];
            }
            else if (Config?.ServerUrls.ContainsKey(server) == true)
            {
                newServerUrl = Config?.ServerUrls[server];
            }
            if (!string.IsNullOrEmpty(newServerUrl))
            {
                VantageAPI.Instance.Shell.SetRedirectUrlHandler(null);
                if (Config is not null)
                {
                    Config.EntryUrl = newServerUrl;
                    File.WriteAllText(ConfigFilePath, Config.ToIntentedJson(), Encoding.UTF8);
                }
                return newServerUrl;
            }
            return string.Empty;
        }

        /// <summary>
        /// Compares only scheme and host, ignoring case. A URL on a listed host passes with any
        /// path or port, while the same host over http fails against an https entry. The lists are
        /// checked in order (additional trusted URLs, the config's server URLs, then development
        /// URLs), and the log names the first list that matched.
        /// </summary>
        public static bool IsTrustedDomain(Uri url)
        {
            try
            {
                if (AppConfiguration.Instance.AdditionalTrustUrls.Any(x =>
                {
                    var tempUrl = new Uri(x);
                    return tempUrl.Host.Equals(url.Host, StringComparison.InvariantCultureIgnoreCase) &&
                    tempUrl.Scheme.Equals(url.Scheme, StringComparison.InvariantCultureIgnoreCase);
                }))
                {
                    LogUtil.Logger.Info($"IsTrustedDomain({url}): AdditionalTrustUrls matched");
                    return true;
                }

                if (Config?.ServerUrls.Values.Any(x =>
                {
                    Uri tempUrl = new Uri(x);
                    return tempUrl.Host.Equals(url.Host, StringComparison.InvariantCultureIgnoreCase) &&
                    tempUrl.Scheme.Equals(url.Scheme, StringComparison.InvariantCultureIgnoreCase);
                }) == true)
                {
                    LogUtil.Logger.Info($"IsTrustedDomain({url}): ProdServerUrls matched");
                    return true;
                }

                if (AppConfiguration.Instance.DevServerUrls.Values.Any(x =>
                {
                    Uri tempUrl = new Uri(x);
                    return tempUrl.Host.Equals(url.Host, StringComparison.InvariantCultureIgnoreCase) &&
                    tempUrl.Scheme.Equals(url.Scheme, StringComparison.InvariantCultureIgnoreCase);
                }))
                {
                    LogUtil.Logger.Info($"IsTrustedDomain({url}): DevServerUrls matched");
                    return true;
                }
            }
            catch (Exception ex)
            {
                // An entry that is not an absolute URI, or a null url, throws inside a lambda. The
                // exception is logged and the method returns false without checking the remaining
                // entries or lists.
                LogUtil.Logger.Error("Exception while IsTrustedDomain. ErrMsg: " + ex.Message);
            }
            return false;
        }
    }

    public class VantageAppConfig : Serialization<VantageAppConfig>
    {
        #region Properties

        private string _entryUrl = "https://app.portal.example/v1/web/main/default/";
        /// <summary>
        /// The setter makes any non-blank value end with exactly one slash: "a//" becomes "a/" and
        /// "a" becomes "a/". A null or whitespace value is stored unchanged.
        /// </summary>
        public string EntryUrl
        {
            get => _entryUrl;
            set
            {
                _entryUrl = value;
                if (!string.IsNullOrWhiteSpace(_entryUrl))
                {
                    _entryUrl = _entryUrl.TrimEnd('/') + "/";
                }
            }
        }

        public string EntryApp { get; set; } = "consumer";

        /// <summary>
        /// Default server table. The static constructor checks EntryUrl against these values and
        /// falls back to the "prod" key; SwitchServer looks names up here after the development
        /// list.
        /// </summary>
        public Dictionary<string, string> ServerUrls { get; set; } = new Dictionary<string, string>()
        {
            { "stage", "https://app.portal-stage.example/v1/web/main/default/" },
            { "prod" , "https://app.portal.example/v1/web/main/default/" },
            { "beta" , "https://app-beta.portal.example/v1/web/main/default/" },
            { "internal-prod" , "https://app-internal.portal-stage.example/v1/web/main/default/" }
        };

        public string CertPin { get; set; } = "on";

        public int NavigationTimeOut { get; set; } = 5;

        public FrontEndSettings Headers { get; set; } = new FrontEndSettings();

        #endregion Properties

        public class FrontEndSettings
        {
            /// <summary>
            /// Fills AbParam with Geo, DirectBeta and Uuid. The GetUuid call here can save a new
            /// identifier as a side effect.
            /// </summary>
            public FrontEndSettings()
            {
                try
                {
                    var geo = Device.Os.CurrentGeo.ToUpperInvariant();
                    var uuid = GetUuid();
                    // If either the geo or the identifier is empty, both are stored as empty
                    // strings, so all three keys are still present.
                    if (geo != string.Empty && uuid != string.Empty)
                    {
                        AbParam = new Dictionary<string, string> { { "Geo", geo }, { "DirectBeta", "false" }, { "Uuid", uuid } };
                    }
                    else
                    {
                        AbParam = new Dictionary<string, string> { { "Geo", string.Empty }, { "DirectBeta", "false" }, { "Uuid", string.Empty } };
                    }
                }
                catch (Exception ex)
                {
                    // On failure AbParam keeps the empty dictionary from its initializer, which
                    // runs before this constructor body.
                    LogUtil.Logger.Error("Init FrontEndSettings error" + ex.Message);
                }
            }

            [Newtonsoft.Json.JsonProperty("x-ab-param")]
            public Dictionary<string, string> AbParam { get; set; } = new Dictionary<string, string>();

            [Newtonsoft.Json.JsonProperty("x-app-map")]
            public Dictionary<string, string> AppMap { get; set; }

            /// <summary>
            /// Returns the identifier stored under MetricsFeature/UserIdentifier. When none is
            /// stored, it creates a lowercase GUID, saves it and returns it, so later calls get the
            /// same value. A stored empty string is returned as it is.
            /// </summary>
            internal static string GetUuid()
            {
                const string category = "MetricsFeature";
                const string key = "UserIdentifier";

                var uuid = SettingsAgent.GetValue(category, key)?.ToString();
                if (uuid == null)
                {
                    uuid = Guid.NewGuid().ToString().ToLowerInvariant();
                    SettingsAgent.SetValue(category, key, uuid);
                }
                return uuid;
            }
        }
    }
}
