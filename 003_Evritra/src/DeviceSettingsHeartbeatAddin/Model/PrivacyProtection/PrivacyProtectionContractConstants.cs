// UTF8

using Microsoft.Win32;

namespace DeviceSettingsHeartbeatAddin.Model.PrivacyProtection
{
    /// <summary>
    /// The Privacy Protection Contract constants.
    /// </summary>
    public class PrivacyProtectionContractConstants
    {
        /// <summary>
        /// The Privacy Protection Addin name.
        /// </summary>
        public const string ContractName = "SystemManagement.PrivacyProtection";

        /// <summary>
        /// The Get All Settings request command.
        /// </summary>
        public const string GetSettings = "Get-AllSettings";

        /// <summary>
        /// The Set Privacy Protection Settings request command.
        /// </summary>
        public const string SetSettings = "Set-Settings";

        // Parameter keys and variables

        /// <summary>
        /// The PrivacyProtection Command Key.
        /// </summary>
        public const string privacyProtectionCommandKey = "PrivacyProtection";

        /// <summary>
        /// The Anti Peeping Command Key.
        /// </summary>
        public const string antiPeepingCommandKey = "AntiPeeping";

        /// <summary>
        /// The Privacy Alert Command Key.
        /// </summary>
        public const string privacyAlertCommandKey = "PrivacyAlert";

        /// <summary>
        /// The Privacy Alert Snooze Command Key.
        /// </summary>
        public const string privacyAlertSnoozeCommandKey = "PrivacyAlertSnooze";

        /// <summary>
        /// The Screen Blur Command Key.
        /// </summary>
        public const string screenBlurCommandKey = "ScreenBlur";

        /// <summary>
        /// The Private Login Command Key.
        /// </summary>
        public const string privateLoginCommandKey = "PrivateLogin";

        // Variable names

        /// <summary>
        /// The Variable for Privacy Protection Supported.
        /// </summary>
        public const string varPrivacyProtectionSupported = "PrivacyProtectionSupported";

        /// <summary>
        /// The Variable for Privacy Protection Status.
        /// </summary>
        public const string varPrivacyProtectionStatus = "PrivacyProtectionStatus";

        /// <summary>
        /// The Variable for Anti Peeping Status.
        /// </summary>
        public const string varAntiPeepingStatus = "AntiPeepingStatus";

        /// <summary>
        /// The Variable for Privacy Alert Status.
        /// </summary>
        public const string varPrivacyAlertStatus = "PrivacyAlertStatus";

        /// <summary>
        /// The Variable for Privacy Alert Snooze Status.
        /// </summary>
        public const string varPrivacyAlertSnooze = "PrivacyAlertSnooze";

        /// <summary>
        /// The Variable for Screen Blur Status.
        /// </summary>
        public const string varScreenBlurStatus = "ScreenBlurStatus";

        /// <summary>
        /// The Variable for Private Login Status.
        /// </summary>
        public const string varPrivateLoginStatus = "PrivateLoginStatus";

        /// <summary>
        /// The Variable for ISCVDSP.
        /// </summary>
        public const string varIsCVDSP = "IsCVDSP";

        /// <summary>
        /// The Variable for CVShutterStatus.
        /// </summary>
        public const string varCVShutterStatus = "CVShutterStatus";

        // Variable values
        public const string privacyProtectionRegPath = @"Software\Evritra\VantageService\AddinData\SmartInteractAddin\PrivacyProtection";

        /// <summary>
        /// Value names under privacyProtectionRegPath; several match the command keys above word
        /// for word.
        /// </summary>
        public const string regPrivacyProtectionAbility = "PrivacyProtectionAbility";
        public const string regPrivacyProtectionStatus = "PrivacyProtection";
        public const string regAntiPeepingStatus = "AntiPeeping";
        public const string regPrivacyAlertStatus = "PrivacyAlert";
        public const string regPrivacyAlertSnooze = "PrivacyAlertSnooze";
        public const string regScreenBlurStatus = "ScreenBlur";
        public const string regPrivateLoginStatus = "PrivateLogin";
        public const string regIsCVDSP= "IsCVDSP";

        /// <summary>
        /// This path sits under the machine's services key, not the user's hive.
        /// </summary>
        public const string cvdspTypeRegPath = @"SYSTEM\CurrentControlSet\Services\SmartSense\Parameters\HPD";
        public const string regSensorType = "SensorType";

        // Initial setting values
        public const int valPrivacyProtectionAbility = 0;
        /// <summary>
        /// Initial values written for each setting; anti-peeping and privacy alert start at 1, the
        /// rest at 0.
        /// </summary>
        public const int valPrivacyProtectionStatus = 0;
        public const int valAntiPeepingStatus = 1;
        public const int valPrivacyAlertStatus = 1;
        public const int valPrivacyAlertSnooze = 0;
        public const int valScreenBlurStatus = 0;
        public const int valPrivateLoginStatus = 0;

        //Cv Shutter Status values
        public const int valIsCVDSP = 0;
        /// <summary>
        /// Starting value for the camera shutter state before any update event.
        /// </summary>
        public const int valCVShutterStatus = 0;
        
        /// <summary>
        /// The event name is the contract name plus a suffix; renaming the contract would need this
        /// changed too.
        /// </summary>
        public const string varCVShutterStatusEvent = "SystemManagement.PrivacyProtection.CVShutterUpdateEvent";

        /// <summary>
        /// Camera Privacy (CV Shutter) Label
        /// </summary>
        public const int CVDSPLabel = 4;

        /// <summary>
        /// The Privacy Alert Types.
        /// </summary>
        public enum PRIVACY_ALERT_LABEL : int
        {
            /// <summary>
            /// These values run from 0 in order, as NO_ACT, POP_WND, BLUR_WND and ALL, so
            /// reordering them changes the numbers sent.
            /// </summary>
            NO_ACT,
            POP_WND,
            BLUR_WND,
            ALL
        }

        /// <summary>
        /// The Privacy Protection Commands Enum
        /// </summary>
        public enum PRIVACY_PROTECTION_COMMAND : int
        {
            /// <summary>
            /// The Privacy Protection Command.
            /// </summary>
            PrivacyProtection = 1,

            /// <summary>
            /// The Anti Peeping Command.
            /// </summary>
            AntiPeeping = 2,

            /// <summary>
            /// The Privacy Alert Command.
            /// </summary>
            PrivacyAlert = 3,

            /// <summary>
            /// The Privacy Alert Snooze Command.
            /// </summary>
            PrivacyAlertSnooze = 4,

            /// <summary>
            /// The Screen Blur Command.
            /// </summary>
            ScreenBlur = 5,

            /// <summary>
            /// The PrivateLogin Command.
            /// </summary>
            PrivateLogin = 6
        }
    }
}
