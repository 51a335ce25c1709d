using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.Power
{
    /// <summary>
    /// Carries the supported capabilities as a flags value; on the wire it is only the list of
    /// enabled capability names.
    /// </summary>
    [XmlRoot("CapabilityResponse", Namespace = null)]
    public sealed class CapabilityResponse : Serialization<CapabilityResponse>
    {
        /// <summary>
        /// Capability List supported by Power. Capabilities.
        /// This property will be ignored during serialization. Use XmlCapabilityListDoNotUse to get Capabilities in the form of Capability[]
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public CapabilityType Capabilities { get; set; }

        /// <summary>
        /// CapabilityList supported by Power.
        /// This property is public to be used by the Serializer and is not to be used by Consumer modules. Use "Capabilities" instead.
        /// </summary>
        [JsonProperty("capabilityList")]
        [XmlArray("CapabilityList")]
        [XmlArrayItem("Capability", typeof(Capability))]
        public Capability[] XmlCapabilityListDoNotUse
        {
            // Emits one pair per set flag, with the value "true", and leaves unset flags out, so
            // the list holds enabled capabilities only.
            get
            {
                List<Capability> capabilities = new List<Capability>();
                // Any reflection failure is swallowed and whatever was collected so far is
                // returned, so a partial list is possible.
                try
                {
                    foreach (var item in Enum.GetValues(typeof(CapabilityType)))
                    {
                        //Each flag has to be checked
                        if ((Capabilities & (CapabilityType)item) != default(CapabilityType))
                        {
                            // Get xml enum pair from CapabilityType enum entry
                            var xmlNameAttribute = typeof(CapabilityType).GetMember(item.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>();
                            // The XmlEnum name wins over the member name, so the key on the wire
                            // matches what XML serialization would write for that member.
                            var name = xmlNameAttribute == null ? item.ToString() : xmlNameAttribute.Name;
                            // The value is always lowercase "true"; the setter compares
                            // case-insensitively, so either case round-trips.
                            capabilities.Add(new Capability() { Key = name.ToString(), Value = bool.TrueString.ToLower() });
                        }
                    }
                }
                catch (Exception)
                {
                }
                return capabilities.ToArray();
            }
            // Rebuilds the flags from scratch, so pairs absent from the list mean the capability
            // is off.
            set
            {
                if (value == null)
                {
                    // Null is rejected here, unlike the settings setters, which tolerate it
                    // through the catch block.
                    throw new ArgumentNullException("XmlCapabilityListDoNotUse");
                }

                try
                {
                    // An empty list means no capabilities.
                    if (value.Any() == false)
                    {
                        Capabilities = CapabilityType.None;
                    }
                    else
                    {
                        Capabilities = CapabilityType.None; // Initialize to default(no capabilities)
                        Array ItemNames = Enum.GetValues(typeof(CapabilityType));
                        foreach (var capability in value)
                        {
                            // Keys are matched case-sensitively against the XmlEnum name or member
                            // name; an unknown key is ignored.
                            foreach (var Item in ItemNames) // Find matching CapabilityType for xml capability value
                            {
                                // Get xml enum pair from CapabilityType enum entry
                                var xmlNameAttribute = typeof(CapabilityType).GetMember(Item.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>();
                                var name = xmlNameAttribute == null ? Item.ToString() : xmlNameAttribute.Name;
                                if (capability.Key == name)
                                {
                                    // "true" sets the flag and "false" clears it, so with
                                    // duplicate keys the last pair decides; any other value leaves
                                    // the flag unchanged.
                                    if (capability.Value.Equals(bool.TrueString, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        Capabilities |= (CapabilityType)Item;
                                        break;
                                    }
                                    else if (capability.Value.Equals(bool.FalseString, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        Capabilities &= ~(CapabilityType)Item;
                                        break;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
