namespace Evritra.Modern.Contracts.BatteryManagement
{
    /// <summary>
    /// Provides the constants.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public sealed class ContractConstants
    {
        /// <summary>
        /// ContractConstants instance.
        /// </summary>
        private static ContractConstants contractConstants;

        /// <summary>
        /// Gets the instance of ContractConstants.
        /// </summary>
        public static ContractConstants Get
        {
            // Lazy initialization without a lock; two threads racing here can each build an
            // instance, but both hold identical values.
            get
            {
                if (contractConstants == null)
                {
                    // These strings form the wire contract with the system service; editing any
                    // one of them breaks matching with the peer. Several must stay equal to the
                    // Constants class in the SystemManagement namespace.
                    contractConstants = new ContractConstants
                    {
                        ContractName = "SystemManagement.BatteryMgmt",
                        ContractVersion = "1.0.0.0",

                        CommandNameGetCapability = "Get-Capability",
                        CommandNameGetBatteryStatus = "Get-BatteryStatus",
                        CommandNameGetBatteryChargeMode = "Get-BatteryChargeMode",
                        CommandNameGetBatteryChargeModeOnSystemChange = "Get-BatteryChargeModeOnSystemChange",
                        CommandNameSetBatteryChargeMode = "Set-BatteryChargeMode",
                        CommandNameGetBatteryTemporaryMode = "Get-BatteryTemporaryMode",
                        CommandNameGetBatteryNightChargeMode = "Get-BatteryNightChargeMode",
                        CommandNameSetBatteryNightChargeMode = "Set-BatteryNightChargeMode",

                        DataTypeCapabilityResponse = "CapabilityResponse",
                        DataTypeBatteryMgmtResponse = "BatteryMgmtResponse",
                        DataTypeBatteryMgmtRequest = "BatteryMgmtRequest",

                        KeySupportedBatteryChargeMode = "Supported-BatteryChargeMode",
                        KeyBatteryChargeMode = "BatteryChargeMode",
                        KeyBatteryTemporaryMode = "BatteryTemporaryMode",
                        KeyBatteryNightChargeMode = "BatteryNightChargeMode",
                        KeySupportedChargeStatus = "Supported-ChargeStatus",
                        KeySupportedBatteryHealth = "Supported-BatteryHealth",
                        KeyIsInvalidBattery = "IsInvalidBattery",
                        KeyIsAcAttached = "IsACAttached",

                        KeyBatterySlotNumber = "BatterySlotNumber",
                        KeyBatteryChargeStatus = "ChargeStatus",
                        KeyRemainingPercentage = "RemainingPercentage",
                        KeyRemainingTimeinMins = "RemainingTimeinMins",
                        KeyBatteryHealthStatus = "BatteryHealth",
                        KeyRemainingCapacityinmWh = "RemainingCapacityinmWh",
                        KeyChargeCompletionTimeinMins = "ChargeCompletionTimeinMins",
                        KeyFullChargeCapacityinmWh = "FullChargeCapacityinmWh",
                        KeyVoltageinmV = "VoltageinmV",
                        KeyWattageinW = "WattageinW",
                        KeyTemperatureinDegreeC = "TemperatureinDegreeC",
                        KeyCurrentinmA = "CurrentinmA",
                        KeyCycleCount = "CycleCount",
                        KeyResponseDuration = "IntermediateResponseDuration"
                    };
                }

                // All setters are private, so the values cannot change once the instance is built.
                return contractConstants;
            }
        }

        /// <summary>
        /// Gets the name of the contract.
        /// </summary>
        public string ContractName
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the contract version.
        /// </summary>
        public string ContractVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the name of the command name get capability.
        /// </summary>
        public string CommandNameGetCapability
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the name of the command name get battery status.
        /// </summary>
        public string CommandNameGetBatteryStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the name of the command name get battery charge mode.
        /// </summary>
        public string CommandNameGetBatteryChargeMode
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the name of the command name get battery charge mode on system change.
        /// </summary>
        public string CommandNameGetBatteryChargeModeOnSystemChange
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the name of the command name set charge mode.
        /// </summary>
        public string CommandNameSetBatteryChargeMode
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the name of the command name get battery temporary.
        /// </summary>
        public string CommandNameGetBatteryTemporaryMode
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the name of the command name get night charge mode.
        /// </summary>
        public string CommandNameGetBatteryNightChargeMode
        {
            get;
            private set;
        }
        /// <summary>
        /// Gets the name of the command name set night charge mode.
        /// </summary>
        public string CommandNameSetBatteryNightChargeMode
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the type of the data.
        /// </summary>
        public string DataTypeCapabilityResponse
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the type of the data battery temporary response.
        /// </summary>
        public string DataTypeBatteryMgmtResponse
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the type of the data battery temporary request.
        /// </summary>
        public string DataTypeBatteryMgmtRequest
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key supported battery charge mode.
        /// </summary>
        public string KeySupportedBatteryChargeMode
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key battery charge mode.
        /// </summary>
        public string KeyBatteryChargeMode
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key battery temporary mode.
        /// </summary>
        public string KeyBatteryTemporaryMode
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key battery night charge mode 
        /// </summary>
        public string KeyBatteryNightChargeMode
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key supported charge status.
        /// </summary>
        public string KeySupportedChargeStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key supported battery health.
        /// </summary>
        public string KeySupportedBatteryHealth
        {
            get;
            private set;
        }

       
        /// <summary>
        /// Gets the key is invalid battery.
        /// </summary>
        public string KeyIsInvalidBattery
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key is ac is attached.
        /// </summary>
        public string KeyIsAcAttached
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key battery information.
        /// </summary>
        public string KeyBatterySlotNumber
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key battery charge status.
        /// </summary>
        public string KeyBatteryChargeStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key remaining percentage.
        /// </summary>
        public string KeyRemainingPercentage
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key remaining timein mins.
        /// </summary>
        public string KeyRemainingTimeinMins
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key battery health.
        /// </summary>
        public string KeyBatteryHealthStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key remaining capacityinm wh.
        /// </summary>
        public string KeyRemainingCapacityinmWh
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key charge completion timein mins.
        /// </summary>
        public string KeyChargeCompletionTimeinMins
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key full charge capacityin m wh.
        /// </summary>
        public string KeyFullChargeCapacityinmWh
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key voltageinm v.
        /// </summary>
        public string KeyVoltageinmV
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key wattagein w.
        /// </summary>
        public string KeyWattageinW
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key temperaturein degree c.
        /// </summary>
        public string KeyTemperatureinDegreeC
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key currentin mA.
        /// </summary>
        public string KeyCurrentinmA
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key cycle count.
        /// </summary>
        public string KeyCycleCount
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the key response duration.
        /// </summary>
        public string KeyResponseDuration
        {
            get;
            private set;
        }
    }
}
