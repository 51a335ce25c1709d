/*
 * Gives config entries an optional JsonLogic filter evaluated against device filter data. The
 * Filter string backs two views of the same text: a "filter" JSON token and a CDATA "Filter" XML
 * element. Applicable runs the text through one shared LogicProcessor.
 */
using System.Xml;
using System.Xml.Serialization;
using GarneVel.ConfigService.ConfigService.Algorithm;
using Evritra.VantageService.Utilities.Jsonlogic;
using Evritra.VantageService.Utilities.Jsonlogic.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarneVel.ConfigService.ConfigService.Entity
{
    public class FilterAble
    {
        /// <summary>
        /// True only when both the entry's own filter and the optional extra filter pass; blank
        /// filters count as passing.
        /// </summary>
        public bool Applicable(DefaultFilterDataDict dataSource, string extraFilter = null)
        {
            return EvaluateFilter(dataSource, Filter) && EvaluateFilter(dataSource, extraFilter);
        }

        private static readonly LogicProcessor Processor = new LogicProcessor();
        [JsonIgnore]
        [XmlIgnore] public string Filter { get; set; }

        [JsonProperty("filter")]
        [XmlIgnore]
        public JToken JFilter
        {
            // Parses on every read, so invalid filter text throws here.
            get => string.IsNullOrWhiteSpace(Filter)
                ? null
                : JToken.Parse(Filter);
            set => Filter = value?.ToString(Newtonsoft.Json.Formatting.Indented);
        }

        [JsonIgnore]
        [XmlElement("Filter")]
        public XmlCDataSection FilterXmlCData
        {
            get => Filter == null ? null : new XmlDocument().CreateCDataSection(Filter);
            set => Filter = value?.Value;
        }

        private bool EvaluateFilter(DefaultFilterDataDict dataSource, string filter)
        {
            if (string.IsNullOrWhiteSpace(filter))
            {
                return true;
            }

            // Any parse or evaluation error counts as not applicable.
            try
            {
                return Processor.Evaluate(JToken.Parse(filter), dataSource).IsTruthy();
            }
            catch
            {
                return false;
            }
        }
    }
}
