/*
 * USB battery-mode charging status strings. None holds "NotSupported", and the other two equal
 * both their identifiers and the USBChargingInBatteryModeStatusType XML names.
 */
namespace Evritra.Modern.Contracts.PowerProfile
{
    static class SupportedUSBChargingInBatteryModeStatusConstString
    {
        public const string None = "NotSupported";
        public const string ChargingInBatteryModeEnabled = "ChargingInBatteryModeEnabled";
        public const string ChargingInBatteryModeDisabled = "ChargingInBatteryModeDisabled";
    }
}
