using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Log = Evritra.VantageService.Utilities.LogUtil.Log;

namespace Evritra.Modern.Contracts.Power
{
    /// <summary>
    /// Response bag; ItsMode and ACAdapterMode are always sent, while the custom settings are sent
    /// only when set.
    /// </summary>
    [XmlRoot("PowerSettingsResponse", Namespace="")]
    public sealed class PowerSettingsResponse : Serialization<PowerSettingsResponse>
    {
        /// <summary>
        /// Current ITS mode. 
        /// This property  will be ignored during serialization. Use XmlSettingListDoNotUse to get Setting in the form of Setting[]
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public ItsModeType ItsMode { get; set; }

        /// <summary>
        /// Current ACAdapterMode property.
        /// This property will be ignored during serialization. Use XmlSettingListDoNotUse to get Setting in the form of Setting[]
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public AcAdapterMode ACAdapterMode { get; set; }

        /// <summary>
        /// Supported ITS modes.
        /// This property will be ignored during serialization. Use XmlSettingListDoNotUse to get Setting in the form of Setting[]
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public ItsModeType SupportedITSMode { get; set; } //Supported ITS modes. Represents CapabilityType pair as settings

        /// <summary>
        /// Current UISupportGeekMode value.
        /// This property will be ignored during serialization. Use XmlSettingListDoNotUse to get Setting in the form of Setting[]
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public bool? UISupportGeekMode { get; set; } //custom value

        /// <summary>
        /// Current IsAutoTransitionEnabled value.
        /// This property will be ignored during serialization. Use XmlSettingListDoNotUse to get Setting in the form of Setting[]
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public bool? IsAutoTransitionEnabled { get; set; } //custom value

        /// <summary>
        /// Used by Get-ITSModeOnSystemChange command. This property specifies the response time interval.
        /// This property will be ignored during serialization. Use XmlSettingListDoNotUse to get Settings in the form of Setting[].
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public TimeSpan? ResponseDuration { get; set; }

