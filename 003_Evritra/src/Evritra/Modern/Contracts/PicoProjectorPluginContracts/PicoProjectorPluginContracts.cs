/*
 * Holds named constants for a pico projector plugin: capability and install-status descriptor
 * strings, the dictionary keys under which status values are stored, integer command error codes,
 * and default setting values. Every class contains only const members, so callers read them as
 * Type.Member without creating instances.
 */
using System.Diagnostics.CodeAnalysis;

namespace Evritra.Modern.Contracts.PicoProjectorPluginContracts
{
    [ExcludeFromCodeCoverage]
    public class PicoPJSystemCapabilityDescriptors
    {
        /// <summary>
        /// System capability is reported as one of this capable/not-capable pair of strings.
        /// </summary>
        public const string system_capable = "SYSTEM_CAPABLE";
        public const string system_notcapable = "SYSTEM_NOTCAPABLE";
    }
    public class PicoPJStatusCapabilityDescriptors
    {
        public const string picopj_capable = "PICOPJ_CAPABLE";
        public const string picopj_notcapable = "PICOPJ_NOTCAPABLE";
    }
    public class PicoPJStatusDescriptors
    {
        public const string aplbn_notinstalled = "NOT_INSTALLED";
        public const string norelease_installed = "NO_RELEASE_INSTALLED";
    }
    public class DeviceRadioCommandConstants
    {
        public const int InvalidRadioCommand = 999;
    }
    public class PicoPJStatusTypesDictionaryKeys
    {
        /// <summary>
        /// Each status key carries a "PicoPJ-" prefix with a suffix naming its kind; the Result key
        /// below has no prefix.
        /// </summary>
        public const string PicoPJCapabilityStatusType = "PicoPJ-Capability-Status";
        public const string PicoPJSystemCapabilityStatusType = "PicoPJ-SysCapability-Status";
        public const string PicoPJBrightnessValueType = "PicoPJ-Brightness-Value";
        public const string PicoPJKeystoneValueType = "PicoPJ-Keystone-Value";
        public const string PicoPJDisplayDimMinsValueType = "PicoPJ-DisplayDimMins-Value";
        public const string PicoPJColorModeValueType = "PicoPJ-Colormode-Value";
        public const string PicoPJBatteryStatusType = "PicoPJ-Battery-Status";
        public const string PicoPJBatteryLevelType = "PicoPJ-Battery-Level";
        public const string PicoPJFirmwareVersionType = "PicoPJ-Firmware-Version";
        public const string PicoPJPreventSleepWhenOnValueType = "PicoPJ-PreventSleepWhenOn-Value";
        public const string PicoPJPopupWndOpenOptionValueType = "PicoPJ-PopupWndOpenOption-Value";
        public const string PicoPJPopupWndCloseOptionValueType = "PicoPJ-PopupWndCloseOption-Value";
        public const string PicoPJHDMIOutOptionValueType = "PicoPJ-HDMIOutOption-Value";
        public const string PicoPJStatusResultValueKey = "Result";
    }
    public class PicoPJCommandErrorCodes
    {
        /// <summary>
        /// Zero signals success. The get/set command errors run from 101 to 106, and the open and
        /// check failures start at 110.
        /// </summary>
        public const int ERROR_SUCCESS = 0;
        public const int ERROR_BAD_GETPROJECTORCAPABILITYCMD = 100;
        public const int ERROR_BAD_GETPROJECTORBRIGHTNESSCMD = 101;
        public const int ERROR_BAD_SETPROJECTORBRIGHTNESSCMD = 102;
        public const int ERROR_BAD_GETPROJECTORKEYSTONECMD = 103;
        public const int ERROR_BAD_SETPROJECTORKEYSTONECMD = 104;
        public const int ERROR_BAD_GETPROJECTORDISPLAYDIMCMD = 105;
        public const int ERROR_BAD_SETPROJECTORDISPLAYDIMCMD = 106;
        public const int ERROR_FAILED_OPENPBSTOOLCMD = 110;
        public const int ERROR_FAILED_SYSPENSUPPORTCHECKCMD = 111;
        public const int ERROR_FAILED_APLBNINSTALLCHECKCMD = 112;
    }
    public class PicoPJSettingsDefaultValues
    {
        /// <summary>
        /// Boolean defaults are stored as lowercase strings, unlike the capitalized text that
        /// bool.ToString() produces. The display-dim default is a plain int.
        /// </summary>
        public const string bDefaultPicoPJPreventSleepWhenOn = "false";
        public const string bDefaultPicoPJPopupWndOpenOption = "true";
        public const string bDefaultPicoPJPopupWndCloseOption = "false";
        public const string bDefaultPicoPJHDMIOutOption = "true";
        public const int mDefaultPicoPJDisplayDimOption = 30;
    }
}
