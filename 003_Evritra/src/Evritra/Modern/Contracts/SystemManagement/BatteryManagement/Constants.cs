/*
 * Collects the battery management contract's identifiers as const strings: the contract name and
 * version, command names, capability keys and setting keys. Commands, Capabilities and Settings
 * are nested classes, so callers write forms such as Constants.Settings.ChargeStatus. Because
 * these are const, their values are copied into calling assemblies at compile time. A change here
 * reaches other assemblies only after they are rebuilt. Many strings repeat those in
 * ContractConstants, such as the contract name, version and battery status keys, so editing only
 * one copy leaves the two disagreeing.
 */
namespace Evritra.Modern.Contracts.SystemManagement.BatteryManagement
{
    public sealed class Constants
    {
        /// <summary>
        /// Matches the ContractName and ContractVersion strings that ContractConstants.Get sets.
        /// </summary>
        public const string ContractName = "SystemManagement.BatteryMgmt";
        public const string Version = "1.0.0.0";

        /// <summary>
        /// GetCapability is the same string as Battery.Common.Constants.Commands.GetCapability and
        /// ContractConstants.CommandNameGetCapability.
        /// </summary>
        public sealed class Commands
        {
            public const string GetCapability = "Get-Capability";
            public const string GetBatteryStatus = "Get-BatteryStatus";
            public const string GetBatteryChargeMode = "Get-BatteryChargeMode";
            public const string SetBatteryChargeMode = "Set-BatteryChargeMode";
            public const string GetBatteryResetStatus = "Get-BatteryResetStatus";
            public const string StartBatteryReset = "Start-BatteryReset";
            public const string StopBatteryReset = "Stop-BatteryReset";
            public const string GetBatteryChargeThreshold = "Get-BatteryChargeThreshold";
            public const string SetBatteryChargeThreshold = "Set-BatteryChargeThreshold";
            public const string GetBatteryTemporaryMode = "Get-BatteryTemporaryMode";
        }

        /// <summary>
        /// BatteryHealth and BatteryChargeMode here have the same text as keys in Settings, so the
        /// value alone cannot show which class a string came from.
        /// </summary>
        public sealed class Capabilities
        {
            public const string BatteryStatus = "BatteryStatus";
            public const string BatteryRemainingMins = "BatteryRemainingMins";
            public const string BatteryHealth = "BatteryHealth";
            public const string BatteryChargeMode = "BatteryChargeMode";
            public const string ChargeModeQuick = "ChargeMode-Quick";
            public const string ChargeModeNormal = "ChargeMode-Normal";
            public const string ChargeModeStorage = "ChargeMode-Storage";
            public const string ChargeModeStorageLimited = "ChargeMode-StorageLimited";
            public const string BatteryReset = "BatteryReset";
            public const string BatteryChargeThreshold = "BatteryChargeThreshold";
        }

        /// <summary>
        /// The keys from BatterySlotNumber to CycleCount equal the keys that BatteryStatus writes
        /// through ContractConstants. There the health key is named KeyBatteryHealthStatus, but its
        /// text is still BatteryHealth.
        /// </summary>
        public sealed class Settings
        {
            public const string SupportedBatteryChargeMode = "Supported-BatteryChargeMode";
            public const string BatteryChargeMode = "BatteryChargeMode";
            public const string SupportedChargeStatus = "Supported-ChargeStatus";
            public const string SupportedBatteryResetStates = "Supported-BatteryResetStates";
            public const string SupportedBatteryHealth = "Supported-BatteryHealth";
            public const string IsInvalidBattery = "IsInvalidBattery";
            /// <summary>
            /// The text uses ACAttached in upper case, the same as
            /// ContractConstants.KeyIsAcAttached despite that property's different casing.
            /// </summary>
            public const string IsACAttached = "IsACAttached";
            public const string PowerAdapterType = "PowerAdapterType";
            public const string IsUsbPowerAdapterFromEvritra = "IsUsbPowerAdapterFromEvritra";
            public const string BatteryTemporaryMode = "BatteryTemporaryMode";
            public const string BatterySlotNumber = "BatterySlotNumber";
            /// <summary>
            /// The text is ChargeStatus, not BatteryChargeStatus, matching
            /// ContractConstants.KeyBatteryChargeStatus.
            /// </summary>
            public const string ChargeStatus = "ChargeStatus";
            public const string RemainingPercentage = "RemainingPercentage";
            public const string RemainingTimeinMins = "RemainingTimeinMins";
            public const string BatteryHealth = "BatteryHealth";
            public const string RemainingCapacityinmWh = "RemainingCapacityinmWh";
            public const string ChargeCompletionTimeinMins = "ChargeCompletionTimeinMins";
            public const string FullChargeCapacityinmWh = "FullChargeCapacityinmWh";
            public const string VoltageinmV = "VoltageinmV";
            public const string WattageinW = "WattageinW";
            public const string TemperatureinDegreeC = "TemperatureinDegreeC";
            public const string CurrentinmA = "CurrentinmA";
            public const string CycleCount = "CycleCount";
            public const string IsResetRunning = "IsResetRunning";
            public const string BatteryResetState = "BatteryResetState";
            public const string BatteryResetDateTime = "BatteryResetDateTime";
            public const string StartBatteryResetForBatterySlot = "StartBatteryResetForBatterySlot";
            public const string StopBatteryResetForBatterySlot = "StopBatteryResetForBatterySlot";
            public const string EnableBatteryChargeThreshold = "EnableBatteryChargeThreshold";
            public const string DisableBatteryChargeThreshold = "DisableBatteryChargeThreshold";
        }
    }
}
