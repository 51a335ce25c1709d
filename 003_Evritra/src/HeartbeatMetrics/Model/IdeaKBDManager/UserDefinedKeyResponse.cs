using System.Collections.Generic;
using Newtonsoft.Json;

namespace HeartbeatMetrics.Model.IdeaKBDManager
{
    /// <summary>
    /// This class is element of Setting for Get-UserDefinedKey
    /// </summary>
    public sealed class Setting
    {
        /// <summary>
        /// key
        /// </summary>
        [JsonProperty("key")]
        public string Key { get; set; }
        /// <summary>
        /// value of the key
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }
        /// <summary>
        /// constructor
        /// </summary>
        public Setting()
        {
            // Fields start empty instead of null, so a JSON object that leaves out a field still
            // deserializes to strings and not nulls.
            Key = string.Empty;
            Value = string.Empty;
        }
    }
    /// <summary>
    /// This class is element of FileSetting for Get-UserDefinedKey
    /// </summary>
    public sealed class FileSetting
    {
        /// <summary>
        /// key
        /// </summary>
        [JsonProperty("key")]
        public string Key { get; set; }
        /// <summary>
        /// value of the key
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }

        /// <summary>
        /// type
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }
        /// <summary>
        /// constructor
        /// </summary>
        public FileSetting()
        {
            // Same rule as Setting: any of key, value or type left out of the JSON stays an empty
            // string.
            Key = string.Empty;
            Value = string.Empty;
            Type = string.Empty;
        }
    }
    /// <summary>
    /// This class is element of Setting item for Get-UserDefinedKey
    /// </summary>
    public sealed class SettingItem
    {
        /// <summary>
        /// settings
        /// </summary>
        [JsonProperty("Setting")]
        public List<Setting> Settings { get; set; }

        /// <summary>
        /// Files
        /// </summary>
        [JsonProperty("FileList")]
        public List<FileSetting> Files { get; set; }

        /// <summary>
        /// constructor
        /// </summary>
        public SettingItem()
        {
            // Lists are created up front, so an item with no "Setting" or "FileList" in the JSON
            // still has empty, non-null lists to iterate.
            Settings = new List<Setting>();
            Files = new List<FileSetting>();
        }
    }

    /// <summary>
    /// This class is response about Get-UserDefinedKey
    /// </summary>
    public sealed class UserDefinedKeyResponse
    {
        /// <summary>
        /// Support
        /// </summary>
        [JsonProperty("Support")]
        public string Support { get; set; } = string.Empty;
        /// <summary>
        /// setting list
        /// </summary>
        [JsonProperty("SettingList")]
        public List<SettingItem> SettingList { get; set; } = new List<SettingItem>();
    }
}
