/*
 * Converts a flags-enum set of power capabilities to and from a JSON "capabilityList" of key/value
 * string pairs. Code works with Capabilities, which JSON ignores. The list property builds an
 * array from it when read and rebuilds it when assigned, so Json.NET's serializing and
 * deserializing both go through that property.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace HeartbeatMetrics.Model.Power
{
    [ExcludeFromCodeCoverage]
    public sealed class Capability
    {
        public Capability()
        {
            Key = string.Empty;
            Value = string.Empty;
        }

        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public sealed class CapabilityResponse
    {
        [JsonIgnore]
        public CapabilityType Capabilities { get; set; }

        [JsonProperty("capabilityList")]
        public Capability[] XmlCapabilityListDoNotUse
        {
            get
            {
                List<Capability> capabilityList = new List<Capability>();
                // Each enum member is tested, so every member whose bits overlap Capabilities
                // yields one entry with value "true"; cleared members are left out and never
                // written as "false".
                foreach (var item in Enum.GetValues(typeof(CapabilityType)))
                {
                    if ((Capabilities & (CapabilityType)item) != CapabilityType.None)
                    {
                        var xmlEnumAttribute = typeof(CapabilityType).GetCustomAttribute<XmlEnumAttribute>();
                        // The key is the Name of an XmlEnumAttribute on the CapabilityType type
                        // itself when one is present, otherwise the member's name.
                        string key = xmlEnumAttribute == null ? item.ToString() : xmlEnumAttribute.Name;
                        capabilityList.Add(new Capability() { Key = key.ToString(), Value = Boolean.TrueString.ToLower() });
                    }
                }

                return capabilityList.ToArray();
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(XmlCapabilityListDoNotUse));
                }

                if (value.Count() <= 0)
                {
                    Capabilities = CapabilityType.None;
                    return;
                }

                // Flags are rebuilt from None and entries apply in order, so a list holding the
                // same key first as "true" and then as "false" ends with that member cleared.
                Capabilities = CapabilityType.None;
                var typeValues = Enum.GetValues(typeof(CapabilityType));

                foreach (Capability item in value)
                {
                    foreach (var type in typeValues)
                    {
                        var xmlEnumAttribute = typeof(CapabilityType).GetCustomAttribute<XmlEnumAttribute>();
                        string key = xmlEnumAttribute == null ? type.ToString() : xmlEnumAttribute.Name;
                        // Keys match exactly and case-sensitively; an entry that matches no member
                        // is ignored.
                        if (item.Key == key)
                        {
                            // Only the lower-case strings "true" and "false" act; a value such as
                            // "True" leaves the flags unchanged.
                            if (item.Value == Boolean.TrueString.ToLower())
                            {
                                Capabilities |= (CapabilityType)type;
                            }
                            else if (item.Value == Boolean.FalseString.ToLower())
                            {
                                Capabilities &= ~((CapabilityType)type);
                            };

                            break;
                        }
                    }
                }
            }
        }
    }
}
