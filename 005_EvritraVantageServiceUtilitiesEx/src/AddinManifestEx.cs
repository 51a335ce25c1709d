/*
 * Reads an addin's AddinManifest.xml and applies the default config values of the app chosen for
 * the current environment. ConfigManager loads the manifest through AddinManifestEx. It ranks the
 * apps by the manifest's Priority list and evaluates each app's JSON filter against a shared data
 * source, taking the first match or else the app with id "fallback". Each chosen Config is passed
 * to the SetValue handler registered under its key. InitConfigs applies every matched config;
 * ResetConfigs reloads the manifest and reapplies only configs marked needReset.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.Jsonlogic;
using Evritra.VantageService.Utilities.Jsonlogic.Model;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json.Linq;

namespace Evritra.VantageService.UtilitiesExtensions.Addin
{
    [XmlRoot("Addin")]
    public class AddinManifestEx : AddinManifest
    {
        [XmlElement("DefaultValues")]
        public DefaultValues DefaultValues { get; set; }

        /// <summary>
        /// The new modifier hides the base FromXml, so the payload is read as the derived type and
        /// DefaultValues is filled.
        /// </summary>
        public static new AddinManifestEx FromXml(string payload)
        {
            return Serialization<AddinManifestEx>.FromXml(payload);
        }

        public string ToXml()
        {
            return XmlStringSerializer.Serialize(this);
        }
    }

    public class DefaultValues
    {
        [XmlElement("Priority")] public string Priority { get; set; }

        [XmlArray("Apps")]
        [XmlArrayItem("App")]
        public List<App> Apps { get; set; }
    }

    public class App
    {
        [XmlAttribute("id")] public string Id { get; set; }

        /// <summary>
        /// The serializer skips Filter; its text travels as CDATA through FilterXmlCData, so JSON
        /// quotes and angle brackets need no escaping in the XML.
        /// </summary>
        [XmlIgnore] public string Filter { get; set; }

        [XmlElement(ElementName = "Filter")]
        public XmlCDataSection FilterXmlCData
        {
            // Each serialization builds a new CDATA node from the current Filter value.
            get => new XmlDocument().CreateCDataSection(Filter);
            set => Filter = value.Value;
        }

        [XmlArray("Configs")]
        [XmlArrayItem("Config")]
        public Config[] Configs { get; set; }
    }

    public class Config
    {
        [XmlAttribute("key")] public string Key { get; set; }
        [XmlAttribute("needReset")] public bool NeedReset { get; set; }
        [XmlElement("DefaultValue")] public string DefaultValue { get; set; }
    }


    public class ConfigManager
    {
        /// <summary>
        /// Static and shared by every ConfigManager; GetConfigs refreshes it before any filter is
        /// evaluated.
        /// </summary>
        private static readonly DefaultFilterDataDict DataSource = new DefaultFilterDataDict();
        private static readonly LogicProcessor Processor = new LogicProcessor();
        private readonly Dictionary<string, SetValue> _valueHandlers;
        private readonly string _addinName;

        public Config[] Configs { get; set; }

        public ConfigManager(Dictionary<string, SetValue> valueHandlers, string addinName = null)
        {
            _valueHandlers = valueHandlers;
            _addinName = addinName ?? AddinEnvironment.AddinName;
            // Matching happens once here; Configs stays null when the manifest is missing or
            // cannot be loaded.
            Configs = GetMatchedConfigs();
        }

        /// <summary>
        /// Keys without a registered handler are skipped; an exception from a handler stops the
        /// remaining configs and is only logged.
        /// </summary>
        public void InitConfigs()
        {
            try
            {
                if (Configs == null)
                {
                    return;
                }

                foreach (var item in Configs)
                {
                    if (_valueHandlers.TryGetValue(item.Key, out var handler))
                    {
                        handler(item.DefaultValue);
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogUtil.Logger.Warn($"Failed to init Addin Configs,{ex.Message}");
            }
        }

        /// <summary>
        /// Rereads the manifest and reruns the filters, so the chosen app can differ from the one
        /// used by InitConfigs.
        /// </summary>
        public void ResetConfigs()
        {
            try
            {
                Configs = GetMatchedConfigs();
                if (Configs == null)
                {
                    return;
                }

                foreach (var item in Configs)
                {
                    if (_valueHandlers.TryGetValue(item.Key, out var handler) && item.NeedReset)
                    {
                        handler(item.DefaultValue);
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogUtil.Logger.Warn($"Failed to reset Addin Configs,{ex.Message}");
            }
        }

        public static Config[] GetConfigs(DefaultValues defaultValues)
        {
            if (defaultValues == null)
            {
                return null;
            }

            // Example: Priority "B, a" gives ["b","a"], ranking b=0 and a=1, so app b sorts before
            // a; a repeated name keeps its last position. Every app Id must appear here because
            // the sort looks each one up.
            var priorityList = defaultValues.Priority.ToLower()
                .Split(new[] { ',', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            var appRank = new Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase);
            for (var i = 0; i < priorityList.Length; i++)
            {
                var item = priorityList[i];
                appRank[item] = i;
            }

            // Sorts the manifest's Apps list in place.
            defaultValues.Apps.Sort((f, s) => appRank[f.Id].CompareTo(appRank[s.Id]));

            // Refreshed once, so every filter in the loop sees the same data.
            DataSource.RefreshData();
            foreach (var app in defaultValues.Apps)
            {
                if (EvaluateFilter(app.Filter))
                {
                    return app.Configs;
                }
            }

            // Reached only when no filter matched; the fallback app is chosen by id alone, without
            // its filter. Returns null when there is no fallback app.
            var fallback = defaultValues.Apps.FirstOrDefault(app => app.Id.Equals("fallback", System.StringComparison.OrdinalIgnoreCase));
            return fallback?.Configs;
        }

        private Config[] GetMatchedConfigs()
        {
            try
            {
                var filePath = VantageConfigUtil.AddinRootFolder + @"\" + _addinName + @"\AddinManifest.xml";
                if (System.IO.File.Exists(filePath))
                {
                    var manifest = AddinManifestEx.FromXml(System.IO.File.ReadAllText(filePath));
                    return GetConfigs(manifest.DefaultValues);
                }
            }
            catch (System.Exception ex)
            {
                LogUtil.Logger.Warn("failed to load Addin Settings," + ex.Message);
            }

            return null;
        }

        private static bool EvaluateFilter(string filter)
        {
            // An empty or whitespace filter matches every environment.
            if (string.IsNullOrWhiteSpace(filter))
            {
                return true;
            }
            try
            {
                return Processor.Evaluate(JToken.Parse(filter), DataSource).IsTruthy();
            }
            catch (System.Exception ex)
            {
                LogUtil.Logger.Error("Failed to evaluate filter:" + filter + ", exception:" + ex.Message);
                // A filter that fails to parse or evaluate counts as not matching, so the next app
                // in priority order is tried.
                return false;
            }
        }

        /// <summary>
        /// Handlers receive the raw DefaultValue string and do any conversion themselves.
        /// </summary>
        public delegate void SetValue(string defaultValue);
    }
}
