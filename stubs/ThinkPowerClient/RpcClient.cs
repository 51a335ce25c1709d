// Stand-in for the native power-management client ThinkPowerClient.RpcClient (the power driver's service is not
// here), with the members 013's PowerClient calls. Each call answers 0 and keeps the device's values in
// HKCU\Software\Evritra\StandIn\ThinkPowerClient as "<feature>[.<slot>].<value>" strings: a set is seen by the next
// get, a value never set keeps the caller's default. "Installed" = 0 makes every call fail with 1 (no service).
using System;

namespace ThinkPowerClient
{
    public class RpcClient
    {
        private const string KeyPath = @"Software\Evritra\StandIn\ThinkPowerClient";

        public int ClientSetChargeThreshold(int slotnum, int startval, int stopval)
        {
            if (!Installed()) return NotInstalled;
            Write("ChargeThreshold." + slotnum + ".start", startval);
            Write("ChargeThreshold." + slotnum + ".stop", stopval);
            return 0;
        }

        public int ClientGetChargeThreshold(int slotnum, ref bool supported, ref bool support_Inhibit_If_ACR, ref int start_val, ref int stop_val)
        {
            if (!Installed()) return NotInstalled;
            supported = Read("ChargeThreshold." + slotnum + ".supported", supported);
            support_Inhibit_If_ACR = Read("ChargeThreshold." + slotnum + ".supportinhibitifacr", support_Inhibit_If_ACR);
            start_val = Read("ChargeThreshold." + slotnum + ".start", start_val);
            stop_val = Read("ChargeThreshold." + slotnum + ".stop", stop_val);
            return 0;
        }

        public int ClientSetSmartCharge(int startval, int stopval)
        {
            if (!Installed()) return NotInstalled;
            Write("SmartCharge.start", startval);
            Write("SmartCharge.stop", stopval);
            return 0;
        }

        public int ClientGetSmartCharge(ref bool supported, ref bool support_Inhibit_If_ACR, ref bool enabled, ref int start, ref int stop, ref int min_val, ref int max_val)
        {
            if (!Installed()) return NotInstalled;
            supported = Read("SmartCharge.supported", supported);
            support_Inhibit_If_ACR = Read("SmartCharge.supportinhibitifacr", support_Inhibit_If_ACR);
            enabled = Read("SmartCharge.enabled", enabled);
            start = Read("SmartCharge.start", start);
            stop = Read("SmartCharge.stop", stop);
            min_val = Read("SmartCharge.min", min_val);
            max_val = Read("SmartCharge.max", max_val);
            return 0;
        }

        public int ClientIsEasyResumeCapable(ref bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("IsEasyResumeCapable.value", retvalue);
            return 0;
        }

        public int ClientSetEasyResumeEnabled(bool IsEnabled)
        {
            if (!Installed()) return NotInstalled;
            Write("EasyResumeEnabled.value", IsEnabled);
            return 0;
        }

        public int ClientSetEasyResumeLockTimeout(int timeout)
        {
            if (!Installed()) return NotInstalled;
            Write("EasyResumeLockTimeout.value", timeout);
            return 0;
        }

        public int ClientGetEasyResumeEnabled(ref bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("EasyResumeEnabled.value", retvalue);
            return 0;
        }

        public int ClientGetEasyResumeLockTimeout(ref int retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("EasyResumeLockTimeout.value", retvalue);
            return 0;
        }

        public int ClientIsAirplanePowerModeCapable(ref bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("IsAirplanePowerModeCapable.value", retvalue);
            return 0;
        }

        public int ClientGetAirplanPowerMode(ref bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("AirplanePowerMode.value", retvalue);
            return 0;
        }

        public int ClientGetAirplanPowerModeAutoDetection(ref bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("AirplanPowerModeAutoDetection.value", retvalue);
            return 0;
        }

        public int ClientSetAirplanePowerMode(bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            Write("AirplanePowerMode.value", retvalue);
            return 0;
        }

