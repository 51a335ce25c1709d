/*
 * Models the KBDManager settings reply, nested in JSON as
 * {"SettingList":{"Setting":[{"key","value"}]},"UDKTypeList":{"UDKType":[{"SettingList":[…],"FileList":[{"Setting":[{"key","value","type"}]}]}]}}.
 * Plain settings are key/value strings. Each UDKType carries a list of setting lists plus a list
 * of file lists, and the file-list entries add a type string.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace HeartbeatMetrics.Model.ThinkKBDManager
{
    /// <summary>
    /// Neither property is initialized here, so either one is null when its JSON property is
    /// absent.
    /// </summary>
    public sealed class SettingsResponse
    {
        [JsonProperty("SettingList")]
        public SettingList List { get; set; }

        [JsonProperty("UDKTypeList")]
        public UDKTypeList UDKTypeList { get; set; }
    }

    public sealed class SettingList
    {
        /// <summary>
        /// The collection-holding classes create empty lists in their constructors, so a missing
        /// array leaves an empty list rather than null.
        /// </summary>
        public SettingList()
        {
            Items = new List<Setting>();
        }

        [JsonProperty("Setting")]
        public List<Setting> Items { get; set; }
    }

    public sealed class UDKTypeList
    {
        public UDKTypeList()
        {
            Items = new List<UDKType>();
        }

        [JsonProperty("UDKType")]
        public List<UDKType> Items { get; set; }
    }

    public sealed class UDKType
    {
        public UDKType()
        {
            UDKSettingsList = new List<SettingList>();
            UDKFileList = new List<FileList>();
        }

        [JsonProperty("SettingList")]
        public List<SettingList> UDKSettingsList { get; set; }

        [JsonProperty("FileList")]
        public List<FileList> UDKFileList { get; set; }
    }

    public sealed class FileList
    {
        public FileList()
        {
            Items = new List<FileSetting>();
        }

        [JsonProperty("Setting")]
        public List<FileSetting> Items { get; set; }
    }

    public sealed class Setting
    {
        public Setting()
        {
            key = string.Empty;
            value = string.Empty;
        }

        [JsonProperty("key")]
        public string key { get; set; }

        [JsonProperty("value")]
        public string value { get; set; }
    }

    public sealed class FileSetting
    {
        public FileSetting()
        {
            key = string.Empty;
            value = string.Empty;
            type = string.Empty;
        }

        [JsonProperty("key")]
        public string key { get; set; }

        [JsonProperty("value")]
        public string value { get; set; }

        [JsonProperty("type")]
        public string type { get; set; }
    }

}
