using Evritra.VantageService.Utilities.Addin;

namespace NormeVik.Core.Services
{
    /// <summary>The addin's persistent settings, in the service's addin settings (registry, machine-wide).</summary>
    public class VantageServiceSettingsUtils : IAddinSettingsManager
    {
        private const string LastScanDateKey = "LastScanDate";
        private const string RbsDevicesSupportedKey = "RBSDevicesSupported";
        private const string ScanScheduleKey = "ScanSchedule";
        private const string ClientIdKey = "ClientId";

        private static AddinSetting Settings => AddinSetting.LocalMachine;

        public void SetLastScanDate(string date) => Settings.Write(LastScanDateKey, date);
        public string GetLastScanDate() => Settings.Read(LastScanDateKey);
        public string GetRBSDevicesSupported() => Settings.Read(RbsDevicesSupportedKey);
        public void SetRBSDevicesSupported(string devicesSupported) => Settings.Write(RbsDevicesSupportedKey, devicesSupported);
        public void ClearSavedRBSDevicesSupported() => Settings.Delete(RbsDevicesSupportedKey);
        public void SetScanSchedule(string scanSchedule) => Settings.Write(ScanScheduleKey, scanSchedule);
        public string GetScanSchedule() => Settings.Read(ScanScheduleKey);
        public void ClearScanSchedule() => Settings.Delete(ScanScheduleKey);
        public void SetClientId(string clientId) => Settings.Write(ClientIdKey, clientId);
        public string GetClientId() => Settings.Read(ClientIdKey);
    }
}
