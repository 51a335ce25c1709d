using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace SelveZo.PayloadTypes
{
    /// <summary>
    /// One name/value pair. Both are strings, so numeric values travel as text.
    /// </summary>
    public class IOControlItem : Serialization<IOControlItem>
    {
        /// <summary>
        /// name of the io item
        /// </summary>
        [JsonProperty("itemName")]
        public string ItemName { get; set; }

        /// <summary>
        /// value of the io item
        /// </summary>
        [JsonProperty("itemValue")]
        public string ItemValue { get; set; }
    }

    /// <summary>
    /// IOControlItems has no default and stays null until it is set or deserialised.
    /// </summary>
    public class IOControlResponse : Serialization<IOControlResponse>
    {
        /// <summary>
        /// ios control items
        /// </summary>
        [JsonProperty("ioControlItems")]
        public IOControlItem[] IOControlItems { get; set; }
    }
}
