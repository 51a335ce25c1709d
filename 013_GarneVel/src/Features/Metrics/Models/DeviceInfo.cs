/*
 * JSON model for the device block of a payload, mapping each property to a short d_ key. Every
 * field is Required.Always, so Newtonsoft rejects a null in any of them. TransmissionDate is a
 * plain string, so whoever fills it must format the time first.
 */
using System;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace Features.Metrics.Models
{
    class DeviceInfo
    {
        [JsonProperty(PropertyName = "d_os", Required = Required.Always)]
        public string OperatingSystem { get; set; }

        [JsonProperty(PropertyName = "d_osver", Required = Required.Always)]
        public string OSVersion { get; set; }

        [JsonProperty(PropertyName = "d_lang", Required = Required.Always)]
        public string Language { get; set; }

        [JsonProperty(PropertyName = "d_geo", Required = Required.Always)]
        public string Geography { get; set; }

        [JsonProperty(PropertyName = "d_brand", Required = Required.Always)]
        public string Brand { get; set; }

        [JsonProperty(PropertyName = "d_subbrand", Required = Required.Always)]
        public string SubBrand { get; set; }

        [JsonProperty(PropertyName = "d_fam", Required = Required.Always)]
        public string Family { get; set; }

        [JsonProperty(PropertyName = "d_mtm", Required = Required.Always)]
        public string MTM { get; set; }

        [JsonProperty(PropertyName = "d_id", Required = Required.Always)]
        public string DeviceID { get; set; }

        [JsonProperty(PropertyName = "d_time", Required = Required.Always)]
        public string TransmissionDate { get; set; }
    }
}
