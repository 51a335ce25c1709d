/*
 * Defines the power plan actions as an enum whose XML names come from XmlEnum attributes, plus a
 * static class that holds the same strings as constants. The enum and the constant class each
 * spell out every string, so adding or renaming an action means changing both to keep them equal.
 * The empty string stands for no action.
 */
namespace Evritra.Modern.Contracts.PowerProfile
{
    public enum PowerPlanActionType
    {
        /// <summary>
        /// ActionNone is value 0, so it is the default. With the empty XmlEnum name, XmlSerializer
        /// writes it as empty text and reads empty text back as ActionNone.
        /// </summary>
        [System.Xml.Serialization.XmlEnum(Name = "")]
        ActionNone,
        [System.Xml.Serialization.XmlEnum(Name = @"actionNewPowerPlan")]
        ActionNewPowerPlan,
        [System.Xml.Serialization.XmlEnum(Name = @"actionEditPowerPlan")]
        ActionEditPowerPlan,
        [System.Xml.Serialization.XmlEnum(Name = @"actionRestorePowerPlan")]
        ActionRestorePowerPlan,
        [System.Xml.Serialization.XmlEnum(Name = @"actionDeletePowerPlan")]
        ActionDeletePowerPlan,
        [System.Xml.Serialization.XmlEnum(Name = @"actionImportPowerPlan")]
        ActionImportPowerPlan,
        [System.Xml.Serialization.XmlEnum(Name = @"actionExportPowerPlan")]
        ActionExportPowerPlan,
        [System.Xml.Serialization.XmlEnum(Name = @"actionGlobalPowerPlan")]
        ActionGlobalPowerPlan,
        [System.Xml.Serialization.XmlEnum(Name = @"actionComputePowerPlan")]
        ActionComputePowerPlan,
    }

    internal static class PowerPlanActionsConstString
    {
        /// <summary>
        /// Matches the empty XmlEnum name of PowerPlanActionType.ActionNone, so comparing a
        /// serialized action to this constant detects the no-action case.
        /// </summary>
        public const string ActionNone = "";
        public const string ActionNewPowerPlan = @"actionNewPowerPlan";
        public const string ActionEditPowerPlan = @"actionEditPowerPlan";
        public const string ActionRestorePowerPlan = @"actionRestorePowerPlan";
        public const string ActionDeletePowerPlan = @"actionDeletePowerPlan";
        public const string ActionImportPowerPlan = @"actionImportPowerPlan";
        public const string ActionExportPowerPlan = @"actionExportPowerPlan";
        public const string ActionGlobalPowerPlan = @"actionGlobalPowerPlan";
        public const string ActionComputePowerPlan = @"actionComputePowerPlan";
    }
}
