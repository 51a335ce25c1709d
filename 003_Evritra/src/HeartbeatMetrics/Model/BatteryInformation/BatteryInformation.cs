/*
 * Models one battery's telemetry record for both JSON and XML output. Each typed value (a nullable
 * int or bool, an enum, or a DateTimeOffset) is hidden from both serializers and exposed through a
 * string shadow property that both serializers use instead. Reading a shadow turns an unset value
 * into null. Writing a shadow ignores blank text and otherwise converts it into the typed
 * property, so deserialization fills the typed values through the shadows. Plain string values
 * such as bar code, manufacturer, chemistry and firmware version are serialized directly. Because
 * the shadows are strings, numbers and booleans appear in JSON as quoted text, not as JSON numbers
 * or literals.
 */
using Evritra.Modern.Contracts.BatteryManagement;
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace HeartbeatMetrics.Model.BatteryInformation
{
    /// <summary>
    /// Represents the model for the BatteryInformation class
    /// </summary>
    public sealed class BatteryInformation
    {
        /// <summary>
        /// Represents the battery code number property
        /// </summary>
        [JsonProperty("barCode")]
        public string BarCodingNumber { get; set; }

        /// <summary>
        /// Represents the battery slot number property
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int? BatterySlotNumber { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("batterySlotNumber")]
        [XmlElement("BatterySlotNumber")]
        public string XmlBatterySlotNumberDoNotUse
        {
            // A null result makes XmlSerializer leave out the BatterySlotNumber element entirely,
            // while Newtonsoft.Json writes a null batterySlotNumber unless its settings ignore
            // nulls.
            get
            {
                string xmlValue = null;
                if (BatterySlotNumber.HasValue)
                {
                    // Nullable<int>.ToString returns the digits of the held value, so slot 1
                    // becomes "1". The HasValue check keeps an unset slot as null rather than the
                    // empty string that ToString returns for an empty nullable.
                    xmlValue = BatterySlotNumber.ToString();
                }

                return xmlValue;
            }

            set
            {
                // Null, empty or whitespace-only input leaves BatterySlotNumber as it was; this
                // setter never clears it back to null.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // int.Parse accepts surrounding whitespace and a leading sign, so " 2 " gives
                    // 2. "2.0" throws FormatException, and values beyond the Int32 range throw
                    // OverflowException; either exception surfaces through the deserializing call.
                    BatterySlotNumber = int.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the charge status property
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public BatteryChargeStatusType? ChargeStatus { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("chargeStatus")]
        [XmlElement("ChargeStatus")]
        public string XmlChargeStatusDoNotUse
        {
            get
            {
                string xmlValue = null;
                if (ChargeStatus.HasValue)
                {
                    // The enum is written as its underlying integer, not its member name, so the
                    // text carries whatever number the member is defined with.
                    xmlValue = ((int)ChargeStatus.Value).ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // Unlike the int shadows, unmatched text does not throw here. The loop
                    // compares the trimmed input with each member's numeric string and, if none
                    // matches, leaves ChargeStatus unchanged.
                    foreach (var chargeStatusType in (BatteryChargeStatusType[])Enum.GetValues(typeof(BatteryChargeStatusType)))
                    {
                        // The comparison is exact string equality after trimming. A number written
                        // with a leading zero or plus sign, such as "02" or "+2", therefore
                        // matches no member, even though int.Parse would read it as 2.
                        if (value.Trim().Equals(((int)chargeStatusType).ToString()))
                        {
                            ChargeStatus = chargeStatusType;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Represents the current property
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public int? Current { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("current")]
        [XmlElement("Current")]
        public string XmlCurrentDoNotUse
        {
            get
            {
                string xmlValue = null;
                if (Current.HasValue)
                {
                    // A negative Current keeps its minus sign in the text, and int.Parse in the
                    // setter reads it back, so -1500 round-trips as "-1500".
                    xmlValue = Current.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    Current = int.Parse(value);
                }
            }
        }


        /// <summary>
        /// Represents the cycle count property
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int? CycleCount { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("cycleCount")]
        [XmlElement("CycleCount")]
        public string XmlCycleCountDoNotUse
        {
            get
            {
                string xmlValue = null;
                if (CycleCount.HasValue)
                {
                    xmlValue = CycleCount.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // Text such as "350" becomes 350 and is written back as "350". Grouped digits
                    // such as "1,200" throw FormatException, because int.Parse's default style
                    // does not allow thousands separators.
                    CycleCount = int.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the first used date property
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public DateTimeOffset FirstUsedDate { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("firstUseDate")]
        [XmlElement("FirstUsedDate")]
        public string XmlFirstUsedDateDoNotUse
        {
            get
            {
                string xmlValue = null;
                // FirstUsedDate is not nullable, so DateTimeOffset.MinValue serves as the unset
                // marker. A new object starts at MinValue, so an unset date yields null and is
                // left out, and a real MinValue date can never be written.
                if (this.FirstUsedDate != DateTimeOffset.MinValue)
                {
                    // The format comes from Constants.DateFormat, so the setter's
                    // DateTimeOffset.Parse must be able to read that format back for a round trip
                    // to work.
                    xmlValue = this.FirstUsedDate.ToString(Constants.DateFormat);
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // DateTimeOffset.Parse reads the text using the current culture. Text without
                    // an offset takes the local time zone's offset, and unreadable text throws
                    // FormatException.
                    FirstUsedDate = DateTimeOffset.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the full charge capacity property
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int? FullChargeCapacity { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("fullChargeCapacity")]
        [XmlElement("FullChargeCapacity")]
        public string XmlFullChargeCapacityDoNotUse
        {
            get
            {
                string xmlValue = null;
                if (FullChargeCapacity.HasValue)
                {
                    xmlValue = FullChargeCapacity.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // FullChargeCapacity, DesignCapacity and RemainingCapacity are stored
                    // independently; nothing here checks that the remaining capacity stays within
                    // the full-charge or design capacity.
                    FullChargeCapacity = int.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the manufacture date property
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public DateTimeOffset ManufactureDate { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("manufactureDate")]
        [XmlElement("ManufactureDate")]
        public string XmlManufactureDateDoNotUse
        {
            get
            {
                string xmlValue = null;
                if (this.ManufactureDate != DateTimeOffset.MinValue)
                {
                    // The same MinValue rule as FirstUsedDate applies. An unset manufacture date
                    // produces no XML element and, under default JSON settings, a null
                    // manufactureDate.
                    xmlValue = this.ManufactureDate.ToString(Constants.DateFormat);
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    ManufactureDate = DateTimeOffset.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the manufacturer name property
        /// </summary>
        [JsonProperty("manufacturer")]
        [XmlElement("ManufactureName")]
        public string ManufactureName { get; set; }

        /// <summary>
        /// Represents the remaining capacity property
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int? RemainingCapacity { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("remainingChargeCapacity")]
        [XmlElement("RemainingCapacity")]
        public string XmlRemainingCapacityDoNotUse
        {
            // The JSON key remainingChargeCapacity differs from the XML element name
            // RemainingCapacity. In the same way, firstUseDate differs from FirstUsedDate and
            // manufacturer from ManufactureName, so renaming a property means updating each
            // attribute separately.
            get
            {
                string xmlValue = null;
                if (RemainingCapacity.HasValue)
                {
                    xmlValue = RemainingCapacity.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    RemainingCapacity = int.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the remaining percent property
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int? RemainingPercent { get; set; }

        /// <summary>
        /// Represents the life percent property
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int? LifePercent { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("remainingPercent")]
        [XmlElement("RemainingPercent")]
        public string XmlRemainingPercentDoNotUse
        {
            get
            {
                string xmlValue = null;
                // Nothing here limits the value to 0 through 100; any integer text, such as "150"
                // or "-5", is stored and written back unchanged.
                if (RemainingPercent.HasValue)
                {
                    xmlValue = RemainingPercent.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    RemainingPercent = int.Parse(value);
                }
            }
        }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("lifePercent")]
        [XmlElement("LifePercent")]
        public string XmlLifePercentDoNotUse
        {
            // This shadow reads and writes LifePercent, the typed property declared just before
            // the RemainingPercent shadow, not the property directly above it.
            get
            {
                string xmlValue = null;
                if (LifePercent.HasValue)
                {
                    xmlValue = LifePercent.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    LifePercent = int.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the remaining time property
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int? RemainingTime { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("remainingTime")]
        [XmlElement("RemainingTime")]
        public string XmlRemainingTimeDoNotUse
        {
            get
            {
                string xmlValue = null;
                if (RemainingTime.HasValue)
                {
                    xmlValue = RemainingTime.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    RemainingTime = int.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the temperature property
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int? Temperature { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("temperature")]
        [XmlElement("Temperature")]
        public string XmlTemperatureDoNotUse
        {
            get
            {
                string xmlValue = null;
                if (Temperature.HasValue)
                {
                    xmlValue = Temperature.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // No unit conversion happens here; the integer is stored and written exactly
                    // as parsed.
                    Temperature = int.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the voltage property
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int? Voltage { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("voltage")]
        [XmlElement("Voltage")]
        public string XmlVoltageDoNotUse
        {
            get
            {
                string xmlValue = null;
                if (Voltage.HasValue)
                {
                    xmlValue = Voltage.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    Voltage = int.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the wattage property
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int? Wattage { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("wattage")]
        [XmlElement("Wattage")]
        public string XmlWattageDoNotUse
        {
            get
            {
                string xmlValue = null;
                if (Wattage.HasValue)
                {
                    xmlValue = Wattage.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    Wattage = int.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the device chemistry property
        /// </summary>        
        [JsonProperty("deviceChemistry")]
        [XmlElement("DeviceChemistry")]
        public string DeviceChemistry { get; set; }

        /// <summary>
        /// Represents the design capacity property
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int? DesignCapacity { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("designCapacity")]
        [XmlElement("DesignCapacity")]
        public string XmlDesignCapacityDoNotUse
        {
            get
            {
                string xmlValue = null;
                if (DesignCapacity.HasValue)
                {
                    xmlValue = DesignCapacity.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    DesignCapacity = int.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the design voltage property
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int? DesignVoltage { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("designVoltage")]
        [XmlElement("DesignVoltage")]
        public string XmlDesignVoltageDoNotUse
        {
            get
            {
                string xmlValue = null;
                if (DesignVoltage.HasValue)
                {
                    xmlValue = DesignVoltage.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    DesignVoltage = int.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the firmware version property
        /// </summary>        
        [JsonProperty("firmwareVersion")]
        [XmlElement("FirmwareVersion")]
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Represents the battery express charging property
        /// </summary>       
        [JsonIgnore]
        [XmlIgnore]
        public bool? IsExpressCharging { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("isExpressCharging")]
        [XmlElement("IsExpressCharging")]
        public string XmlIsExpressChargingDoNotUse
        {
            get
            {
                string xmlValue = null;
                if (IsExpressCharging.HasValue)
                {
                    // bool.ToString yields "True" or "False" with a capital letter. bool.Parse in
                    // the setter ignores case and surrounding whitespace, so "true" from other
                    // sources also reads, while "1" or "yes" throws FormatException.
                    xmlValue = IsExpressCharging.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    IsExpressCharging = bool.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the battery health property
        /// </summary> 
        [JsonIgnore]
        [XmlIgnore]
        public int? BatteryHealth { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("batteryHealth")]
        [XmlElement("BatteryHealth")]
        public string XmlBatteryHealthDoNotUse
        {
            get
            {
                string xmlValue = null;
                if (BatteryHealth.HasValue)
                {
                    xmlValue = BatteryHealth.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // BatteryHealth and BatteryHealthLevel are separate integers, and neither
                    // setter derives one from the other. Only batteryHealthLevel is dropped from
                    // JSON when null.
                    BatteryHealth = int.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the AC adapter status property
        /// </summary>        
        [JsonProperty("acAdapterStatus", NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("ACAdapterStatus")]
        public string AcAdapterStatus { get; set; }

        /// <summary>
        /// Represents the AC adapter type property
        /// </summary>        
        [JsonProperty("acAdapterType", NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("ACAdapterType")]
        public string AcAdapterType { get; set; }

        /// <summary>
        /// Represents the battery Ac wattage property 
        /// </summary>        
        [JsonIgnore]
        [XmlIgnore]
        public int? AcWattage { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("acWattage", NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("ACWattage")]
        public string XmlAcWattageDoNotUse
        {
            // NullValueHandling.Ignore makes JSON omit acWattage when AcWattage is unset, and
            // acAdapterStatus and acAdapterType have the same option. Wattage, which lacks the
            // option, is written as null under default settings.
            get
            {
                string xmlValue = null;
                if (AcWattage.HasValue)
                {
                    xmlValue = AcWattage.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    AcWattage = int.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the battery evritra adapter property 
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public bool? IsEvritraAdapter { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [XmlElement("IsEvritraAdapter")]
        [JsonProperty("isEvritraAdapter")]
        public string XmlIsEvritraAdapterDoNotUse
        {
            // The attributes here are listed in a different order from the other shadows, which
            // has no effect. The same "True"/"False" output and case-insensitive parsing apply.
            get
            {
                string xmlValue = null;
                if (IsEvritraAdapter.HasValue)
                {
                    xmlValue = IsEvritraAdapter.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    IsEvritraAdapter = bool.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the battery temperory charge mode property 
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public bool? IsTemporaryChargeMode { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("isTemporaryChargeMode")]
        [XmlElement("IsTemporaryChargeMode")]
        public string XmlIsTemporaryChargeModeDoNotUse
        {
            get
            {
                string xmlValue = null;
                if (IsTemporaryChargeMode.HasValue)
                {
                    xmlValue = IsTemporaryChargeMode.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // Whitespace-only input such as " " is skipped before bool.Parse runs, so it
                    // neither throws nor resets the flag.
                    IsTemporaryChargeMode = bool.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the battery em driver installed property 
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public bool? IsEmDriverInstalled { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("isEmDriverInstalled")]
        [XmlElement("IsEmDriverInstalled")]
        public string XmlIsEmDriverInstalledDoNotUse
        {
            get
            {
                string xmlValue = null;
                if (IsEmDriverInstalled.HasValue)
                {
                    xmlValue = IsEmDriverInstalled.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    IsEmDriverInstalled = bool.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the battery support smart battery v2 property 
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public bool? IsSupportSmartBatteryV2 { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("isSupportSmartBatteryV2", NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("IsSupportSmartBatteryV2")]
        public string XmlIsSupportSmartBatteryV2DoNotUse
        {
            get
            {
                string xmlValue = null;
                if (IsSupportSmartBatteryV2.HasValue)
                {
                    // Like the health level, health tip and predicted life span, this key is
                    // dropped from JSON when unset instead of being written as null. XML output
                    // leaves out the null element in every case.
                    xmlValue = IsSupportSmartBatteryV2.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    IsSupportSmartBatteryV2 = bool.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the battery health level property 
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int? BatteryHealthLevel { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("batteryHealthLevel", NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("BatteryHealthLevel")]
        public string XmlBatteryHealthLevelDoNotUse
        {
            get
            {
                string xmlValue = null;
                if (BatteryHealthLevel.HasValue)
                {
                    xmlValue = BatteryHealthLevel.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    BatteryHealthLevel = int.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the battery health tip property 
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int? BatteryHealthTip { get; set; }
        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("batteryHealthTip", NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("BatteryHealthTip")]
        public string XmlBatteryHealthTipDoNotUse
        {
            get
            {
                string xmlValue = null;
                if (BatteryHealthTip.HasValue)
                {
                    xmlValue = BatteryHealthTip.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    BatteryHealthTip = int.Parse(value);
                }
            }
        }

        /// <summary>
        /// Represents the battery predicted life span property 
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int? PredictedLifeSpan { get; set; }

        /// <summary>
        /// For datalake REST API format
        /// </summary>        
        [JsonProperty("predictedLifeSpan", NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("PredictedLifeSpan")]
        public string XmlPredictedLifeSpanDoNotUse
        {
            get
            {
                string xmlValue = null;
                if (PredictedLifeSpan.HasValue)
                {
                    // Every shadow in this class returns null when its value is unset and ignores
                    // blank input. A new typed value therefore needs its own ignored property plus
                    // a matching string shadow that follows this pattern.
                    xmlValue = PredictedLifeSpan.ToString();
                }

                return xmlValue;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    PredictedLifeSpan = int.Parse(value);
                }
            }
        }
    }
}
