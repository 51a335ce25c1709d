/*
 * Resolves the device's configuration from XML that is cached on disk and refreshed from the
 * cloud. When neither source is usable, the XML comes from an embedded resource chosen by
 * processor architecture and S mode. The constructor loads the JSON cache and parses its XML into
 * _config. Query methods evaluate that config against _data and record results in the cache, and
 * Dispose hands the cache JSON to FileCacheHelper.WriteIfChanged. RefreshFeatureTags reads BIOS
 * capability or feature values through EvritraBiosWmiInterface, turns them into device tags in the
 * registry and Device.Tag, then refreshes _data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarneVel.ConfigService.ConfigService.Algorithm;
using GarneVel.ConfigService.ConfigService.Entity;
using GarneVel.ConfigService.Configurations;
using GarneVel.ConfigService.WMITag;
using GenericMessagingAddin.Utilities;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.DeviceInformation;
using Evritra.VantageService.Utilities.Jsonlogic.Model;
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.SerializeUtil;
using Evritra.VantageService.Utilities.WinRTHelper;

namespace GarneVel.ConfigService.ConfigService
{
    public class VantageConfigService : IDisposable
    {
        private const string FeatureTagsKey = @"HKLM\Software\Evritra\VantageService\FeatureTags";
        private const string VantageTagKey = @"HKLM\SOFTWARE\Evritra\VantageService\DeviceTags";

        private static readonly string CacheConfigLocation =
            $@"{VantageConfigUtil.ConfigurationRoot}\SystemData\ConfigService\ConfigCache.json";

        /// <summary>
        /// Saved in Dispose, including the Subscription and Settings written by the query methods.
        /// </summary>
        private readonly VantageConfigCache _cache;
        /// <summary>
        /// Parsed form of _cache.Cache; replaced only when a downloaded config passes the checks in
        /// UpdateToLatestOnlineConfig.
        /// </summary>
        private VantageConfig _config;
        /// <summary>
        /// Filter input for every config query; RefreshFeatureTags refreshes it after rewriting
        /// tags.
        /// </summary>
        private readonly DefaultFilterDataDict _data = new DefaultFilterDataDict();

        public VantageConfigService()
        {
            // LoadConfig leaves Cache holding either XML that passed the trust and supported-apps
            // checks or the embedded resource text.
            _cache = LoadConfig();
            _config = Serialization<VantageConfig>.FromXml(_cache.Cache);
        }

        public string[] GetApplicableAddins()
        {
            return _config.GetApplicableAddins(_data);
        }

        public Dictionary<string, AbRollOutComponent> GetOtaSubscription()
        {
            var prospective = _config?.GetOtaCandidates(_data);
            // Records each component name with its chosen version; a null config leaves
            // Subscription null.
            _cache.Subscription = prospective?.ToDictionary(it => it.Key, it => it.Value.Version);

            return prospective;
        }

        public bool UpdateToLatestOnlineConfig()
        {
            // Copied so a rejected download can restore the old ETag, since GetXmlString takes it
            // by ref.
            var etag = _cache.ETag;
            var latestContent = HttpHelper.GetXmlString(GetConfigUrl(), ref etag);
            // Untrusted XML is discarded and the ETag reset, so the cache never pairs a rejected
            // body with its tag.
            if (latestContent != null && !latestContent.IsXmlStringTrusted(out var reason))
            {
                LogUtil.Logger.Warn(reason);
                latestContent = null;
                etag = _cache.ETag;
            }

            // A null download result falls back to the cached XML, which re-parses to the current
            // config.
            latestContent = latestContent ?? _cache.Cache;
            var latestConfig = Serialization<VantageConfig>.FromXml(latestContent);
            // A config without supported apps is rejected, and the cache, ETag and _config stay
            // unchanged.
            if (latestConfig?.SupportedApps?.Any() != true)
            {
                LogUtil.Logger.Warn("Online config lists no supported apps, keeping cached config.");
                return true;
            }
            _cache.ETag = etag;
            _cache.Cache = latestContent;
            _config = latestConfig;
            return true;
        }

        public VantageServiceCloudConfig GetVantageServiceCloudConfig()
        {
            try
            {
                // Stored in the cache so Dispose persists the filtered settings.
                _cache.Settings = _config.GetSettings(_data);

                if (_cache.Settings?.TryGetValue("VantageServiceSettings", out var content) == true)
                {
                    // The VantageServiceCloudConfig setting holds JSON; a null parse, a missing
                    // key or any error yields the default config.
                    return Serialization<VantageServiceCloudConfig>.FromJson(content) ?? VantageServiceCloudConfig.Default;
                }
                LogUtil.Logger.Trace($"Success to Get VantageServiceCloudConfig.");
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn(ex.Message);
            }

            return VantageServiceCloudConfig.Default;
        }

        public string GetSecondaryServerUrl()
        {
            // Trailing slashes are removed, so "base/" becomes "base".
            return GetVantageServiceCloudConfig().OtaSettings?.SecondaryServerUrl?.TrimEnd('/');
        }

        public void Dispose()
        {
            try
            {
                FileCacheHelper.WriteIfChanged(_cache.ToIntentedJson(), CacheConfigLocation);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn($"failed to cache Config: {e.Message}");
            }
        }

        public void RefreshFeatureTags(bool forceUpdate = false)
        {
            try
            {
                var cloudConfig = GetVantageServiceCloudConfig();
                // This refresh interval determines how long Vantage will wait before trying to update the feature tags.
                var refreshTimeSpan = GetRefreshTimeSpan(cloudConfig.FeatureTagsRefreshTimeSpan);

                // An absent or unparsable time reads as DateTime.MinValue, so the interval check
                // below triggers a refresh.
                var lastRefreshTime = GetLastRefreshTime();
                var featureTags = cloudConfig.FeatureTags ?? VantageServiceCloudConfig.Default.FeatureTags;
                // The Hash is used to know if the FeatureTags element contents have changed.
                // If these contents change, Vantage will refresh the feature tags, and store the new hash in the registry.
                var latestTagsHash = CvHelper.GetStringHash(SerializeUtil.ToJson(featureTags));
                // This hash, stored in the registry by Vantage, is updated any time new TagNames are needed, or existing TagNames' contents (i.e. conditions) change.
                var existingTagsHash = Device.Registry.QueryValue(FeatureTagsKey, "LastTagsHash");
                // Vantage Service will proceed if any of these conditions are met.
                if (forceUpdate || existingTagsHash != latestTagsHash || lastRefreshTime.Add(refreshTimeSpan) < DateTime.Now)
                {
                    // Hash and time are written before the tags, so a failing tag is not retried
                    // until forced, until the tags change, or until the interval passes.
                    Device.Registry.WriteValue(FeatureTagsKey, "LastTagsHash", latestTagsHash);
                    Device.Registry.WriteValue(FeatureTagsKey, "LastRefreshTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                    foreach (var featureTag in featureTags)
                    {
                        RefreshFeatureTag(featureTag);
                    }

                    _data.RefreshData();
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn($"Failed to refresh feature tags: {e.Message}");
            }
        }

        /// <summary>
        /// Expects the constant "c" format, where "1.12:00:00" is one and a half days; null or
        /// other text gives two days.
        /// </summary>
        private static TimeSpan GetRefreshTimeSpan(string timeSpanString)
        {
            if (!TimeSpan.TryParseExact(timeSpanString, @"c", null, out var timeSpan))
            {
                timeSpan = TimeSpan.FromDays(2);
            }

            return timeSpan;
        }

        private static DateTime GetLastRefreshTime()
        {
            DateTime.TryParse(Device.Registry.QueryValue(FeatureTagsKey, "LastRefreshTime"), out var lastRefreshTime);
            return lastRefreshTime;
        }

        private static void RefreshFeatureTag(VantageServiceCloudConfig.FeatureTag featureTag)
        {
            try
            {
                // The capability id is tried first. The feature id is queried, and supplies
                // capValue, only if that id fails to parse or GetCapability returns false. If both
                // fail, the tag is left unchanged.
                if (ParseId(featureTag.CapabilityId, out var capId) && EvritraBiosWmiInterface.GetCapability(capId, out var capValue) ||
                    ParseId(featureTag.FeatureId, out var featureId) && EvritraBiosWmiInterface.GetFeatureValue(featureId, out capValue))
                {
                    // A null value clears the tag.
                    if (!capValue.HasValue)
                    {
                        UpdateDeviceTag(featureTag.TagName, false);
                        return;
                    }

                    // Exact match: Value "1, 0x4" sets the tag only for a value of 1 or 4.
                    if (ParseIds(featureTag.Value, out var values))
                    {
                        UpdateDeviceTag(featureTag.TagName, values.Contains(capValue.Value));
                    }

                    // A listed flag must be fully present: "0x3" matches 7 (7 & 3 = 3) but not 5
                    // (5 & 3 = 1). This result is written after Value's, so it wins when both are
                    // set.
                    if (ParseIds(featureTag.ValueFlag, out var valueFlags))
                    {
                        UpdateDeviceTag(featureTag.TagName, valueFlags.Any(it => (it & capValue.Value) == it));
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn($"Failed to refresh feature tag {featureTag.TagName}: {e.Message}");
            }
        }

        /// <summary>
        /// Splits on commas and spaces and keeps ids that parse as hex, so "a, zz" gives {10} and
        /// true; null input or no parsed ids return false.
        /// </summary>
        private static bool ParseIds(string input, out HashSet<uint> hashSet)
        {
            hashSet = null;
            if (input == null)
            {
                return false;
            }

            hashSet = new HashSet<uint>();
            foreach (var s in input.Split(", ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
            {
                if (ParseId(s, out var value))
                {
                    hashSet.Add(value);
                }
            }
            return hashSet.Any();
        }

        /// <summary>
        /// Keeps the registry and Device.Tag.DeviceTags in step: a set tag is stored as "true" in
        /// both, and an unset one is removed from both.
        /// </summary>
        private static void UpdateDeviceTag(string tagName, bool isSet)
        {
            if (isSet)
            {
                Device.Registry.WriteValue(VantageTagKey, tagName, "true");
                Device.Tag.DeviceTags[tagName] = "true";
            }
            else
            {
                Device.Registry.DeleteValue(VantageTagKey, tagName);
                if (Device.Tag.DeviceTags.ContainsKey(tagName))
                {
                    Device.Tag.DeviceTags.Remove(tagName);
                }
            }
        }

        private static string GetConfigUrl()
        {
            // An ARM device in S mode requests ConfigLocation followed by "ARMSMode.xml".
            return $"{CloudLinks.ConfigLocation}{Device.Processor.ProcessorArchitecture}{(WinRtUtil.IsSmode() ? "SMode" : null)}.xml";
        }

        private static VantageConfigCache LoadConfig()
        {
            // A missing file, read or JSON errors, or a null result all leave this empty cache.
            var cache = new VantageConfigCache();
            try
            {
                if (File.Exists(CacheConfigLocation))
                {
                    cache = Serialization<VantageConfigCache>.FromJson(File.ReadAllText(CacheConfigLocation)) ?? cache;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn($"failed to load Config: {e.Message}");
            }

            // Runs even after a load failure, so a fresh cache still gets the embedded config.
            cache.Cache = EnsureValidConfig(cache.Cache);

            return cache;
        }

        private static string EnsureValidConfig(string latestContent)
        {
            try
            {
                // Empty text, a failed trust check, a parse error or a config without supported
                // apps all fall through to the embedded resource.
                if (!string.IsNullOrEmpty(latestContent))
                {
                    if (!latestContent.IsXmlStringTrusted(out var reason))
                    {
                        throw new Exception(reason);
                    }

                    var latest = Serialization<VantageConfig>.FromXml(latestContent);
                    if (latest?.SupportedApps?.Any() == true)
                    {
                        return latestContent;
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn(e.Message);
            }

            return GetResourceConfigString();
        }

        private static string GetResourceConfigString()
        {
            var architecture = Device.Processor.ProcessorArchitecture + (WinRtUtil.IsSmode() ? "SMode" : null);
            LogUtil.Logger.Info($@"Getting {architecture} Config from embed resource ");
            // Any architecture string other than the four listed uses the x86 config.
            switch (architecture)
            {
                case "x86":
                    return RESX.Resource.x86;
                case "x86SMode":
                    return RESX.Resource.x86SMode;
                case "ARM":
                    return RESX.Resource.ARM;
                case "ARMSMode":
                    return RESX.Resource.ARMSMode;
                default:
                    return RESX.Resource.x86;
            }
        }

        private static bool ParseId(string input, out uint id)
        {
            // TrimStart removes every leading '0', 'x' and 'X' before the hex parse, so "0x1F" and
            // "1F" both give 31.
            return uint.TryParse(input?.TrimStart('0', 'x', 'X'), System.Globalization.NumberStyles.HexNumber, null, out id);
        }
    }
}
