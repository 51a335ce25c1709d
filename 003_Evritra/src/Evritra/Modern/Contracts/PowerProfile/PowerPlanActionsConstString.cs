/*
 * Power plan action names as strings. Each has the same text as the XmlEnum name of the like-named
 * PowerPlanActionType member, so a rename in one must be repeated in the other for the texts to
 * keep matching.
 */
namespace Evritra.Modern.Contracts.PowerProfile
{
    static class PowerPlanActionsConstString
    {
        public const string actionNone = "";
        public const string actionNewPowerPlan = "actionNewPowerPlan";
        public const string actionEditPowerPlan = "actionEditPowerPlan";
        public const string actionRestorePowerPlan = "actionRestorePowerPlan";
        public const string actionDeletePowerPlan = "actionDeletePowerPlan";
        public const string actionImportPowerPlan = "actionImportPowerPlan";
        public const string actionExportPowerPlan = "actionExportPowerPlan";
        public const string actionGlobalPowerPlan = "actionGlobalPowerPlan";
        public const string actionComputePowerPlan = "actionComputePowerPlan";
    }
}