        public int ClientSetAirplanePowerModeAutoDetection(bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            Write("AirplanePowerModeAutoDetection.value", retvalue);
            return 0;
        }

        public int ClientIsAlwaysOnUsbCapable(ref bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("IsAlwaysOnUsbCapable.value", retvalue);
            return 0;
        }

        public int ClientGetAlwaysOnUSBValue(ref int retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("AlwaysOnUSB.value", retvalue);
            return 0;
        }

        public int ClientSetAlwaysOnUSB(int retvalue)
        {
            if (!Installed()) return NotInstalled;
            Write("AlwaysOnUSB.value", retvalue);
            return 0;
        }

        public int ClientIsApsInformationCapable(ref bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("IsApsInformationCapable.value", retvalue);
            return 0;
        }

        public int ClientIsCoolModeCapable(ref bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("IsCoolModeCapable.value", retvalue);
            return 0;
        }

        public int ClientIsIntelligentCoolingCapable(ref bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("IsIntelligentCoolingCapable.value", retvalue);
            return 0;
        }

        public int ClientIsIntelligentCoolingAutoModeSupport(ref bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("IsIntelligentCoolingAutoModeSupport.value", retvalue);
            return 0;
        }

        public int ClientIntelligentCoolingType(ref int retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("IntelligentCoolingType.value", retvalue);
            return 0;
        }

        public int ClientSetCoolMode(bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            Write("CoolMode.value", retvalue);
            return 0;
        }

        public int ClientSetIntelligentCooling(bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            Write("IntelligentCooling.value", retvalue);
            return 0;
        }

        public int ClientSetIntelligentCoolingAutoMode(bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            Write("IntelligentCoolingAutoMode.value", retvalue);
            return 0;
        }

        public int ClientGetCoolMode(ref bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("CoolMode.value", retvalue);
            return 0;
        }

        public int ClientGetIntelligentCooling(ref bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("IntelligentCooling.value", retvalue);
            return 0;
        }

        public int ClientGetIntelligentCoolingAutoMode(ref bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("IntelligentCoolingAutoMode.value", retvalue);
            return 0;
        }

        public int ClientGetFirmwareVersion(int slotnum, ref string retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("FirmwareVersion." + slotnum + ".value", retvalue);
            return 0;
        }

