using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evritra.VantageService.Utilities.LogUtil;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Evritra.VantageService.Utilities.Addin
{
    /// <summary>
    /// The running addin's name and its cloud settings. The config service caches the applicable
    /// settings in &lt;ConfigurationRoot&gt;/SystemData/ConfigService/ConfigCache.json ("Settings":
    /// key to value); an addin's settings are the JSON object stored under its name there, each
    /// property as JSON text (a string property as its plain value).
    /// </summary>
    public static class AddinEnvironment
    {
        public static string AddinName { get; private set; }

        /// <summary>
        /// Null when no settings were found for the addin.
        /// </summary>
        public static CloudSettingCollection CloudSettings { get; private set; }

        public static void Setup(string addinName)
        {
            AddinName = addinName;
            CloudSettings = LoadCloudSettings(addinName);
        }

        public static void RequestKeepAlive() => IdleTimer.KeepAlive(true);

        public static void CancelKeepAlive() => IdleTimer.KeepAlive(false);

        private static CloudSettingCollection LoadCloudSettings(string addinName)
        {
            try
            {
                var cacheFile = Path.Combine(VantageConfigUtil.ConfigurationRoot, "SystemData", "ConfigService", "ConfigCache.json");
                if (!File.Exists(cacheFile))
                {
                    return null;
                }

                var settings = JObject.Parse(File.ReadAllText(cacheFile))["Settings"]?[addinName];
                if (settings == null || settings.Type == JTokenType.Null)
                {
                    return null;
                }

                var content = settings.Type == JTokenType.String ? JObject.Parse((string)settings) : (JObject)settings;
                return new CloudSettingCollection(content.Properties().ToDictionary(
                    p => p.Name,
                    p => p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None)));
            }
            catch (Exception e)
            {
                Logger.Warn($"Cloud settings of {addinName} not loaded: {e.Message}");
                return null;
            }
        }
    }

    /// <summary>An addin's cloud settings by key; a key that is not there reads as null.</summary>
    public class CloudSettingCollection : Dictionary<string, string>
    {
        public CloudSettingCollection(IDictionary<string, string> settings)
            : base(settings)
        {
        }

        public new string this[string key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }
    }
}
