/*
 * Declares plain data types for device settings: enums for approach and leave distances, wait
 * times, sensor kinds, video auto pause versions and postures, a flags enum of feature
 * capabilities, and structs grouping GPU, human presence detection and motion alert values. The
 * structs hold only public fields with no logic, and most presence fields are nullable so they can
 * stay unset.
 */
using System;

namespace SmartSenseHsaRpcClient
{
    public enum ApproachDistanceType
    {
        Near,
        Middle,
        Far
    }

    /// <summary>
    /// Each member is a distinct bit, so capabilities combine with bitwise OR, e.g. Approach |
    /// PresenceLeave gives 0x12.
    /// </summary>
    [Flags]
    public enum FeatureCapabilityType
    {
        None = 0,
        SensorType = 1,
        Approach = 2,
        ApproachDistance = 4,
        ApproachDistanceAdjust = 8,
        PresenceLeave = 0x10,
        PresenceLeaveWaitTime = 0x20,
        PresenceLeaveCameraAssist = 0x40,
        PresenceLeaveDistance = 0x80,
        PresenceLeaveDistanceAdjust = 0x100,
        VideoAutoPauseResume = 0x200,
        FaceIdRegistered = 0x400,
        YogaMode = 0x800
    }


    public struct GPUOCSetting
    {
        public UInt32 Capacity;
        public bool Enabled;
        public UInt32 Frequence;
    }


    public struct HumanPresenceDetectionSetting
    {
        public bool Capacity;
        public SensorType? SensorType;
        public bool? ApproachEnabled;
        public ApproachDistanceType? ApproachDistance;
        public bool? ApproachDistanceAutoAdjust;
        public bool? PresenceLeaveEnabled;
        /// <summary>
        /// Unlike its neighbours this is a plain UInt32, not nullable and not the
        /// PresenceLeaveWaitTimeType enum, so it defaults to 0.
        /// </summary>
        public UInt32 PresenceLeaveWaitTime;
        public bool? PresenceLeaveCameraAssist;
        public PresenceLeaveDistanceType? PresenceLeaveDistance;
        public bool? PresenceLeaveDistanceAutoAdjust;
        public bool? VideoAutoPauseResumeEnabled;
        public VideoAutoPauseResumeVersionType? VideoAutoPauseResumeVersion;
        public bool? FaceIdRegistered;
        public YogaModeType? EnabledYogaMode;
    }

    public struct MotionAlertSetting
    {
        public bool Capacity;
        public bool Enabled;
        public bool CameraAllowed;
        public TimeSpan AlarmDuration;
        public UInt32 PhotoNumber;
        public string PhotoAddress;
    }

    public enum PresenceLeaveDistanceType
    {
        Near,
        Middle,
        Far
    }

    public enum PresenceLeaveWaitTimeType
    {
        Short,
        Middle,
        Long
    }

    public enum SensorType
    {
        Unknown,
        /// <summary>
        /// Values are single bits, though the enum carries no Flags attribute.
        /// </summary>
        VL53L1 = 1,
        VL53L5 = 2,
        CVDSP = 4,
        ForwardingOnly = 8,
        Camera = 0x10
    }

    public enum VideoAutoPauseResumeVersionType
    {
        V0,
        V1
    }

    [Flags]
    public enum YogaModeType
    {
        None = 0,
        /// <summary>
        /// Takes the value 1 implicitly, following None.
        /// </summary>
        Clamshell,
        Stand = 2,
        Tent = 4,
        Pad = 8,
        /// <summary>
        /// These three are aliases sharing the values 2, 4 and 8, so ToString may return either
        /// name for them.
        /// </summary>
        TabletPC = Stand,
        ModeTent = Tent,
        ModePad = Pad
    }

}
