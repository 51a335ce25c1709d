/*
 * Builds JSON telemetry payloads by placing event data into a LudpEvent envelope together with
 * app, device and user descriptions, then serializing it. CreateMetricsEvent packs one event,
 * turns its data into a dictionary and adds host, path and session fields.
 * CreateMergedMetricsEvent packs several events without that enrichment, under the first event's
 * app ID. The user identifier is loaded or created once and then cached in a static field.
 */
namespace GarneVel.Features.Metrics.Helper
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::Features.Metrics.Models;
    using GarneVel.Features.Metrics.Utilities;
    using GarneVel.Features.Storage;
    using GarneVel.InjectionObject;
    using Evritra.VantageService.Utilities;
    using Evritra.VantageService.Utilities.SerializeUtil;
    using Evritra.VantageService.Utilities.DeviceInformation.Smbios.Model;
    using Newtonsoft.Json;
    using Windows.Security.Cryptography;
    using Windows.Storage.Streams;
    using static Evritra.VantageService.Utilities.DeviceInformation.Device;

    public sealed class MetricPacker
    {
        /// <summary>
        /// Cached user identifier shared by all calls; it stays null until GetUserInfo first runs.
        /// </summary>
        private static string _uid;

        /// <summary>
        /// Converts by a JSON round trip, so only members the serializer writes become keys. Null
        /// input gives null.
        /// </summary>
        internal static Dictionary<TK, TV> ToDictionary<TK, TV>(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            return JsonConvert.DeserializeObject<Dictionary<TK, TV>>(obj.ToJson());
        }

        /// <summary>
        /// Returns null when the event, its name or its data is missing, or when the data cannot
        /// become a dictionary.
        /// </summary>
        internal static string CreateMetricsEvent(MetricEvent metricEvent)
        {
            if (metricEvent == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(metricEvent.EventName) || metricEvent.EventData == null)
            {
                return null;
            }

            // An existing dictionary is used directly, so the keys added below are written into
            // the caller's own EventData object.
            Dictionary<string, object> dictionary = (metricEvent.EventData is Dictionary<string, object>)
                    ? (Dictionary<string, object>)metricEvent.EventData
                    : MetricPacker.ToDictionary<string, object>(metricEvent.EventData);
            if (dictionary == null)
            {
                return null;
            }

            try
            {
                string uriPath;

                // A non-empty UriPath already in the data wins; otherwise the last launch URL is
                // used. A malformed or relative URI throws and is only logged as a warning,
                // leaving these fields as they were.
                if (dictionary.ContainsKey("UriPath") && !string.IsNullOrEmpty(dictionary["UriPath"].ToString()))
                {
                    uriPath = dictionary["UriPath"]?.ToString();
                }
                else
                {
                    uriPath = Utils.LastLaunchUrl;
                }

                if (!string.IsNullOrEmpty(uriPath))
                {
                    Uri viewMetricEventUri = new Uri(uriPath);
                    dictionary["Host"] = viewMetricEventUri.Authority;
                    dictionary["UriPath"] = viewMetricEventUri.AbsolutePath;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn(ex.Message);
            }

            // The session ID is added after the URI step, so it is present even when that step
            // fails.
            dictionary["AppSessionID"] = Services.MetricsDeliveryService.Instance.AppSessionId;

            LudpEvent ludpPayload = new LudpEvent();
            ludpPayload.SDKVersion = "1.0.0.0";
            ludpPayload.AInfo = MetricPacker.GetAppInfo(metricEvent.AppID);
            ludpPayload.DInfo = MetricPacker.GetDeviceInfo();
            ludpPayload.UInfo = MetricPacker.GetUserInfo();
            ludpPayload.Events = new EventData[]
            {
                new EventData()
                {
                    EventName = metricEvent.EventName,
                    Count = 1,
                    Priority = 1,
                    OccuranceDate = Utils.FormatLudpDateTime(DateTimeOffset.Now),
                    Data = dictionary,
                },
            };

            return ludpPayload.ToJson();
        }

        /// <summary>
        /// Returns null for a null or empty array, or when any step throws; the message is logged
        /// at Info level.
        /// </summary>
        internal static string CreateMergedMetricsEvent(MetricEvent[] payloadArray)
        {
            try
            {
                if (payloadArray == null || payloadArray.Length == 0)
                {
                    return null;
                }

                // Each event's data passes through unchanged. The projection is lazy and runs
                // inside ToJson below, still within the try block.
                IEnumerable<EventData> eventDataList = payloadArray.Select(metricEvent =>
                {
                    // Enforced events are only logged as unsupported; they still go into the
                    // merged payload.
                    if (metricEvent.IsEnforced)
                    {
                        LogUtil.Logger.Error("CreateMergedMetricsEvent do not support full package event : " + metricEvent.ToIntentedJson());
                    }
                    return new EventData()
                    {
                        EventName = metricEvent.EventName,
                        Count = 1,
                        Priority = 1,
                        OccuranceDate = Utils.FormatLudpDateTime(DateTimeOffset.Now),
                        Data = metricEvent.EventData,
                    };
                });

                LudpEvent ludpPayload = new LudpEvent();
                ludpPayload.SDKVersion = "1.0.0.0";
                // App info comes from the first event only, so the app IDs of later events are
                // ignored.
                ludpPayload.AInfo = MetricPacker.GetAppInfo(payloadArray[0].AppID);
                ludpPayload.DInfo = MetricPacker.GetDeviceInfo();
                ludpPayload.UInfo = MetricPacker.GetUserInfo();
                ludpPayload.Events = eventDataList;
                return ludpPayload.ToJson();
            }
            catch (Exception error)
            {
                LogUtil.Logger.Info(error.Message);
            }

            return null;
        }

        internal static string GetAppXVersion()
        {
            var version = VantageAPI.Instance.Shell.ShellVersion;
            return $"{version.Major}.{version.Minor}.{version.Build}";
        }

        /// <summary>
        /// Get Web * Bridge * App version
        /// </summary>
        internal static string GetVersionString()
        {
            string appVersion = MetricPacker.GetAppXVersion();
            return $"Web:0; Bridge:0; Shell:{appVersion}";
        }

        internal static string GetAppId(string factor)
        {
            // The factor is prefixed to a fixed Base64 suffix, decoded, and read back as UTF-8
            // text. The combined string must therefore be valid Base64.
            IBuffer binary = CryptographicBuffer.DecodeFromBase64String(factor + "X0lEX1BMQUNFSE9MREVS");
            return CryptographicBuffer.ConvertBinaryToString(BinaryStringEncoding.Utf8, binary);
        }

        internal static AppInfo GetAppInfo(string appId = null)
        {
            AppInfo appInfo = new AppInfo();
            appInfo.AppVersion = GetVersionString();

            appId = string.IsNullOrEmpty(appId) ? MetricPacker.GetAppId("QVBQ") : appId;
            appInfo.AppID = appId;
            appInfo.AppName = "vantage3";
            return appInfo;
        }

        internal static UserInfo GetUserInfo()
        {
            // Lazy initialization without locking. A missing setting produces a new GUID, which is
            // saved so later runs reuse it.
            if (_uid == null)
            {
                _uid = SettingsAgent.GetValue("MetricsFeature", "UserIdentifier")?.ToString();
                if (_uid == null)
                {
                    _uid = Guid.NewGuid().ToString();
                    SettingsAgent.SetValue("MetricsFeature", "UserIdentifier", _uid);
                }
            }

            return new UserInfo()
            {
                UserID = _uid,
                EvritraID = string.Empty,
            };
        }

        /// <summary>
        /// Each field falls back to "unknown" on null. TransmissionDate is stamped with the current
        /// time on each call.
        /// </summary>
        internal static DeviceInfo GetDeviceInfo()
        {
            DeviceInfo deviceInfo = new DeviceInfo()
            {
                OperatingSystem = Os.OsName ?? "unknown",
                OSVersion = Os.OsFullVersion ?? "unknown",
                Language = Os.CurrentLocale ?? "unknown",
                Geography = Os.CurrentGeo ?? "unknown",
            };

            BrandType brand = Smbios.Brand;
            deviceInfo.Brand = brand.ToString() ?? "unknown";
            deviceInfo.SubBrand = Smbios.SubBrand ?? "unknown";
            deviceInfo.Family = Smbios.Family ?? "unknown";
            deviceInfo.MTM = Smbios.Mtm ?? "unknown";
            deviceInfo.DeviceID = Smbios.EvritraDeviceId ?? "unknown";

            deviceInfo.TransmissionDate = Utils.FormatLudpDateTime(DateTimeOffset.Now);

            return deviceInfo;
        }
    }
}
