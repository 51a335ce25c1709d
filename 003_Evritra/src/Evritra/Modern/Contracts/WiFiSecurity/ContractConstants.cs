/*
 * Holds the string names for one command contract: its name and version, the command names, the
 * data-type names for request and response payloads, and the keys used inside them. All values
 * live on one shared instance. The static Get property builds that instance on its first read and
 * returns it on every later read. The setters are private and only Get assigns them, so the values
 * stay fixed once built. Each value is its property name without the CommandName, DataType or Key
 * prefix, and command names also put a hyphen after the leading verb.
 */
using Evritra.Multimedia.PayloadTypes;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.WiFiSecurity
{
    /// <summary>
    /// Marks the class so code-coverage tools skip it; it has no logic beyond the assignments in
    /// Get.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ContractConstants
    {
        #region singleton construction
        /// <summary>
        /// Shared instance behind Get; it stays null until the first read of Get creates and fills
        /// it.
        /// </summary>
        private static ContractConstants _contractConstants;

        /// <summary>
        /// Builds the shared instance lazily. The first read creates it and sets every property,
        /// and later reads skip the block and return the same object. Code that calls the
        /// constructor directly gets an instance whose properties are all null, since nothing
        /// outside this block sets them.
        /// </summary>
        public static ContractConstants Get
        {
            get
            {
                // Values are assigned only while the field is null, so changing a string here
                // changes it for every caller that reads through Get.
                if (_contractConstants == null)
                {
                    _contractConstants = new ContractConstants();
                    // Contract identity strings; the version has four dot-separated parts, as in
                    // 2.0.0.0.
                    _contractConstants.ContractName = "SystemManagement.WiFiSecurity";
                    _contractConstants.ContractVersion = "2.0.0.0";
                    // Command names use a Verb-Noun form: CommandNameGetWiFiHistory maps to
                    // Get-WiFiHistory, which is the property name minus its prefix with a hyphen
                    // after the verb.
                    _contractConstants.CommandNameGetState = "Get-State";
                    _contractConstants.CommandNameSetState = "Set-State";
                    _contractConstants.CommandNameGetWiFiAssessment = "Get-WiFiAssessment";
                    _contractConstants.CommandNameGetWiFiHistory = "Get-WiFiHistory";
                    _contractConstants.CommandNameGetDeviceConfig = "Get-DeviceConfig";
                    _contractConstants.CommandNameActivateDevice = "Activate-Device";
                    _contractConstants.CommandNameDeactivateDevice = "Deactivate-Device";
                    // A multi-word noun stays joined after the hyphen, as in
                    // Get-DeviceActivateState.
                    _contractConstants.CommandNameGetDeviceActivateState = "Get-DeviceActivateState";
                    _contractConstants.CommandNameGetCHSConsoleUrl = "Get-CHSConsoleUrl";
                    _contractConstants.CommandNameGetCHSProfile = "Get-CHSProfile";
                    _contractConstants.CommandNameStartCHSTrial = "Start-CHSTrial";
                    _contractConstants.CommandNameSetEmailNotificationState = "Set-EmailNotificationState";
                    // Data-type names repeat the property name minus the DataType prefix; for
                    // example, DataTypeWiFiSecurityHistoryRequest gives
                    // WiFiSecurityHistoryRequest.
                    _contractConstants.DataTypeWiFiSecurityGetStateRequest = "WiFiSecurityGetStateRequest";
                    _contractConstants.DataTypeWiFiSecuritySetStateRequest = "WiFiSecuritySetStateRequest";
                    _contractConstants.DataTypeWiFiSecurityStateResponse = "WiFiSecurityStateResponse";
                    _contractConstants.DataTypeWiFiSecurityAssessmentResponse = "WiFiSecurityAssessmentResponse";
                    _contractConstants.DataTypeWiFiSecurityHistoryRequest = "WiFiSecurityHistoryRequest";
                    _contractConstants.DataTypeWiFiSecurityHistoryResponse = "WiFiSecurityHistoryResponse";
                    // From here on, the data-type names carry the DeviceSecurity prefix instead of
                    // WiFiSecurity, in both the property and the value.
                    _contractConstants.DataTypeDeviceSecurityGetDeviceConfigRequest = "DeviceSecurityGetDeviceConfigRequest";
                    _contractConstants.DataTypeDeviceSecurityDeviceConfigResponse = "DeviceSecurityDeviceConfigResponse";
                    _contractConstants.DataTypeDeviceSecurityDeviceActivationResponse = "DeviceSecurityDeviceActivationResponse";
                    _contractConstants.DataTypeDeviceSecurityActivateDeviceRequest = "DeviceSecurityActivateDeviceRequest";
                    _contractConstants.DataTypeDeviceSecurityGetActivationStateRequest = "DeviceSecurityGetActivationStateRequest";
                    _contractConstants.DataTypeDeviceSecurityCHSConsoleUrlResponse = "DeviceSecurityCHSConsoleUrlResponse";
                    _contractConstants.DataTypeDeviceSecurityGetCHSProfileRequest = "DeviceSecurityGetCHSProfileRequest";
                    _contractConstants.DataTypeDeviceSecurityCHSProfileResponse = "DeviceSecurityCHSProfileResponse";
                    _contractConstants.DataTypeDeviceSecuritySetCHSEmailNotificationStateRequest = "DeviceSecuritySetCHSEmailNotificationStateRequest";
                    _contractConstants.DataTypeDeviceSecurityCHSCommonOperationResponse = "DeviceSecurityCHSCommonOperationResponse";
                    // Payload keys are the property name minus the Key prefix, so KeyPeriodNumber
                    // is PeriodNumber.
                    _contractConstants.KeyUserPreference = "UserPreference";
                    _contractConstants.KeyHasEverUsed = "HasEverUsed";
                    _contractConstants.KeySystemPolicy = "SystemPolicy";
                    _contractConstants.KeyIsSupported = "IsSupported";
                    _contractConstants.KeyIsEnabled = "IsEnabled";
                    _contractConstants.KeyLocationPermission = "LocationPermission";
                    _contractConstants.KeyWiFiName = "WiFiName";
                    _contractConstants.KeyIsConnected = "IsConnected";
                    // The assessment keys come in pairs, a plain key and a matching one ending in
                    // Code, for both level and reason.
                    _contractConstants.KeyAssessmentLevel = "AssessmentLevel";
                    _contractConstants.KeyAssessmentLevelCode = "AssessmentLevelCode";
                    _contractConstants.KeyAssessmentReason = "AssessmentReason";
                    _contractConstants.KeyAssessmentReasonCode = "AssessmentReasonCode";
                    _contractConstants.KeyPeriodType = "PeriodType";
                    _contractConstants.KeyPeriodNumber = "PeriodNumber";
                    _contractConstants.KeyRemoveDuplicate = "RemoveDuplicate";
                    _contractConstants.KeyOnlyIncludeAssessed = "OnlyIncludeAssessed";
                    _contractConstants.KeyConnectedTime = "ConnectedTime";
                    _contractConstants.KeyResponseDuration = "ResponseDuration";
                    _contractConstants.KeyConfig = "Config";
                    _contractConstants.KeyVulnerable = "Vulnerable";
                    // The five activation keys share the Activation prefix in both property name
                    // and value.
                    _contractConstants.KeyActivationError = "ActivationError";
                    _contractConstants.KeyActivationFamilyId = "ActivationFamilyId";
                    _contractConstants.KeyActivationNickname = "ActivationNickname";
                    _contractConstants.KeyActivationImageUrl = "ActivationImageUrl";
                    _contractConstants.KeyActivationInvitationCode = "ActivationInvitationCode";
                    _contractConstants.KeyCHSConsoleUrl = "CHSConsoleUrl";
                    _contractConstants.KeyOperationResult = "OperationResult";
                    _contractConstants.KeyEmailNotificationState = "EmailNotificationState";
                }
                // Returns the one shared instance, whether it was built just above or on an
                // earlier read.
                return _contractConstants;
            }
        }
        #endregion

        #region Contract Information
        /// <summary>
        /// Read-only to outside code and filled only by Get, like every property below.
        /// </summary>
        public string ContractName { get; private set; }
        public string ContractVersion { get; private set; }
        #endregion

        #region Contract Commands
        /// <summary>
        /// Twelve command-name strings. A new command needs both a property in this region and an
        /// assignment in Get, or it reads as null.
        /// </summary>
        public string CommandNameGetState { get; private set; }
        public string CommandNameSetState { get; private set; }
        public string CommandNameGetWiFiAssessment { get; private set; }
        public string CommandNameGetWiFiHistory { get; private set; }
        public string CommandNameGetDeviceConfig { get; private set; }
        public string CommandNameActivateDevice { get; private set; }
        public string CommandNameDeactivateDevice { get; private set; }
        public string CommandNameGetDeviceActivateState { get; private set; }        
        public string CommandNameGetCHSConsoleUrl { get; private set; }
        public string CommandNameGetCHSProfile { get; private set; }
        public string CommandNameStartCHSTrial { get; private set; }
        public string CommandNameSetEmailNotificationState { get; private set; }
        #endregion

        #region Contract Data Types
        /// <summary>
        /// Sixteen payload type names. Their prefixes split them into a WiFiSecurity group and a
        /// DeviceSecurity group.
        /// </summary>
        public string DataTypeWiFiSecurityGetStateRequest { get; private set; }
        public string DataTypeWiFiSecuritySetStateRequest { get; private set; }
        public string DataTypeWiFiSecurityStateResponse { get; private set; }
        public string DataTypeWiFiSecurityAssessmentResponse { get; private set; }
        public string DataTypeWiFiSecurityHistoryRequest { get; private set; }
        public string DataTypeWiFiSecurityHistoryResponse { get; private set; }
        public string DataTypeDeviceSecurityGetDeviceConfigRequest { get; private set; }
        public string DataTypeDeviceSecurityDeviceConfigResponse { get; private set; }
        public string DataTypeDeviceSecurityDeviceActivationResponse { get; private set; }
        public string DataTypeDeviceSecurityActivateDeviceRequest { get; private set; }
        public string DataTypeDeviceSecurityGetActivationStateRequest { get; private set; }
        public string DataTypeDeviceSecurityCHSConsoleUrlResponse { get; private set; }
        public string DataTypeDeviceSecurityGetCHSProfileRequest { get; private set; }
        public string DataTypeDeviceSecurityCHSProfileResponse { get; private set; }
        public string DataTypeDeviceSecuritySetCHSEmailNotificationStateRequest { get; private set; }
        public string DataTypeDeviceSecurityCHSCommonOperationResponse { get; private set; }
        #endregion

        #region Contract Keys
        /// <summary>
        /// Twenty-eight key strings, assigned in Get after the commands and data types.
        /// </summary>
        public string KeyUserPreference { get; private set; }
        public string KeyHasEverUsed { get; private set; }
        public string KeySystemPolicy { get; private set; }
        public string KeyIsSupported { get; private set; }
        public string KeyIsEnabled { get; private set; }
        public string KeyLocationPermission { get; private set; }
        public string KeyWiFiName { get; private set; }
        public string KeyIsConnected { get; private set; }
        public string KeyAssessmentLevel { get; private set; }
        public string KeyAssessmentLevelCode { get; private set; }
        public string KeyAssessmentReason { get; private set; }
        public string KeyAssessmentReasonCode { get; private set; }
        public string KeyPeriodType { get; private set; }
        public string KeyPeriodNumber { get; private set; }
        public string KeyRemoveDuplicate { get; private set; }
        public string KeyOnlyIncludeAssessed { get; private set; }
        public string KeyConnectedTime { get; private set; }
        public string KeyResponseDuration { get; private set; }
        public string KeyConfig { get; private set; }
        public string KeyVulnerable { get; private set; }
        public string KeyActivationError { get; private set; }
        public string KeyActivationFamilyId { get; private set; }
        public string KeyActivationNickname { get; private set; }
        public string KeyActivationImageUrl { get; private set; }
        public string KeyActivationInvitationCode { get; private set; }
        public string KeyCHSConsoleUrl { get; private set; }
        public string KeyOperationResult { get; private set; }
        public string KeyEmailNotificationState { get; private set; }
        #endregion
    }
}
