using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// actionNone serializes as the empty string, so an empty XML value reads back as actionNone.
    /// </summary>
    public enum PowerPlanActionType
    {
        [XmlEnum(Name = "")]
        actionNone,

        [XmlEnum(Name = "actionNewPowerPlan")]
        actionNewPowerPlan,

        [XmlEnum(Name = "actionEditPowerPlan")]
        actionEditPowerPlan,

        /// <summary>
        /// this enum is use for UI. We don't save this option to agenda becaues need UI to get PMP data.
        /// </summary>
        [XmlEnum(Name = "actionRestorePowerPlan")]
        actionRestorePowerPlan,

        /// <summary>
        /// /// this enum is use for UI. We don't save this option to agenda.
        /// </summary>
        [XmlEnum(Name = "actionDeletePowerPlan")]
        actionDeletePowerPlan,

        /// <summary>
        /// The values are implicit in declaration order, so inserting a member renumbers the later
        /// ones.
        /// </summary>
        [XmlEnum(Name = "actionImportPowerPlan")]
        actionImportPowerPlan,

        [XmlEnum(Name = "actionExportPowerPlan")]
        actionExportPowerPlan,

        [XmlEnum(Name = "actionGlobalPowerPlan")]
        actionGlobalPowerPlan,

        /// <summary>
        /// /// this enum is use for UI. We don't save this option to agenda becaues need UI to get PMP data.
        /// </summary>
        [XmlEnum(Name = "actionComputePowerPlan")]
        actionComputePowerPlan
    }
}
