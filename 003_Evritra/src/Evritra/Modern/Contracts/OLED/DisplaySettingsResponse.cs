/*
 * Display-settings reply and its nested types: a flat SettingList of Settings, and a
 * DisplayModeList whose Modes each hold their own Settings. Every list class creates an empty
 * Items list in its constructor, so code that builds these objects can add entries without a null
 * check.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.OLED
{
    public class DisplaySettingsResponse
    {
        [JsonProperty(DisplaySettingXMLConstant.tagSettingList)]
        public SettingList List { get; set; }

        [JsonProperty(DisplaySettingXMLConstant.tagModeList)]
        public DisplayModeList ModeList { get; set; }
    }

    /// <summary>
    /// Wrapper with one Items list, which puts the Settings one level below the "SettingList"
    /// property.
    /// </summary>
    public sealed class SettingList
    {
        public SettingList()
        {
            Items = new List<Setting>();
        }

        public List<Setting> Items { get; set; }
    }

    public sealed class DisplayModeList
    {
        public DisplayModeList()
        {
            Items = new List<Mode>();
        }
        public List<Mode> Items { get; set; }
    }

    /// <summary>
    /// One display mode, holding its own Settings rather than pointing into the flat SettingList.
    /// </summary>
    public sealed class Mode
    {
        public Mode()
        {
            Items = new List<Setting>();
        }

        public List<Setting> Items { get; set; }
    }



    public sealed class Setting
    {
        /// <summary>
        /// Key, value, errorCode, timer and trigger start as empty strings, so unset fields read as
        /// "" instead of null; enabled is not set here and starts null.
        /// </summary>
        public Setting()
        {
            key = string.Empty;
            value = string.Empty;
            errorCode = string.Empty;
            timer = string.Empty;
            trigger = string.Empty;
        }

        public string key { get; set; }
        public string value { get; set; }
        public string enabled { get; set; }
        public string timer { get; set; }
        public string trigger { get; set; }
        public string errorCode { get; set; }
    }
}
