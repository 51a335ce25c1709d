using System;

namespace Evritra.VantageService.Utilities.DeviceInformation.OS
{
    public interface IWindowsInfo
    {
        string OsName { get; }
        string OsFullVersion { get; }
        string OsBitness { get; }
        string CurrentLocale { get; }
        string CurrentGeo { get; }
        bool IsSMode { get; }
        string OsSku { get; }
        DateTime FirstRunDate { get; }
    }
}
