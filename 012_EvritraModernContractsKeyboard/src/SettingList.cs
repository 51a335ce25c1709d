/*
 * Holds the settings of a request or response; the constructor starts Items as an empty list, and
 * XML writes each entry as a Setting element while JSON uses "setting".
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Xml.Serialization;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.Keyboard
{
    /// <remarks/>
    [XmlType(AnonymousType = true)]
    public sealed class SettingList
    {
        public SettingList()
        {
            Items = new List<Setting>();
        }

        /// <remarks/>
        [XmlElement("Setting", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
        [JsonProperty(PropertyName = "setting")]
        public List<Setting> Items { get; set; }
    }
}
