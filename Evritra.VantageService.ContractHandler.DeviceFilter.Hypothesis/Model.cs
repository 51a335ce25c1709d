using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace Evritra.VantageService.ContractHandler.DeviceFilter.Hypothesis.Model
{
    /// <summary>
    /// The hypothesis groups document (signed XML): each group names its choices and the share of
    /// devices, in percent, that each gets; the rest of 100 gets no choice.
    /// </summary>
    [XmlRoot("HypothesisGroups")]
    public class HypothesisConfiguration : Serialization<HypothesisConfiguration>
    {
        [XmlElement("Group")]
        public List<HypothesisGroup> GroupList { get; set; } = new List<HypothesisGroup>();

        [XmlIgnore]
        [JsonIgnore]
        public Dictionary<string, HypothesisGroup> Groups => GroupList.ToDictionary(g => g.Name);
    }

    public class HypothesisGroup
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlElement("Choice")]
        public Choice[] Choices { get; set; } = new Choice[0];

        [XmlIgnore]
        [JsonIgnore]
        public Dictionary<string, Choice> ChoicesMap => Choices.ToDictionary(c => c.Name);
    }

    public class Choice
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Percentage")]
        public int Percentage { get; set; }
    }

    /// <summary>What the device keeps on disk: its choice per group and the configuration they came from.</summary>
    public class HypothesisModel : Serialization<HypothesisModel>
    {
        public Dictionary<string, string> Choiceses { get; set; }

        public string CurrentConfiguration { get; set; }

        public string Etag { get; set; }

        public string LastUpdateTime { get; set; }
    }
}
