/*
 * Request body for display settings, with the same two JSON properties as the response: a flat
 * setting list and a list of modes.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Evritra.Modern.Contracts.OLED
{
    public class DisplaySettingsRequest
    {
        [JsonProperty(DisplaySettingXMLConstant.tagSettingList)]
        public SettingList List { get; set; }

        [JsonProperty(DisplaySettingXMLConstant.tagModeList)]
        public DisplayModeList ModeList { get; set; }
    }
}
