using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.BatteryManagement
{
    /// <summary>
    /// Battery status.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public sealed class BatteryStatus
    {
        /// <summary>
        /// Gets or sets a value indicating the physical slot number of battery.
        /// </summary>
        /// <value>Provides the physical slot number of battery.</value>
        [XmlAttribute("Slot")]
        [JsonProperty("slot")]
        public int Slot
        {
            // Slot is the only field serialized directly as an XML attribute and JSON property;
            // every other reading travels as a Setting entry built by XmlSettingListDoNotUse.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the slot number of the battery.
        /// </summary>
        /// <value>provides the slot number of the battery.</value>
        [XmlIgnore]
        [JsonIgnore]

        public int? BatterySlotNumber
        {
            // Null means the reading is absent; the getter then emits no Setting entry for it, and
            // the setter leaves it null when the key is missing or unparsable.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the charge status of the battery.
        /// </summary>
        /// <value>Provides the charge status of the battery.</value>
        [XmlIgnore]
        [JsonIgnore]

        public BatteryChargeStatusType? BatteryChargeStatus
        {
            // Sent as a name string rather than a number, so the text form of
            // BatteryChargeStatusType is part of the exchange format.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating the remaining capacity of the battery in percent.
        /// </summary>
        /// <value>Provides the remaining capacity in percent.</value>
        [XmlIgnore]
        [JsonIgnore]
        public int? RemainingPercentage
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating the estimated remaining time in minutes
        ///it may take until the battery is full or emptied.
        /// </summary>
        /// <value>Provides the estimated remaining
        ///charge time in minutes for a battery. </value>
        [XmlIgnore]
        [JsonIgnore]
        public int? RemainingTimeinMins
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the health of the battery.
        /// </summary>
        /// <value>Provides the health of
        /// the battery.</value>
        [XmlIgnore]
        [JsonIgnore]
        public BatteryHealthStatusType? BatteryHealthStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating the remaining capacity of the battery in milli Watt Hours.
        /// </summary>
        /// <value>Provides the remaining capacity of the battery.</value>
        [XmlIgnore]
        [JsonIgnore]
        public int? RemainingCapacityinmWh
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating the estimated time in minutes until full charge.
        /// </summary>
        /// <value>Provides the estimated charge completion
        /// time in minutes. </value>
        [XmlIgnore]
        [JsonIgnore]
        public int? ChargeCompletionTimeinMins
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating the last measured full charge capacity in milli Watt Hours.
        /// </summary>
        /// <value>Provides the last measured
        /// full charge capacity. </value>
        [XmlIgnore]
        [JsonIgnore]
        public int? FullChargeCapacityinmWh
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating the terminal voltage of the battery in milli Volts.
        /// </summary>
        /// <value>Provides the terminal voltage of the battery</value>
        [XmlIgnore]
        [JsonIgnore]
        public int? VoltageinmV
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating the current battery discharge rate in milli Watts.
        /// </summary>
        /// <value>provides the current battery discharge rate.</value>
        [XmlIgnore]
        [JsonIgnore]
        public int? WattageinW
        {
            // Despite the W suffix, the value is passed through unchanged; no unit conversion
            // happens in this class.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating the battery pack temperature in degree celsius.
        /// </summary>
        /// <value>Provides the battery pack
        /// temperature in degree celsius. </value>
        [XmlIgnore]
        [JsonIgnore]
        public int? TemperatureinDegreeC
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating the battery current rate in milli amperes.
        /// </summary>
        /// <value>Provides the  battery current rate.</value>
        [XmlIgnore]
        [JsonIgnore]
        public int? CurrentinmA
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating the number of battery cycles performed.
        /// </summary>
        /// <value>Provides the number of battery cycles.</value>
        [XmlIgnore]
        [JsonIgnore]
        public int? CycleCount
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a collection of Setting objects containing key value pairs for fields of the status.
        /// </summary>
        /// <value>provides the Xml setting entries.  </value>
        [JsonProperty("setting")]
        [XmlElement("Setting")]
        public Setting[] XmlSettingListDoNotUse
        {
            // Builds a fresh array on every read, so changes made to the returned entries are not
            // written back to the properties.
            get
            {
                List<Setting> settingList = new List<Setting>();

                // Only readings with a value produce an entry; an object with every reading null
                // serializes to an empty Setting list.
                if (this.BatterySlotNumber.HasValue)
                {
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyBatterySlotNumber,
                        Value = this.BatterySlotNumber.ToString(),
                    });
                }

                if (this.BatteryChargeStatus.HasValue)
                {
                    // Translate enum to public value using the XmlEnumAttribute
                    XmlEnumAttribute xmlEnumAttribute = typeof(BatteryChargeStatusType).GetCustomAttribute<XmlEnumAttribute>();
                    // The attribute is looked up on the enum type, not on the member, so a
                    // type-level XmlEnum name would be used for every value; with none, the member
                    // name from ToString is sent.
                    string value = xmlEnumAttribute == null ? this.BatteryChargeStatus.ToString() : xmlEnumAttribute.Name;

                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyBatteryChargeStatus,
                        // Send only string representation from the enum - send its public name
                        Value = value
                    });
                }

                if (this.RemainingPercentage.HasValue)
                {
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyRemainingPercentage,
                        Value = this.RemainingPercentage.ToString(),
                    });
                }

                if (this.RemainingTimeinMins.HasValue)
                {
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyRemainingTimeinMins,
                        Value = this.RemainingTimeinMins.ToString(),
                    });
                }


                if (this.BatteryHealthStatus.HasValue)
                {
                   
                    XmlEnumAttribute xmlEnumAttribute = typeof(BatteryHealthStatusType).GetCustomAttribute<XmlEnumAttribute>();
                    string value = xmlEnumAttribute == null ?this.BatteryHealthStatus.ToString():xmlEnumAttribute.Name;

                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyBatteryHealthStatus,
                        // Send only string representation from the enum - send its public name
                        Value = value,
                    });
                }

                if (this.RemainingCapacityinmWh.HasValue)
                {
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyRemainingCapacityinmWh,
                        Value = this.RemainingCapacityinmWh.ToString()
                    });
                }

                if (this.ChargeCompletionTimeinMins.HasValue)
                {
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyChargeCompletionTimeinMins,
                        Value = this.ChargeCompletionTimeinMins.ToString()
                    });
                }

                if (this.FullChargeCapacityinmWh.HasValue)
                {
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyFullChargeCapacityinmWh,
                        Value = this.FullChargeCapacityinmWh.ToString()
                    });
                }

                if (this.VoltageinmV.HasValue)
                {
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyVoltageinmV,
                        Value = this.VoltageinmV.ToString()
                    });
                }

                if (this.WattageinW.HasValue)
                {
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyWattageinW,
                        Value = this.WattageinW.ToString()
                    });
                }

                if (this.TemperatureinDegreeC.HasValue)
                {
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyTemperatureinDegreeC,
                        Value = this.TemperatureinDegreeC.ToString()
                    });
                }

                if (this.CurrentinmA.HasValue)
                {
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyCurrentinmA,
                        Value = this.CurrentinmA.ToString()
                    });
                }

                if (this.CycleCount.HasValue)
                {
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyCycleCount,
                        Value = this.CycleCount.ToString()
                    });
                }
                

                return settingList.ToArray();
            }

            // The serializers call this setter when reading XML or JSON; every property is reset
            // first, so a key missing from the input clears the earlier value.
            set
            {
                // Reinitialize all the values
                this.BatterySlotNumber = default(int?);
                // With duplicate keys, only the first matching entry is used.
                Setting setting = value.FirstOrDefault(s => (s.Key == ContractConstants.Get.KeyBatterySlotNumber));
                int number;
                // Non-numeric text or a value outside the int range fails TryParse and leaves the
                // property null without raising an error.
                if (setting != null && int.TryParse(setting.Value, out number))
                {
                    this.BatterySlotNumber = number;
                }

                this.BatteryChargeStatus = default(BatteryChargeStatusType?);
                setting = value.FirstOrDefault(s => (s.Key == ContractConstants.Get.KeyBatteryChargeStatus));
                if (setting != null)
                {
                    // The enum name is matched by comparing the trimmed value against every
                    // member; the match is case-sensitive, and with no match the status stays
                    // null.
                    foreach (BatteryChargeStatusType mode in
                         Enum.GetValues(typeof(BatteryChargeStatusType)))
                    {
                        XmlEnumAttribute xmlEnumAttribute = typeof(BatteryChargeStatusType).GetCustomAttribute<XmlEnumAttribute>();
                        string value1 = xmlEnumAttribute == null ? mode.ToString() : xmlEnumAttribute.Name;

                        // Uses the same name rule as the getter, so values written by the getter
                        // read back as the same members.
                        if (setting.Value.Trim().Equals(value1))
                        {
                            this.BatteryChargeStatus = mode;
                            break;
                        }
                    }
                }

                this.RemainingPercentage = default(int?);
                setting = value.FirstOrDefault(s => (s.Key == ContractConstants.Get.KeyRemainingPercentage));
                if (setting != null && int.TryParse(setting.Value, out number))
                {
                    this.RemainingPercentage = number;
                }

                this.RemainingTimeinMins = default(int?);
                setting = value.FirstOrDefault(s => (s.Key == ContractConstants.Get.KeyRemainingTimeinMins));
                if (setting != null && int.TryParse(setting.Value, out number))
                {
                    this.RemainingTimeinMins = number;
                }
                // Health is decoded the same way as charge status: trimmed, case-sensitive match
                // on the member name, null when nothing matches.
                this.BatteryHealthStatus = default(BatteryHealthStatusType?);
                setting = value.FirstOrDefault(s => (s.Key == ContractConstants.Get.KeyBatteryHealthStatus));

                if (setting != null)
                {
                    foreach (BatteryHealthStatusType mode in
                         Enum.GetValues(typeof(BatteryHealthStatusType)))
                    {
                        XmlEnumAttribute xmlEnumAttribute = typeof(BatteryHealthStatusType).GetCustomAttribute<XmlEnumAttribute>();
                        string value1 = xmlEnumAttribute == null ? mode.ToString() : xmlEnumAttribute.Name;

                        if (setting.Value.Trim().Equals(value1))
                        {
                            this.BatteryHealthStatus = mode;
                            break;
                        }
                    }
                }

                this.RemainingCapacityinmWh = default(int?);
                setting = value.FirstOrDefault(s => (s.Key == ContractConstants.Get.KeyRemainingCapacityinmWh));
                if (setting != null && int.TryParse(setting.Value, out number))
                {
                    this.RemainingCapacityinmWh = number;
                }

                this.ChargeCompletionTimeinMins = default(int?);
                setting = value.FirstOrDefault(s => (s.Key == ContractConstants.Get.KeyChargeCompletionTimeinMins));
                if (setting != null && int.TryParse(setting.Value, out number))
                {
                    this.ChargeCompletionTimeinMins = number;
                }

                this.FullChargeCapacityinmWh = default(int?);
                setting = value.FirstOrDefault(s => (s.Key == ContractConstants.Get.KeyFullChargeCapacityinmWh));
                if (setting != null && int.TryParse(setting.Value, out number))
                {
                    this.FullChargeCapacityinmWh = number;
                }

                this.VoltageinmV = default(int?);
                setting = value.FirstOrDefault(s => (s.Key == ContractConstants.Get.KeyVoltageinmV));
                if (setting != null && int.TryParse(setting.Value, out number))
                {
                    this.VoltageinmV = number;
                }

                this.WattageinW = default(int?);
                setting = value.FirstOrDefault(s => (s.Key == ContractConstants.Get.KeyWattageinW));
                if (setting != null && int.TryParse(setting.Value, out number))
                {
                    this.WattageinW = number;
                }

                this.TemperatureinDegreeC = default(int?);
                setting = value.FirstOrDefault(s => (s.Key == ContractConstants.Get.KeyTemperatureinDegreeC));
                if (setting != null && int.TryParse(setting.Value, out number))
                {
                    this.TemperatureinDegreeC = number;
                }

                this.CurrentinmA = default(int?);
                setting = value.FirstOrDefault(s => (s.Key == ContractConstants.Get.KeyCurrentinmA));
                if (setting != null && int.TryParse(setting.Value, out number))
                {
                    this.CurrentinmA = number;
                }

                this.CycleCount = default(int?);
                setting = value.FirstOrDefault(s => (s.Key == ContractConstants.Get.KeyCycleCount));
                if (setting != null && int.TryParse(setting.Value, out number))
                {
                    this.CycleCount = number;
                }
            }
        }
    }
}
