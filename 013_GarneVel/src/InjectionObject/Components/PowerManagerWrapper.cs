/*
 * Mirrors the static WinRT PowerManager to script. Properties read current power values on demand,
 * and the constructor hooks all four PowerManager change events. Each event is forwarded through
 * EventListener.DispatchEvent under its own name, with the event argument passed unchanged.
 */
using System.Runtime.InteropServices;
using GarneVel.InjectionObject.Components.Shared;
using Windows.Devices.Power;
using Windows.System.Power;

namespace GarneVel.InjectionObject.Components
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class PowerManagerWrapper : EventListener
    {
        public PowerManagerWrapper()
        {
            // The PowerManager events are static, so each instance adds its own handlers. Every
            // instance then dispatches each change.
            PowerManager.RemainingChargePercentChanged += OnRemainingChargePercentChanged;
            PowerManager.RemainingDischargeTimeChanged += OnRemainingDischargeTimeChanged;
            PowerManager.BatteryStatusChanged += OnBatteryStatusChanged;
            PowerManager.PowerSupplyStatusChanged += OnPowerSupplyStatusChanged;
        }

        public int RemainingChargePercent
        {
            get { return PowerManager.RemainingChargePercent; }
        }

        public double RemainingDischargeTime
        {
            // Converts the TimeSpan to a double number of milliseconds. For example, a 1.5 hour
            // estimate reads as 5400000.
            get { return PowerManager.RemainingDischargeTime.TotalMilliseconds; }
        }

        public int BatteryStatus
        {
            // Enum values are cast to int for script. Callers must compare against the numeric
            // values of the BatteryStatus enum.
            get { return (int)PowerManager.BatteryStatus; }
        }

        public int PowerSupplyStatus
        {
            // Same treatment as BatteryStatus, using the numeric PowerSupplyStatus enum value.
            get { return (int)PowerManager.PowerSupplyStatus; }
        }

        public string GetBatterySelector()
        {
            // Returns the device selector string that script can use to enumerate battery devices.
            return Battery.GetDeviceSelector();
        }

        private void OnPowerSupplyStatusChanged(object sender, object e)
        {
            DispatchEvent("PowerSupplyStatusChanged", e);
        }

        private void OnBatteryStatusChanged(object sender, object e)
        {
            DispatchEvent("BatteryStatusChanged", e);
        }

        private void OnRemainingDischargeTimeChanged(object sender, object e)
        {
            DispatchEvent("RemainingDischargeTimeChanged", e);
        }

        private void OnRemainingChargePercentChanged(object sender, object e)
        {
            DispatchEvent("RemainingChargePercentChanged", e);
        }
    }
}
