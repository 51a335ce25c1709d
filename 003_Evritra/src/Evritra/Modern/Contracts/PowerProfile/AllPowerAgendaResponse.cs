/*
 * Holds the power agenda list, written as "powerAgendaList" in JSON and as a PowerAgendaList
 * element of PowerAgenda items in XML.
 */
namespace Evritra.Modern.Contracts.PowerProfile
{
    using Newtonsoft.Json;
    using System.Xml.Serialization;

    public sealed class AllPowerAgendaResponse
    {
        #region XML
        [JsonProperty("powerAgendaList")]
        [XmlArray("PowerAgendaList")]
        [XmlArrayItem("PowerAgenda", typeof(PowerAgenda))]
        public PowerAgenda[] AllPowerAgendas { get; set; }
        #endregion XML
    }
}
