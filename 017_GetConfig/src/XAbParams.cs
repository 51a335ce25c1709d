/*
 * Carries the device and app fields that OnlineConfiger fills from ConfigOptions and sends, via
 * ToJson, as the X-Ab-Params request header; each JsonProperty sets the short JSON key in place of
 * the property name.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

using System;

namespace GetConfig
{
    public class XAbParams : Serialization<XAbParams>
    {
        /// <summary>
        /// Filled from ConfigOptions.Uuid, which creates and stores a new value on first read when
        /// none is saved.
        /// </summary>
        [JsonProperty("u_uid")]
        public string Uuid { get; set; }
        [JsonProperty("d_id")]
        public string DeviceId { get; set; }
        [JsonProperty("d_geo")]
        public string Geo { get; set; }
        [JsonProperty("d_lang")]
        public string Locale { get; set; }
        [JsonProperty("a_name")]
        public string Name { get; set; }
        [JsonProperty("a_ver")]
        public string Version { get; set; }
        [JsonProperty("a_category")]
        public string Category { get; set; }
    }
}
