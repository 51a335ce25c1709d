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
    /// Request bag for settings; each nullable property is sent only when it has a value, so the
    /// receiver can tell "not requested" from a false or zero.
    /// </summary>
    [XmlRoot("PowerSettingsRequest", Namespace = null)]
    public sealed class PowerSettingsRequest : Serialization<PowerSettingsRequest>
    {
        /// <summary>
        /// ITS mode that should be applied.
        /// This property will be ignored during serialization. Use XmlSettingListDoNotUse to get Settings in the form of Setting[].
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public ItsModeType? ItsMode { get; set; }

        /// <summary>
        /// Current UISupportGeekMode value.
        /// This property will be ignored during serialization. Use XmlSettingListDoNotUse to get Settings in the form of Setting[].
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public bool? UISupportGeekMode { get; set; } //custom value

        /// <summary>
        /// Current IsAutoTransitionEnabled value.
        /// This property will be ignored during serialization. Use XmlSettingListDoNotUse to get Settings in the form of Setting[].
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
            // Builds pairs in a fixed order: ITS mode, UISupportGeekMode, IsAutoTransitionEnabled,
            // then ResponseDuration. Null properties produce no pair.
            get
            {
                List<Setting> settingElements = new List<Setting>();
                try
                {
                    if (ItsMode != null)
                    {
                        Setting setting1 = new Setting();
                        setting1.Key = ContractConstants.Get.KeyItsMode;
                        // ToString on the nullable gives the enum member name, which is looked up
                        // to find an XmlEnum name; a combined or undefined value finds no member
                        // and falls back to its ToString text.
                        var xmlNameAttribute = typeof(ItsModeType).GetMember(ItsMode.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>();
                        var name = xmlNameAttribute == null ? ItsMode.ToString() : xmlNameAttribute.Name;
                        setting1.Value = name.ToString();
                        settingElements.Add(setting1);
                    }
                    if (UISupportGeekMode != null)
                    {
                        // bool.ToString gives "True" or "False"; the setter's bool.TryParse
                        // accepts these in any case.
                        settingElements.Add(new Setting() { Key = ContractConstants.Get.KeyUISupportGeekMode, Value = UISupportGeekMode.ToString() });
                    }
                    if (IsAutoTransitionEnabled != null)
                    {
                        settingElements.Add(new Setting() { Key = ContractConstants.Get.KeyIsAutoTransitionEnabled, Value = IsAutoTransitionEnabled.ToString() });
                    }
                    if (ResponseDuration != null)
                    {
                        // TimeSpan's default format, such as "00:00:30" for 30 seconds, which
                        // TimeSpan.TryParse reads back.
                        settingElements.Add(new Setting() { Key = ContractConstants.Get.KeyResponseDuration, Value = ResponseDuration.ToString() });
                    }
                }
                catch (Exception)
                {
                }
                return settingElements.ToArray();
            }
            //If the serializer gets an invalid value , we set it to default. Contract Provider must validate settings bag and throw appropriate errors.
            set
            {
                // A null list throws inside the try and is swallowed, leaving the properties reset
                // so far and the rest unchanged.
                try
                {
                    // Each property is cleared before its lookup, so a missing or unparsable pair
                    // leaves it null instead of keeping an earlier value.
                    ItsMode = null;
                    // Only the first pair with a key counts; later duplicates are ignored.
                    Setting setting1 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyItsMode);

                    if (setting1 != null)
                    {
                        // Find matching ItsModeType for xml setting value
                        foreach (var Item in Enum.GetValues(typeof(ItsModeType)))
                        {
                            var xmlNameAttribute = typeof(ItsModeType).GetMember(Item.ToString()).FirstOrDefault()?.GetCustomAttribute<XmlEnumAttribute>();
                            var name = xmlNameAttribute == null ? Item.ToString() : xmlNameAttribute.Name;
                            // Surrounding spaces in the value are tolerated, but the match is
                            // case-sensitive; an unknown name leaves ItsMode null.
                            if (setting1.Value.Trim().Equals(name))
                            {
                                ItsMode = (ItsModeType)Item;
                                break;
                            }
                        }
                    }

                    UISupportGeekMode = null;
                    Setting setting2 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyUISupportGeekMode);
                    if (setting2 != null)
                    {
                        bool temp_UISupportGeekMode;
                        // A value that is not a boolean leaves the property null rather than
                        // failing the whole list.
                        if (bool.TryParse(setting2.Value, out temp_UISupportGeekMode))
                        {
                            UISupportGeekMode = temp_UISupportGeekMode;
                        }
                    }

                    IsAutoTransitionEnabled = null;
                    Setting setting3 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyIsAutoTransitionEnabled);
                    if (setting3 != null)
                    {
                        bool temp_IsAutoTransitionEnabled;
                        if (bool.TryParse(setting3.Value, out temp_IsAutoTransitionEnabled))
                        {
                            IsAutoTransitionEnabled = temp_IsAutoTransitionEnabled;
                        }
                    }

                    //Check for ResponseDuration
                    ResponseDuration = null;
                    Setting setting4 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyResponseDuration);
                    if (setting4 != null)
                    {
                        TimeSpan temp_ResponseDuration;
                        // An unparsable duration leaves ResponseDuration null; the other settings
                        // have already been applied.
                        if (TimeSpan.TryParse(setting4.Value, out temp_ResponseDuration))
                        {
                            ResponseDuration = temp_ResponseDuration;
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
