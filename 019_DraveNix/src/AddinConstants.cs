using System.IO;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;

namespace DraveNix
{
    /// <summary>
    /// Retry counts, intervals (seconds), the data folder and the cloud server URLs. The URLs are
    /// read from the addin's machine settings (ProductionServerUrl, TestServerUrl) when set there.
    /// </summary>
    public class AddinConstants
    {
        public static AddinConstants Get { get; } = new AddinConstants();

        public int RequestRetryTimes { get; } = 3;

        public int DownloadRetryTimes { get; } = 3;

        public int DownloadRetryInternal { get; } = 5;

        public int GetDeviceRetryTimes { get; } = 10;

        public int GetDeviceInternal { get; } = 3;

        public int ResponseTimeOut { get; } = 60;

        public string AddinDataFolder { get; } = Path.Combine(VantageConfigUtil.AddinRootFolder, "DraveNix", "Data");

        public string AgentInstallerTempName { get; } = "AgentInstaller.tmp";

        public string AgentInstallerZipName { get; } = "AgentInstaller.zip";

        public string ProductionServerUrl => AddinSetting.LocalMachine.Read("ProductionServerUrl") ?? "https://smartlock.vendor.example/api/";

        public string TestServerUrl => AddinSetting.LocalMachine.Read("TestServerUrl") ?? "https://smartlock-uat.vendor.example/api/";
    }
}
