/*
 * Carries the power plan list and plan-wide settings, such as the active plan name and the button
 * and standby options, for both JSON and XML. The plan array can be reached through two properties
 * that share one backing store.
 */
namespace Evritra.Modern.Contracts.PowerProfile
{
    using Newtonsoft.Json;
    using System.Xml.Serialization;
    /// <summary>
    /// This class represents all power plans information returned from the power plugin.
    /// </summary>
    public sealed class AllPowerPlansResponse
    {
        #region XML
        /// <summary>
        /// Both serializers skip this property; the list is written and read only through
        /// XmlSettingListDoNotUse, which stores into this property.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public PowerPlan[] AllPowerPlans { get; set; }

        [JsonProperty("activePowerPlan")]
        [XmlElement("ActivePowerPlan")]
        public string ActivePowerPlan { get; set; }

        [JsonProperty("powerButtonAction")]
        [XmlElement("PowerButtonAction")]
        public PowerButtonActionType PowerButtonAction { get; set; }

        [JsonProperty("passwordOnStandby")]
        [XmlElement("PasswordOnStandby")]
        public YesNoType PasswordOnStandby { get; set; }

        [JsonProperty("dbcOnLockEvent")]
        [XmlElement("DbcOnLockEvent")]
        public YesNoType DbcOnLockEvent { get; set; }

        [JsonProperty("powerMeter")]
        [XmlElement("PowerMeter")]
        public uint? PowerMeter { get; set; }

        [JsonProperty("alsAdaptiveBrightness")]
        [XmlElement("ALSAdaptiveBrightness")]
        public YesNoType? ALSAdaptiveBrightness { get; set; }

        [JsonProperty("adjustOffset")]
        [XmlElement("AdjustOffset")]
        public string AdjustOffset { get; set; }

        /// <summary>
        /// Passes straight through to AllPowerPlans, so setting either property changes what the
        /// other returns and what gets serialized.
        /// </summary>
        [JsonProperty("powerPlanList")]
        [XmlArray("PowerPlanList")]
        [XmlArrayItem("PowerPlan", typeof(PowerPlan))]
        public PowerPlan[] XmlSettingListDoNotUse
        {
            get
            {
                return this.AllPowerPlans;
            }

            set
            {
                this.AllPowerPlans = value;
            }
        }

        #endregion XML
    }
}