        public int ClientGetFullChargeCapacity(int battnum, ref int out_value, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("FullChargeCapacity." + battnum + ".value", out_value);
            supported = Read("FullChargeCapacity." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetDesignCapacity(int battnum, ref int out_value, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("DesignCapacity." + battnum + ".value", out_value);
            supported = Read("DesignCapacity." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetDesignVoltage(int battnum, ref int out_value, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("DesignVoltage." + battnum + ".value", out_value);
            supported = Read("DesignVoltage." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetSerialNumber(int battnum, ref int out_value, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("SerialNumber." + battnum + ".value", out_value);
            supported = Read("SerialNumber." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetAcAdapterWattage(int battnum, ref int out_value, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("AcAdapterWattage." + battnum + ".value", out_value);
            supported = Read("AcAdapterWattage." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetVoltage(int battnum, ref int out_value, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("Voltage." + battnum + ".value", out_value);
            supported = Read("Voltage." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetCurrent(int battnum, ref int out_value, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("Current." + battnum + ".value", out_value);
            supported = Read("Current." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetTemperature(int battnum, ref int out_value, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("Temperature." + battnum + ".value", out_value);
            supported = Read("Temperature." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetCycleCount(int battnum, ref int out_value, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("CycleCount." + battnum + ".value", out_value);
            supported = Read("CycleCount." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetRemainingPercentage(int battnum, ref int out_value, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("RemainingPercentage." + battnum + ".value", out_value);
            supported = Read("RemainingPercentage." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetRemainingCapacity(int battnum, ref int out_value, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("RemainingCapacity." + battnum + ".value", out_value);
            supported = Read("RemainingCapacity." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetRemainingTime(int battnum, ref int out_value, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("RemainingTime." + battnum + ".value", out_value);
            supported = Read("RemainingTime." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetChargeCompletionTime(int battnum, ref int out_value, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("ChargeCompletionTime." + battnum + ".value", out_value);
            supported = Read("ChargeCompletionTime." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetIsAcAttached(int battnum, ref bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("IsAcAttached." + battnum + ".value", retvalue);
            return 0;
        }

        public int ClientGetIsOnLowerThreshold(int battnum, ref bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("IsOnLowerThreshold." + battnum + ".value", retvalue);
            return 0;
        }

        public int ClientGetDeviceName(int battnum, ref string out_value, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("DeviceName." + battnum + ".value", out_value);
            supported = Read("DeviceName." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetBarCodeNumber(int battnum, ref string out_value, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("BarCodeNumber." + battnum + ".value", out_value);
            supported = Read("BarCodeNumber." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetManufacturerName(int battnum, ref string out_value)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("ManufacturerName." + battnum + ".value", out_value);
            return 0;
        }

        public int ClientGetFirstUsedDate(int battnum, ref string out_value, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("FirstUsedDate." + battnum + ".value", out_value);
            supported = Read("FirstUsedDate." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetLastConditionDate(int battnum, ref string out_value)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("LastConditionDate." + battnum + ".value", out_value);
            return 0;
        }

        public int ClientGetManufactureDate(int battnum, ref string out_value)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("ManufactureDate." + battnum + ".value", out_value);
            return 0;
        }

        public int ClientGetChargeStatus(int battnum, ref int out_value, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("ChargeStatus." + battnum + ".value", out_value);
            supported = Read("ChargeStatus." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetDeviceChemistry(int battnum, ref int out_value, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("DeviceChemistry." + battnum + ".value", out_value);
            supported = Read("DeviceChemistry." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetCondition(int battnum, ref int out_value)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("Condition." + battnum + ".value", out_value);
            return 0;
        }

        public int ClientGetControllerType(int battnum, ref int out_value)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("ControllerType." + battnum + ".value", out_value);
            return 0;
        }

        public int ClientGetHealthStatus(int battnum, ref int out_value, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("HealthStatus." + battnum + ".value", out_value);
            supported = Read("HealthStatus." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetSpecificationInfo(int battnum, ref int out_value, ref int info_supported, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("SpecificationInfo." + battnum + ".outvalue", out_value);
            info_supported = Read("SpecificationInfo." + battnum + ".infosupported", info_supported);
            supported = Read("SpecificationInfo." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetWarrantyInfo(int battnum, ref int out_value)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("WarrantyInfo." + battnum + ".value", out_value);
            return 0;
        }

        public int ClientGetSbsExData(int battnum, ref int out_value, ref bool supported, ref bool supportBatteryExpress)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("SbsExData." + battnum + ".outvalue", out_value);
            supported = Read("SbsExData." + battnum + ".supported", supported);
            supportBatteryExpress = Read("SbsExData." + battnum + ".supportbatteryexpress", supportBatteryExpress);
            return 0;
        }

        public int UpdateSmartBatteryStatus(int BatNum1Based)
        {
            if (!Installed()) return NotInstalled;
            Write("UpdateSmartBatteryStatus." + BatNum1Based + ".requested", DateTime.UtcNow.ToString("o"));
            return 0;
        }

        public int ClientQueryGaugeResetCapability(ref bool retvalue, int slotnum)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("QueryGaugeResetCapability." + slotnum + ".value", retvalue);
            return 0;
        }

        public int ClientStartBatteryGaugeReset(int battnum)
        {
            if (!Installed()) return NotInstalled;
            Write("StartBatteryGaugeReset." + battnum + ".requested", DateTime.UtcNow.ToString("o"));
            return 0;
        }

        public int ClientStopBatteryGaugeReset(int battnum)
        {
            if (!Installed()) return NotInstalled;
            Write("StopBatteryGaugeReset." + battnum + ".requested", DateTime.UtcNow.ToString("o"));
            return 0;
        }

        public int ClientGetReconditionState(ref int recondition_enabled, ref int recondition_status, ref int recondition_percent)
        {
            if (!Installed()) return NotInstalled;
            recondition_enabled = Read("ReconditionState.reconditionenabled", recondition_enabled);
            recondition_status = Read("ReconditionState.reconditionstatus", recondition_status);
            recondition_percent = Read("ReconditionState.reconditionpercent", recondition_percent);
            return 0;
        }

        public int ClientGetResetResult(string barcode, ref int ResetResult, ref uint StartSoh, ref uint EndSoh)
        {
            if (!Installed()) return NotInstalled;
            ResetResult = Read("ResetResult." + barcode + ".resetresult", ResetResult);
            StartSoh = Read("ResetResult." + barcode + ".startsoh", StartSoh);
            EndSoh = Read("ResetResult." + barcode + ".endsoh", EndSoh);
            return 0;
        }

        public int ClientGetResetStartTime(string barcode, ref uint ResetStartTime, ref uint ElapsedTime)
        {
            if (!Installed()) return NotInstalled;
            ResetStartTime = Read("ResetStartTime." + barcode + ".resetstarttime", ResetStartTime);
            ElapsedTime = Read("ResetStartTime." + barcode + ".elapsedtime", ElapsedTime);
            return 0;
        }

        public int ClientGetFccValue(string barcode, ref uint BeforeReset, ref uint ResetResult, ref uint AfterReset)
        {
            if (!Installed()) return NotInstalled;
            BeforeReset = Read("FccValue." + barcode + ".beforereset", BeforeReset);
            ResetResult = Read("FccValue." + barcode + ".resetresult", ResetResult);
            AfterReset = Read("FccValue." + barcode + ".afterreset", AfterReset);
            return 0;
        }

        public int ClientGetTemporaryChargeMode(int battnum, ref bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("TemporaryChargeMode." + battnum + ".value", retvalue);
            return 0;
        }

        public int ClientGetDlsPiCapability(int battnum, ref bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            retvalue = Read("DlsPiCapability." + battnum + ".value", retvalue);
            return 0;
        }

        public int ClientSetFlipToBoot(bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            Write("FlipToBoot.value", retvalue);
            return 0;
        }

        public int ClientGetFlipToBoot(ref bool supported, ref bool retvalue)
        {
            if (!Installed()) return NotInstalled;
            supported = Read("FlipToBoot.supported", supported);
            retvalue = Read("FlipToBoot.value", retvalue);
            return 0;
        }

        public int ClientGetBatteryEolPredictionTime(int battnum, ref int out_value, ref bool supported)
        {
            if (!Installed()) return NotInstalled;
            out_value = Read("BatteryEolPredictionTime." + battnum + ".value", out_value);
            supported = Read("BatteryEolPredictionTime." + battnum + ".supported", supported);
            return 0;
        }

        public int ClientGetAcDischarge(ref bool support_Inhibit_If_ACR, ref bool enabled)
        {
            if (!Installed()) return NotInstalled;
            support_Inhibit_If_ACR = Read("AcDischarge.supportinhibitifacr", support_Inhibit_If_ACR);
            enabled = Read("AcDischarge.enabled", enabled);
            return 0;
        }

        public int ClientSetAcDischarge(bool isEnabled)
        {
            if (!Installed()) return NotInstalled;
            Write("AcDischarge.value", isEnabled);
            return 0;
        }

        public int ClientInitialize()
        {
            return Installed() ? 0 : NotInstalled;
        }

        private const int NotInstalled = 1;

        /// <summary>The device (its service) is there unless "Installed" is 0.</summary>
        private static bool Installed() => StandInRecord.Installed(KeyPath);

        private static T Read<T>(string name, T defaultValue) => StandInRecord.Read(KeyPath, name, defaultValue);

        private static void Write(string name, object value) => StandInRecord.Write(KeyPath, name, value);
    }
}
