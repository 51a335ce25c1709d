/*
 * Reads selfselect.config from the user's local application data as JSON into SelfSelectConfig and
 * caches the result. The file is parsed again only when the computed path differs from the last
 * one. Because the path is built the same way on every call, the file is in practice read once per
 * process. A failed read or parse caches an empty config, and since the path is already recorded,
 * the read is not retried.
 */
using System;
using GenericMessagingAddin.Shared;
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace GenericMessagingAddin.Services.Evaluation.DataSource
{
    /// <summary>
    /// JSON keys are customtags, segment and smbRole; other keys in the file are not mapped to
    /// these properties.
    /// </summary>
    internal class SelfSelectConfig : Serialization<SelfSelectConfig>
    {
        [JsonProperty("customtags")]
        public string CustomTags { get; set; }
        [JsonProperty("segment")]
        public string Segment { get; set; }
        [JsonProperty("smbRole")]
        public string SmbRole { get; set; }
    }

    internal class SelfSelectAgent
    {
        private readonly ITextFileReader _fileReader;
        private static readonly Lazy<SelfSelectAgent> Instance = new Lazy<SelfSelectAgent>(() => new SelfSelectAgent());
        private SelfSelectConfig _cachedConfig;
        /// <summary>
        /// Starts empty so the first GetConfig call always differs from the real path and loads the
        /// file.
        /// </summary>
        private string _lastCfgFilePath = string.Empty;

        private SelfSelectAgent()
        {
            _fileReader = new TextFileReader();
        }

        public static SelfSelectAgent GetInstance()
        {
            return Instance.Value;
        }

        public SelfSelectConfig GetConfig()
        {
            try
            {
                var filePath = GetConfigFilePath();
                if (!_lastCfgFilePath.Equals(filePath))
                {
                    // The path is recorded before reading, so an exception while reading leaves
                    // the empty fallback config cached for all later calls.
                    _lastCfgFilePath = filePath;
                    var content = _fileReader.ReadAllText(filePath);
                    _cachedConfig = SelfSelectConfig.FromJson(content);
                }
            }
            catch (Exception e)
            {
                _cachedConfig = new SelfSelectConfig();
                Logger.Warn("Exception while GetConfig. ErrMsg: " + e.Message);
            }

            return _cachedConfig;
        }

        private string GetConfigFilePath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
                   "\\Evritra\\Vantage\\SystemData\\SelfSelect\\selfselect.config";
        }
    }
}
