/*
 * Declares the caller-facing enums and settings struct, which are kept apart from the native
 * layouts and use their own numbering. For example, applicability here counts 0 to 4 instead of
 * using bit flags. Every per-feature setting except the Capable fields is nullable.
 */
using System;

namespace AioSmartSenseHsaRpcClient
{
    /// <summary>
    /// Plain sequential values, not flags. Zero is Unknown here, whereas in
    /// _HPD_ALL_APPLICABLE_FLAG zero means applicable, so values cannot be cast across directly.
    /// </summary>
    public enum ApplicableType : int
    {
        Unknown = 0,
        Applicable = 1,
        NotInLandscape = 2,
        SensorNotWork = 3,
        Policy = 4,
    };

    public enum ApproachDistanceType : int
    {
        Near = 0,
        Middle = 1,
        Far = 2,
    };

    public enum PresenceLeaveDistanceType : int
    {
        Near = 0,
        Middle = 1,
        Far = 2,
    };

    public enum PresenceLeaveWaitTimeType : int
    {
        Short = 0,
        Middle = 1,
        Long = 2,
    };

    public enum PresenceLeaveActionType : int
    {
        Standby = 0,
        Lock = 1,
    };

    /// <summary>
    /// Middle is 2 and Far is 1, the reverse of the approach and leave distance enums, so code that
    /// maps positions must not assume a shared order.
    /// </summary>
    public enum PrivacyGuardDistanceType : int
    {
        Short = 0,
        Far = 1,
        Middle = 2,
    };

    public enum PrivacyGuardActionType : int
    {
        BlurAndAlert = 0,
        Alert = 1,
    };

    /// <summary>
    /// Single-bit values that combine with OR. Their numeric order does not follow the listing: the
    /// wait-time bits 0x80 and 0x100 sit between PresenceLeaveEnabled 0x40 and
    /// PresenceLeaveDistanceOptions 0x200. Approach bits 0x01 to 0x10 line up with the wake
    /// capability flags, but the leave, privacy guard and face ID bits are shifted and need
    /// remapping.
    /// </summary>
    public enum FeatureCapabilityType : uint
    {
        None = 0,
        ApproachApplicable = 0x00000001,
        ApproachEnabled = 0x00000002,
        ApproachDistanceOptions = 0x00000004,
        ApproachDistance = 0x00000008,
        ApproachDistanceAutoAdjust = 0x00000010,

        PresenceLeaveApplicable = 0x00000020,
        PresenceLeaveEnabled = 0x00000040,
        PresenceLeaveDistanceOptions = 0x00000200,
        PresenceLeaveDistance = 0x00000400,
        PresenceLeaveDistanceAutoAdjust = 0x00000800,
        PresenceLeaveWaitTimeOptions = 0x00000080,
        PresenceLeaveWaitTime = 0x00000100,
        PresenceLeaveAction = 0x00001000,

        PrivacyGuardApplicable = 0x00002000,
        PrivacyGuardEnabled = 0x00004000,
        PrivacyGuardDistanceOptions = 0x00008000,
        PrivacyGuardDistance = 0x00010000,
        PrivacyGuardAction = 0x00020000,

        FaceIdRegistered = 0x00040000,
        HelloFaceSupported = 0x00080000
    };

    /// <summary>
    /// Capability carries FeatureCapabilityType bits and the three Capable fields are plain bools.
    /// Every other field is nullable, so it can hold no value. Option fields hold numbers whose
    /// units the names give as millimetres or seconds.
    /// </summary>
    public struct HumanPresenceDetectionSetting
    {
        public FeatureCapabilityType Capability;

        public bool ApproachCapable;

        public Nullable<ApplicableType> ApproachApplicable;

        public Nullable<bool> ApproachEnabled;

        public Nullable<uint> ApproachDistanceOption1InMm;

        public Nullable<uint> ApproachDistanceOption2InMm;

        public Nullable<uint> ApproachDistanceOption3InMm;

        public Nullable<ApproachDistanceType> ApproachDistance;

        public Nullable<bool> ApproachDistanceAutoAdjust;

        public bool PresenceLeaveCapable;

        public Nullable<ApplicableType> PresenceLeaveApplicable;

        public Nullable<bool> PresenceLeaveEnabled;

        public Nullable<uint> PresenceLeaveDistanceOption1InMm;

        public Nullable<uint> PresenceLeaveDistanceOption2InMm;

        public Nullable<uint> PresenceLeaveDistanceOption3InMm;

        public Nullable<PresenceLeaveDistanceType> PresenceLeaveDistance;

        public Nullable<bool> PresenceLeaveDistanceAutoAdjust;

        public Nullable<uint> PresenceLeaveWaitTimeOption1InSec;

        public Nullable<uint> PresenceLeaveWaitTimeOption2InSec;

        public Nullable<uint> PresenceLeaveWaitTimeOption3InSec;

        public Nullable<PresenceLeaveWaitTimeType> PresenceLeaveWaitTime;

        public Nullable<PresenceLeaveActionType> PresenceLeaveAction;

        public bool PrivacyGuardCapable;

        public Nullable<ApplicableType> PrivacyGuardApplicable;

        public Nullable<bool> PrivacyGuardEnabled;

        public Nullable<uint> PrivacyGuardDistanceOption1InMm;

        public Nullable<uint> PrivacyGuardDistanceOption2InMm;

        public Nullable<uint> PrivacyGuardDistanceOption3InMm;

        public Nullable<PrivacyGuardDistanceType> PrivacyGuardDistance;

        public Nullable<PrivacyGuardActionType> PrivacyGuardAction;

        public Nullable<bool> FaceIdRegistered;

        public Nullable<bool> HelloFaceSupported;
    };
}