        /// <summary>
        /// Settings List supported by Power.
        /// This property is public to be used by the Serializer and is not to be used by Consumer modules.
        /// </summary>
        [JsonProperty("settingList")]
        [XmlArray("SettingList")]
        [XmlArrayItem("Setting", typeof(Setting))]
        public Setting[] XmlSettingListDoNotUse
        {
            // Order is ITS mode, AC adapter mode, one supported-mode pair per ItsModeType member,
            // then the optional settings.
            get
            {
                List<Setting> settingElements = new List<Setting>();
                try
                {
                    // ITS Mode
                    Setting setting1 = new Setting();
                    setting1.Key = ContractConstants.Get.KeyItsMode;
                    // ItsMode is not nullable, so this pair is always emitted, even for the enum's
                    // default value.
                    var xmlNameAttribute = typeof(ItsModeType).GetMember(ItsMode.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>();
                    var name = xmlNameAttribute == null ? ItsMode.ToString() : xmlNameAttribute.Name;
                    setting1.Value = name;
                    settingElements.Add(setting1);

                    // AC Adapter Mode
                    Setting setting2 = new Setting();
                    setting2.Key = ContractConstants.Get.KeyAcAdapterMode;
                    // AC adapter mode is sent as its integer value, not its name; the setter
                    // matches on the same integer text.
                    setting2.Value = ((int)ACAdapterMode).ToString();
                    settingElements.Add(setting2);

                    // Supported ITS modes, one setting per mode
                    foreach (var item in Enum.GetValues(typeof(ItsModeType)))
                    {
                        // Get xml enum pair from ItsModeType enum entry
                        var xmlNameAttribute1 = typeof(ItsModeType).GetMember(item.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>();
                        // Key is the supported-mode prefix, a hyphen and the mode's XML name,
                        // giving names like "Supported-ITSMode-" followed by that name.
                        var name1 = xmlNameAttribute1 == null ? item.ToString() : xmlNameAttribute1.Name;
                        //Each flag has to be checked
                        settingElements.Add(new Setting() { Key = $"{ContractConstants.Get.KeySupportedItsMode}-{name1}", Value = ((SupportedITSMode & (ItsModeType)item) != default(ItsModeType)) ? bool.TrueString : bool.FalseString });
                    }

                    // Optional custom settings
                    if (UISupportGeekMode != null)
                    {
                        settingElements.Add(new Setting() { Key = ContractConstants.Get.KeyUISupportGeekMode, Value = UISupportGeekMode.ToString() });
                    }
                    if (IsAutoTransitionEnabled != null)
                    {
                        settingElements.Add(new Setting() { Key = ContractConstants.Get.KeyIsAutoTransitionEnabled, Value = IsAutoTransitionEnabled.ToString() });
                    }
                    if (ResponseDuration != null)
                    {
                        settingElements.Add(new Setting() { Key = ContractConstants.Get.KeyResponseDuration, Value = ResponseDuration.ToString() });
                    }
                }
                catch (Exception exception)
                {
                    // Failures are reported through Log.Assert and whatever was built before the
                    // error is still returned.
                    Log.Assert(false, exception.ToString());
                }
                return settingElements.ToArray();
            }
            //If the serializer gets an invalid value , we set it to default. Contract Provider must validate settings bag and throw appropriate errors.
            set
            {
                // Unlike the request, ItsMode and ACAdapterMode are not reset first; a missing or
                // unknown value keeps the current value.
                try
                {
                    // Get ITS Mode
                    Setting setting1 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyItsMode);
                    // The supported-mode pairs are not read back here, so SupportedITSMode does
                    // not survive a round trip.
                    if (setting1 != null)
                    {
                        // Find matching ItsModeType for xml setting value
                        foreach (var Item in Enum.GetValues(typeof(ItsModeType)))
                        {
                            var xmlNameAttribute = typeof(ItsModeType).GetMember(Item.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>();
                            var name = xmlNameAttribute == null ? Item.ToString() : xmlNameAttribute.Name;
                            // Trimmed, case-sensitive match against XML names; an unmatched value
                            // is ignored.
                            if (setting1.Value.Trim().Equals(name))
                            {
                                ItsMode = (ItsModeType)Item;
                                break;
                            }
                        }
                    }

                    // Get AC Adapter Mode
                    Setting setting2 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyAcAdapterMode);
                    if (setting2 != null)
                    {
                        // Find matching AcAdapterMode for xml setting value
                        foreach (var Item in Enum.GetValues(typeof(AcAdapterMode)))
                        {
                            // Only exact integer text of a defined member is accepted; for example
                            // " 2 " matches after trimming, but "02" does not.
                            if (setting2.Value.Trim().Equals(((int)Item).ToString()))
                            {
                                ACAdapterMode = (AcAdapterMode)Item;
                                break;
                            }
                        }
                    }

                    // Optional custom settings

                    UISupportGeekMode = null;
                    Setting setting3 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyUISupportGeekMode);
                    if (setting3 != null)
                    {
                        bool temp_UISupportGeekMode;
                        if (bool.TryParse(setting3.Value, out temp_UISupportGeekMode))
                        {
                            UISupportGeekMode = temp_UISupportGeekMode;
                        }
                    }

                    IsAutoTransitionEnabled = null;
                    Setting setting4 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyIsAutoTransitionEnabled);
                    if (setting4 != null)
                    {
                        bool temp_IsAutoTransitionEnabled;
                        if (bool.TryParse(setting4.Value, out temp_IsAutoTransitionEnabled))
                        {
                            IsAutoTransitionEnabled = temp_IsAutoTransitionEnabled;
                        }
                    }

                    //Check for ResponseDuration
                    ResponseDuration = null;
                    Setting setting5 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyResponseDuration);
                    if (setting5 != null)
                    {
                        TimeSpan temp_ResponseDuration;
                        if (TimeSpan.TryParse(setting5.Value, out temp_ResponseDuration))
                        {
                            ResponseDuration = temp_ResponseDuration;
                        }
                    }
                }
                catch (Exception exception)
                {
                    // A null list or reflection error lands here; properties already assigned keep
                    // their new values.
                    Log.Assert(false, exception.ToString());
                }
            }
        }
    }
}
