using System.Collections.Generic;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace IdeaKBDManagerAddin.Entry.PayloadTypes.UserDefinedKey
{
    /// <summary>
    /// The action a user-defined key runs; the number is the registry Action value and the
    /// UserDefinedKeyActionType setting.
    /// </summary>
    public enum UserDefinedKeyActionEnum
    {
        LAUNCH_APP_FILE = 0,
        OPEN_WEB = 1,
        SEND_KEY_SEQUENCE = 2,
        INPUT_TEXT = 3
    }

    public sealed class SettingPair
    {
        [JsonProperty("key")]
        public string Key { get; set; } = string.Empty;

        [JsonProperty("value")]
        public string Value { get; set; } = string.Empty;
    }

    public sealed class FileSetting
    {
        [JsonProperty("key")]
        public string Key { get; set; } = string.Empty;

        [JsonProperty("value")]
        public string Value { get; set; } = string.Empty;

        [JsonProperty("type")]
        public string Type { get; set; } = string.Empty;
    }

    /// <summary>
    /// One key type: its settings and, for launch actions, its files.
    /// </summary>
    public sealed class SettingItem
    {
        [JsonProperty("Setting")]
        public List<SettingPair> Settings { get; set; } = new List<SettingPair>();

        [JsonProperty("FileList")]
        public List<FileSetting> Files { get; set; } = new List<FileSetting>();
    }

    /// <summary>
    /// Payload of Get-UserDefinedKey.
    /// </summary>
    public sealed class UserDefinedKeyResponsePayload : Serialization<UserDefinedKeyResponsePayload>
    {
        [JsonProperty("Support")]
        public string Support { get; set; } = string.Empty;

        [JsonProperty("SettingList")]
        public List<SettingItem> SettingList { get; set; } = new List<SettingItem>();
    }

    /// <summary>
    /// Payload of Set-UserDefinedKey and Set-UserDefinedKeyActionChange.
    /// </summary>
    public sealed class UserDefinedKeyRequestPayload : Serialization<UserDefinedKeyRequestPayload>
    {
        [JsonProperty("SettingList")]
        public List<SettingItem> SettingList { get; set; }
    }
}
