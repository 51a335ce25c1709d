/*
 * Defines the JSON shape of the service's cloud configuration, plus a built-in fallback instance
 * parsed from an embedded document. Newtonsoft attributes map each property to one hyphenated or
 * camel-case key. Nested classes model the event pump, add-in lifecycle, over-the-air, store-app,
 * host-remap and feature-tag sections. Default is built once, during static initialization, by
 * passing DefaultSettings to FromJson from the Serialization base. HostRemap supplies a fixed
 * table when the parsed config lacks one, and ReplaceSetting turns version strings into Version
 * objects with open-ended defaults.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Evritra.VantageService.Utilities.SerializeUtil;

namespace GarneVel.ConfigService.ConfigService.Entity
{
    public class VantageServiceCloudConfig : Serialization<VantageServiceCloudConfig>
    {
        /// <summary>
        /// Uses single quotes so it fits in a verbatim string. Newtonsoft accepts these, and also
        /// the trailing comma in install-addin-list. There is no store-app-settings section, so
        /// StoreAppSetting stays null in Default. The addin-host-remap entries match the HostRemap
        /// fallback.
        /// </summary>
        private const string DefaultSettings = @"{
    'ota': {
        'secondary-server-url': 'https://filedownload.uds.example'
    },
    'silence-timeout': 300,
    'event-pump': {
        'undelayed-session-change': {
            'allowed': [
                'IdeaNotebookAddin',
                'SmartInteractAddin',
                'EvritraGamingUserAddin',
                'EvritraGamingSystemAddin',
                'BatteryWidgetAddin',
                'EvritraBatteryGaugeAddin'
            ]
        },
        'custom-scheduler-events': {
            'GenericMessagingAddin_Pulsation': 'GenericMessagingAddin',
            'LiveWallpaperScheduleTask': 'LiveWallpaperAddin'
        },
        'process-monitor': {
            'allowed-image-names-lowercase': [
                'garnevel.exe',
                'commercialvantage.exe',
                'lenovobaiying.exe',
                'chrome.exe',
                'msedge.exe',
                'firefox.exe',
                'lisssvc.exe'
            ]
        }
    },
    'addin-lifecycle': {
        'keep-alive': {
            'VantageCoreAddin': 'always',
            'EvritraGamingSystemAddin': 'always',
            'EvritraGamingUserAddin': 'always',
            'GenericMessagingAddin': 'always',
            'SmartInteractAddin': 'onDemand',
            'MultimediaAddin': 'onDemand',
            'EvritraServiceBridgeAddin': 'onDemand',
            'ThinkSpectrumAddin': 'onDemand',
            'EvritraSystemUpdateAddin': 'onDemand',
            'EvritraDisplayAddin': 'onDemand',
            'SmartDisplayAddin': 'onDemand',
            'NormeVik': 'onDemand',
            'EvritraBaiYingAddin': 'onDemand',
            'SmartScenarioAddin': 'onDemand',
            'EvritraAdaptiveModesAddin': 'onDemand',
            'SmartNoiseCancelledAddin': 'onDemand'
        },
        'idle-quota': 5,
        'idle-timeout': {
            'default': 8,
            'SmartNoiseCancelledAddin': 30,
            'GenericTelemetryAddin': 300,
            'GenericPRCTelemetryAddin': 300
        },
        'efficiency-mode-timeout': {
            'SmartDisplayAddin': 2592000
        }
    },
    'addin-host-remap': {
        'X86': {
            'GenericMessagingAddin': {
                'minVer': null,
                'maxVer': '1.1.0.0',
                'replace': 'EX'
            },
            'SmartBEAddin': {
                'minVer': null,
                'maxVer': null,
                'replace': 'EX'
            }
        }
    },
    'featureTagsRefreshTimeSpan': '2',
    'featureTags': [
        {
            'tagName': 'System.Profile.OLED',
            'featureId': '0x00230000',
            'capabilityId': null,
            'valueFlag': null,
            'value': '0x02'
        },
        {
            'tagName': 'System.Profile.XRite',
            'featureId': null,
            'capabilityId': '0x00150001',
            'valueFlag': '0x01',
            'value': null
        }
    ],
    'install-addin-list': ['EvritraBatteryGaugeAddin',],
    'imcChannel': 'on'
}";

        [JsonProperty("ota")]
        public Ota OtaSettings { get; set; }

        /// <summary>
        /// Nullable, so a config without silence-timeout can be told apart from one that sets zero.
        /// The default sets 300.
        /// </summary>
        [JsonProperty("silence-timeout")]
        public Nullable<uint> SilenceDuration { get; set; }

        [JsonProperty("event-pump")]
        public EventPump EventPumpSettings { get; set; }

        [JsonProperty("addin-lifecycle")]
        public AddinLifecycle AddinLifecycleSettings { get; set; }

        /// <summary>
        /// Read as a plain string with no checking. The default sets it to on.
        /// </summary>
        [JsonProperty("imcChannel")]
        public string       ImcChannel { get; set; }

        /// <summary>
        /// Keyed first by the outer section key (X86 in the default) and then by add-in name. It is
        /// null when the JSON omits the key.
        /// </summary>
        [JsonProperty("addin-host-remap")]
        public Dictionary<string, Dictionary<string, ReplaceSetting>> AddinHostRemapSetting { get; set; }

        /// <summary>
        /// Builds a new table on every read while AddinHostRemapSetting is null. That table mirrors
        /// the embedded default, so callers see the same remap whether or not the section was
        /// present. A section that is present but empty is returned as is, with no fallback.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, Dictionary<string, ReplaceSetting>> HostRemap => AddinHostRemapSetting
                                                                                  ?? new Dictionary<string, Dictionary<string, ReplaceSetting>>
                                                                                     {
                                                                                       ["X86"] = new Dictionary<string, ReplaceSetting>
                                                                                                 {
                                                                                                   ["GenericMessagingAddin"] = new ReplaceSetting()
                                                                                                                               {
                                                                                                                                 Replace = "EX",
                                                                                                                                 MaxVer = "1.1.0.0",
                                                                                                                                 MinVer = null,
                                                                                                                               },
                                                                                                   ["SmartBEAddin"] = new ReplaceSetting()
                                                                                                                      {
                                                                                                                         Replace = "EX",
                                                                                                                         MaxVer = null,
                                                                                                                         MinVer = null,
                                                                                                                      },
                                                                                                 },
                                                                                     };

        /// <summary>
        /// In the default, each entry sets either featureId with value or capabilityId with
        /// valueFlag, and leaves the other two null.
        /// </summary>
        [JsonProperty("featureTags")]
        public FeatureTag[] FeatureTags { get; set; }

        /// <summary>
        /// Kept as a string, as in the default's '2'. Conversion to a number or span is left to the
        /// caller.
        /// </summary>
        [JsonProperty("featureTagsRefreshTimeSpan")]
        public string FeatureTagsRefreshTimeSpan { get; set; }

        [JsonProperty("store-app-settings")]
        public StoreAppSettings StoreAppSetting { get; set; }

        /// <summary>
        /// Null when the JSON lacks the key. The default lists one add-in.
        /// </summary>
        [JsonProperty("install-addin-list")]
        public string[] InstallAddinList { get; set; }

        /// <summary>
        /// Parameterless constructor that lets the deserializer create instances before filling
        /// properties.
        /// </summary>
        public VantageServiceCloudConfig() { }

        /// <summary>
        /// Parsed once and shared, so changes made through Default are seen by every caller. A
        /// parse failure here would surface as a type initialization error on first use of the
        /// class.
        /// </summary>
        [JsonIgnore]
        public static VantageServiceCloudConfig Default { get; } = FromJson(DefaultSettings);

        public class AddinLifecycle
        {
            [JsonProperty("keep-alive")]
            public Dictionary<string,string> KeepAliveSettings { get; set; }

            [JsonProperty("idle-quota")]
            public Nullable<uint> IdleQuotaSettings { get; set; }

            /// <summary>
            /// In the embedded document, a 'default' key sits beside the add-in names.
            /// </summary>
            [JsonProperty("idle-timeout")]
            public Dictionary<string, uint> IdleTimeoutSettings { get; set; }

            [JsonProperty("efficiency-mode-timeout")]
            public Dictionary<string, uint> EfficiencyModeTimeoutSettings { get; set; }

        }

        public class StoreAppSettings
        {
            /// <summary>
            /// Absent from the embedded default, so it is null unless the cloud JSON supplies it.
            /// </summary>
            [JsonProperty("white-list")]
            public Dictionary<string, string> WhiteListSetting { get; set; }
        }

        public class EventPump
        {
            [JsonProperty("undelayed-session-change")]
            public UnDelayedSessionChange   UndelayedSessionChangeSettings { get; set; }

            [JsonProperty("custom-scheduler-events")]
            public Dictionary<string, string> CustomSchedulerEvents { get; set; }

            [JsonProperty("process-monitor")]
            public ProcessMonitor ProcessMonitorSettings { get; set; }

            public class ProcessMonitor
            {
                /// <summary>
                /// Names are stored as given. Nothing here lowercases them, so entries must already
                /// be lowercase, as the key says.
                /// </summary>
                [JsonProperty("allowed-image-names-lowercase")]
                public string[] AllowedImageNamesLowerCase { get; set; }
            }

            public class UnDelayedSessionChange
            {
                [JsonProperty("allowed")]
                public string[] AllowedAddins { get; set; }
            }
        }

        public class Ota
        {
            [JsonProperty("secondary-server-url")]
            public string SecondaryServerUrl { get; set; }
        }

        /// <summary>
        /// Describes a version window and a replace value for one add-in. Only the string
        /// properties are serialized; the Version properties hold the parsed form.
        /// </summary>
        public class ReplaceSetting
        {
            [JsonIgnore]
            public Version MinimumVersion { get; set; }

            [JsonProperty("minVer")]
            public string MinVer
            {
                get => MinimumVersion?.ToString();
                set => MinimumVersion = new Version(value ?? "0.0.0.0");
            }

            [JsonIgnore]
            public Version MaxVersion { get; set; }

            [JsonProperty("maxVer")]
            public string MaxVer
            {
                get => MaxVersion?.ToString();
                set => MaxVersion = new Version(value ?? "65534.65534.65534.65534");
            }

            [JsonProperty("replace")]
            public string Replace { get; set; }
        }

        /// <summary>
        /// Holds identifiers and values as raw strings, with no parsing or checking in this class.
        /// </summary>
        public class FeatureTag
        {
            [JsonProperty("tagName")]
            public string TagName { get; set; }

            [JsonProperty("featureId")]
            public string FeatureId { get; set; }

            [JsonProperty("capabilityId")]
            public string CapabilityId { get; set; }

            [JsonProperty("valueFlag")]
            public string ValueFlag { get; set; }

            [JsonProperty("value")]
            public string Value { get; set; }
        }
    }
}
