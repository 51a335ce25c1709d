/*
 * Callback delegates for effect changes and JSON property-change notices, plus a value struct
 * holding human presence settings in three groups: approach wake-up, presence leave lock and
 * privacy guard. Each group pairs a non-nullable capability flag with nullable applicability,
 * enablement and choice fields, so a value that was never filled in stays null instead of
 * defaulting to false or the first enum member. Option lists travel as comma-separated strings,
 * while the selected values use the RPC client's enum types.
 */
namespace GarneVel.InjectionObject.Components.RpcClients
{
    public delegate void DolbyEffectChangeEvent(long type, long value);

    public delegate void PropertyChanged(string json);

    public struct HumanPresenceDetectionSettingWrap
    {
        public AioSmartSenseHsaRpcClient.FeatureCapabilityType Capability;

        //approach wake up
        public bool ApproachCapable;
        public AioSmartSenseHsaRpcClient.ApplicableType? ApproachApplicable;
        public bool? ApproachEnabled;
        /// <summary>
        /// Text list of the allowed choices; ApproachDistance holds the selected one as an enum.
        /// </summary>
        public string ApproachDistanceOptionsInMm;
        public AioSmartSenseHsaRpcClient.ApproachDistanceType? ApproachDistance;
        public bool? ApproachDistanceAutoAdjust;


        //presence leave lock
        public bool PresenceLeaveCapable;
        public AioSmartSenseHsaRpcClient.ApplicableType? PresenceLeaveApplicable;
        public bool? PresenceLeaveEnabled;
        public string PresenceLeaveDistanceOptionsInMm; //separated with ",", i.e. "1000,2000,3000"
        public AioSmartSenseHsaRpcClient.PresenceLeaveDistanceType? PresenceLeaveDistance;
        public bool? PresenceLeaveDistanceAutoAdjust;
        public string PresenceLeaveWaitTimeOptionsInSec; //separated with ",", i.e. "1000,2000,3000"
        public AioSmartSenseHsaRpcClient.PresenceLeaveWaitTimeType? PresenceLeaveWaitTime;
        public AioSmartSenseHsaRpcClient.PresenceLeaveActionType? PresenceLeaveAction;

        //privacy guard
        public bool PrivacyGuardCapable;
        public AioSmartSenseHsaRpcClient.ApplicableType? PrivacyGuardApplicable;
        public bool? PrivacyGuardEnabled;
        public string PrivacyGuardDistanceOptionsInMm; //separated with ",", i.e. "1000,2000,3000"
        public AioSmartSenseHsaRpcClient.PrivacyGuardDistanceType? PrivacyGuardDistance;
        public AioSmartSenseHsaRpcClient.PrivacyGuardActionType? PrivacyGuardAction;

        public bool? FaceIdRegistered;

        public bool? HelloFaceSupported;   

    }
}
