/*
 * Wraps a native RPC client for human presence detection settings. The constructor opens a client
 * handle, registers OnSettingUpdated as its callback, starts callbacks and caches the service
 * version. GetAllSetting reads one native settings struct, merges its four capability bit fields
 * into a single FeatureCapabilityType mask, and fills each nullable property only when its bit is
 * set. Each Reset and Set method builds a zeroed _HPD_SET_SETTING whose Flag names the one item to
 * change and sends it through SetHPDSetting. Every one of these methods first calls
 * EnsureConnected, which rejects a zero handle, and Dispose and the finalizer both go through
 * ReleaseUnmanagedResources.
 */
using System;
using System.ComponentModel;
using static AioSmartSenseHsaRpcClient.NativeWrap;

namespace AioSmartSenseHsaRpcClient
{
    public sealed partial class HumanPresenceDetection : IDisposable
    {
        /// <summary>
        /// Client handle produced by HPDRpcClientInitialize and passed to every native call;
        /// EnsureConnected treats a zero value as closed.
        /// </summary>
        private nint _rpcClient;
        /// <summary>
        /// Read once in the constructor and never refreshed afterwards.
        /// </summary>
        private uint _version;

        /// <summary>
        /// Widens the cached uint to ulong and skips EnsureConnected, so it still returns the
        /// cached value when the handle is zero.
        /// </summary>
        public ulong Version => _version;

        /// <summary>
        /// Raised from OnSettingUpdated with a freshly read snapshot rather than a delta.
        /// </summary>
        public event EventHandler<HumanPresenceDetectionSetting> SettingUpdated;

        public HumanPresenceDetection()
        {
            // The order matters: the handle and the callback registration must exist before
            // callbacks are started, and the version read needs the handle.
            NativeWrap.ActualClient.HPDRpcClientInitialize(out _rpcClient, OnSettingUpdated);
            NativeWrap.ActualClient.HPDRpcClientStartCallback(_rpcClient);
            NativeWrap.ActualClient.GetHPDVersion(_rpcClient, out _version);
        }

        public HumanPresenceDetectionSetting GetAllSetting()
        {
            // Throws before any native call if the handle is zero.
            EnsureConnected();

            NativeWrap.ActualClient.GetHPDSettings(_rpcClient, out var settings);

            // Starts with an empty Capability mask and every nullable property null, so anything
            // not reported below stays null.
            var result = new HumanPresenceDetectionSetting();

            // Convert capability bits
            if (Convert.ToBoolean(settings.WakeCapability & _HPD_WAKE_CAPABILITY_FLAG.HPD_WC_APPLICABLE))
                result.Capability |= FeatureCapabilityType.ApproachApplicable;
            // Each test masks one native flag, and Convert.ToBoolean is true when the masked value
            // is nonzero; for example, a WakeCapability with HPD_WC_APPLICABLE and HPD_WC_DISTANCE
            // set yields ApproachApplicable | ApproachDistance.
            if (Convert.ToBoolean(settings.WakeCapability & _HPD_WAKE_CAPABILITY_FLAG.HPD_WC_ENABLED))
                result.Capability |= FeatureCapabilityType.ApproachEnabled;
            if (Convert.ToBoolean(settings.WakeCapability & _HPD_WAKE_CAPABILITY_FLAG.HPD_WC_DISTANCE_OPTIONS))
                result.Capability |= FeatureCapabilityType.ApproachDistanceOptions;
            if (Convert.ToBoolean(settings.WakeCapability & _HPD_WAKE_CAPABILITY_FLAG.HPD_WC_DISTANCE))
                result.Capability |= FeatureCapabilityType.ApproachDistance;
            if (Convert.ToBoolean(settings.WakeCapability & _HPD_WAKE_CAPABILITY_FLAG.HPD_WC_DISTANCE_AUTO_ADJUST))
                result.Capability |= FeatureCapabilityType.ApproachDistanceAutoAdjust;
            // Leave flags map onto the PresenceLeave members of the same combined mask, so a
            // single FeatureCapabilityType value describes all four native fields.
            if (Convert.ToBoolean(settings.LeaveCapability & _HPD_LEAVE_CAPABILITY_FLAG.HPD_LC_APPLICABLE))
                result.Capability |= FeatureCapabilityType.PresenceLeaveApplicable;
            if (Convert.ToBoolean(settings.LeaveCapability & _HPD_LEAVE_CAPABILITY_FLAG.HPD_LC_ENABLED))
                result.Capability |= FeatureCapabilityType.PresenceLeaveEnabled;
            if (Convert.ToBoolean(settings.LeaveCapability & _HPD_LEAVE_CAPABILITY_FLAG.HPD_LC_DISTANCE_OPTIONS))
                result.Capability |= FeatureCapabilityType.PresenceLeaveDistanceOptions;
            if (Convert.ToBoolean(settings.LeaveCapability & _HPD_LEAVE_CAPABILITY_FLAG.HPD_LC_DISTANCE))
                result.Capability |= FeatureCapabilityType.PresenceLeaveDistance;
            if (Convert.ToBoolean(settings.LeaveCapability & _HPD_LEAVE_CAPABILITY_FLAG.HPD_LC_DISTANCE_AUTO_ADJUST))
                result.Capability |= FeatureCapabilityType.PresenceLeaveDistanceAutoAdjust;
            if (Convert.ToBoolean(settings.LeaveCapability & _HPD_LEAVE_CAPABILITY_FLAG.HPD_LC_TIMEOUT_OPTIONS))
                result.Capability |= FeatureCapabilityType.PresenceLeaveWaitTimeOptions;
            if (Convert.ToBoolean(settings.LeaveCapability & _HPD_LEAVE_CAPABILITY_FLAG.HPD_LC_TIMEOUT))
                result.Capability |= FeatureCapabilityType.PresenceLeaveWaitTime;
            if (Convert.ToBoolean(settings.LeaveCapability & _HPD_LEAVE_CAPABILITY_FLAG.HPD_LC_ACTION))
                result.Capability |= FeatureCapabilityType.PresenceLeaveAction;
            if (Convert.ToBoolean(settings.PrivacyGuardCapability & _HPD_PRIVACY_GUARD_CAPABILITY_FLAG.HPD_PGC_APPLICABLE))
                result.Capability |= FeatureCapabilityType.PrivacyGuardApplicable;
            if (Convert.ToBoolean(settings.PrivacyGuardCapability & _HPD_PRIVACY_GUARD_CAPABILITY_FLAG.HPD_PGC_ENABLED))
                result.Capability |= FeatureCapabilityType.PrivacyGuardEnabled;
            if (Convert.ToBoolean(settings.PrivacyGuardCapability & _HPD_PRIVACY_GUARD_CAPABILITY_FLAG.HPD_PGC_DISTANCE_OPTIONS))
                result.Capability |= FeatureCapabilityType.PrivacyGuardDistanceOptions;
            if (Convert.ToBoolean(settings.PrivacyGuardCapability & _HPD_PRIVACY_GUARD_CAPABILITY_FLAG.HPD_PGC_DISTANCE))
                result.Capability |= FeatureCapabilityType.PrivacyGuardDistance;
            if (Convert.ToBoolean(settings.PrivacyGuardCapability & _HPD_PRIVACY_GUARD_CAPABILITY_FLAG.HPD_PGC_ACTION))
                result.Capability |= FeatureCapabilityType.PrivacyGuardAction;
            // The privacy guard and others flags are merged the same way into the same mask.
            if (Convert.ToBoolean(settings.OthersCapability & _HPD_OTHERS_CAPABILITY_FLAG.HPD_OC_FACEID_REGISTERED))
                result.Capability |= FeatureCapabilityType.FaceIdRegistered;
            // The reserved bit of the others capability is exposed as HelloFaceSupported.
            if (Convert.ToBoolean(settings.OthersCapability & _HPD_OTHERS_CAPABILITY_FLAG.HPD_OC_RESERVED1))
                result.Capability |= FeatureCapabilityType.HelloFaceSupported;

            // The Capable values are copied unconditionally; every following value is gated on its
            // capability bit and becomes null when that bit is clear.
            result.ApproachCapable = settings.WakeCapable;
            // This cast is unchecked, so a native number that is not a defined ApplicableType
            // member passes through unchanged.
            result.ApproachApplicable = (result.Capability & FeatureCapabilityType.ApproachApplicable) == 0 ? null : (ApplicableType)settings.WakeApplicable;
            result.ApproachEnabled = (result.Capability & FeatureCapabilityType.ApproachEnabled) == 0 ? null : settings.WakeEnabled;
            if ((result.Capability & FeatureCapabilityType.ApproachDistanceOptions) != 0)
            {
                // Only indices 0 to 2 are read; when the options bit is clear, the three option
                // properties keep their defaults instead of becoming null.
                result.ApproachDistanceOption1InMm = settings.WakeDistanceOptions[0];
                result.ApproachDistanceOption2InMm = settings.WakeDistanceOptions[1];
                result.ApproachDistanceOption3InMm = settings.WakeDistanceOptions[2];
            }
            // The checked cast throws OverflowException when the native number does not fit the
            // enum's underlying type, and that exception escapes GetAllSetting; numbers that fit
            // but match no defined member are accepted.
            result.ApproachDistance = (result.Capability & FeatureCapabilityType.ApproachDistance) == 0 ? null : checked((ApproachDistanceType)settings.WakeDistance);
            result.ApproachDistanceAutoAdjust = (result.Capability & FeatureCapabilityType.ApproachDistanceAutoAdjust) == 0 ? null : settings.WakeDistanceAutoAdjust;
            result.PresenceLeaveCapable = settings.LeaveCapable;
            result.PresenceLeaveApplicable = (result.Capability & FeatureCapabilityType.PresenceLeaveApplicable) == 0 ? null : (ApplicableType)settings.LeaveApplicable;
            result.PresenceLeaveEnabled = (result.Capability & FeatureCapabilityType.PresenceLeaveEnabled) == 0 ? null : settings.LeaveEnabled;
            if ((result.Capability & FeatureCapabilityType.PresenceLeaveDistanceOptions) != 0)
            {
                result.PresenceLeaveDistanceOption1InMm = settings.LeaveDistanceOptions[0];
                result.PresenceLeaveDistanceOption2InMm = settings.LeaveDistanceOptions[1];
                result.PresenceLeaveDistanceOption3InMm = settings.LeaveDistanceOptions[2];
            }
            result.PresenceLeaveDistance = (result.Capability & FeatureCapabilityType.PresenceLeaveDistance) == 0 ? null : checked((PresenceLeaveDistanceType)settings.LeaveDistance);
            // The native leave auto-adjust value is numeric, so any nonzero value reads as true,
            // unlike the wake value, which is assigned directly.
            result.PresenceLeaveDistanceAutoAdjust = (result.Capability & FeatureCapabilityType.PresenceLeaveDistanceAutoAdjust) == 0 ? null : Convert.ToBoolean(settings.LeaveDistanceAutoAdjust);
            if ((result.Capability & FeatureCapabilityType.PresenceLeaveWaitTimeOptions) != 0)
            {
                result.PresenceLeaveWaitTimeOption1InSec = settings.LeaveTimeoutOptions[0];
                result.PresenceLeaveWaitTimeOption2InSec = settings.LeaveTimeoutOptions[1];
                result.PresenceLeaveWaitTimeOption3InSec = settings.LeaveTimeoutOptions[2];
            }
            // Wait time and leave action use the same checked enum conversion as the distance
            // above.
            result.PresenceLeaveWaitTime = (result.Capability & FeatureCapabilityType.PresenceLeaveWaitTime) == 0 ? null : checked((PresenceLeaveWaitTimeType)settings.LeaveTimeout);
            result.PresenceLeaveAction = (result.Capability & FeatureCapabilityType.PresenceLeaveAction) == 0 ? null : checked((PresenceLeaveActionType)settings.LeaveAction);
            result.PrivacyGuardCapable = settings.PrivacyGuardCapable;
            result.PrivacyGuardApplicable = (result.Capability & FeatureCapabilityType.PrivacyGuardApplicable) == 0 ? null : (ApplicableType)settings.PrivacyGuardApplicable;
            result.PrivacyGuardEnabled = (result.Capability & FeatureCapabilityType.PrivacyGuardEnabled) == 0 ? null : settings.PrivacyGuardEnabled;
            if ((result.Capability & FeatureCapabilityType.PrivacyGuardDistanceOptions) != 0)
            {
                result.PrivacyGuardDistanceOption1InMm = settings.PrivacyGuardDistanceOptions[0];
                result.PrivacyGuardDistanceOption2InMm = settings.PrivacyGuardDistanceOptions[1];
                result.PrivacyGuardDistanceOption3InMm = settings.PrivacyGuardDistanceOptions[2];
            }
            // Privacy guard distance and action also go through checked enum conversions.
            result.PrivacyGuardDistance = (result.Capability & FeatureCapabilityType.PrivacyGuardDistance) == 0 ? null : checked((PrivacyGuardDistanceType)settings.PrivacyGuardDistance);
            result.PrivacyGuardAction = (result.Capability & FeatureCapabilityType.PrivacyGuardAction) == 0 ? null : checked((PrivacyGuardActionType)settings.PrivacyGuardAction);
            result.FaceIdRegistered = (result.Capability & FeatureCapabilityType.FaceIdRegistered) == 0 ? null : settings.OthersFaceIdRegistered;
            // Only the lowest bit of OthersReserved1 is taken, so a value of 2 reads as false and
            // 3 reads as true.
            result.HelloFaceSupported = (result.Capability & FeatureCapabilityType.HelloFaceSupported) == 0 ? null : Convert.ToBoolean(settings.OthersReserved1 & 1u);

            return result;
        }

        public void ResetAllSetting()
        {
            EnsureConnected();

            // default() zeroes every field, including values, so a reset request carries no
            // payload and only Flag selects what is reset.
            var param = default(_HPD_SET_SETTING);
            param.Version = (uint)0;
            param.Flag = _HPD_SET_SETTING_FLAG.HPD_SS_ALL_RESET;

            NativeWrap.ActualClient.SetHPDSetting(_rpcClient, param);
        }

        public void ResetApproachSetting()
        {
            EnsureConnected();

            var param = default(_HPD_SET_SETTING);
            param.Version = (uint)0;
            // Same request shape as ResetAllSetting; only the reset flag differs.
            param.Flag = _HPD_SET_SETTING_FLAG.HPD_SS_WAKE_RESET;

            NativeWrap.ActualClient.SetHPDSetting(_rpcClient, param);
        }

        public void ResetPresentLeaveSetting()
        {
            EnsureConnected();

            var param = default(_HPD_SET_SETTING);
            param.Version = (uint)0;
            param.Flag = _HPD_SET_SETTING_FLAG.HPD_SS_LEAVE_RESET;

            NativeWrap.ActualClient.SetHPDSetting(_rpcClient, param);
        }

        public void ResetPrivacyGuardSetting()
        {
            EnsureConnected();

            var param = default(_HPD_SET_SETTING);
            param.Version = (uint)0;
            param.Flag = _HPD_SET_SETTING_FLAG.HPD_SS_PRIVACY_GUARD_RESET;

            NativeWrap.ActualClient.SetHPDSetting(_rpcClient, param);
        }

        public void SetApproachEnabled(bool enabled)
        {
            EnsureConnected();

            var param = default(_HPD_SET_SETTING);
            param.Version = (uint)0;
            param.Flag = _HPD_SET_SETTING_FLAG.HPD_SS_WAKE_ENABLED;
            // Flag tells the receiver which union member holds the new value, so Flag and the
            // member set here must stay paired.
            param.values = new _HPD_SET_SETTING_UNION { WakeEnabled = enabled };

            NativeWrap.ActualClient.SetHPDSetting(_rpcClient, param);
        }

        public void SetApproachDistance(ApproachDistanceType distance)
        {
            EnsureConnected();

            var param = default(_HPD_SET_SETTING);
            param.Version = (uint)0;
            param.Flag = _HPD_SET_SETTING_FLAG.HPD_SS_WAKE_DISTANCE;
            // The enum is narrowed to int and then to uint under checked arithmetic, so a negative
            // member such as -1 throws OverflowException before anything is sent; 0, 1 and 2 pass
            // through unchanged.
            param.values = new _HPD_SET_SETTING_UNION { WakeDistance = checked((uint)(int)distance) };

            NativeWrap.ActualClient.SetHPDSetting(_rpcClient, param);
        }

        public void SetApproachDistanceAutoAdjust(bool enabled)
        {
            EnsureConnected();

            var param = default(_HPD_SET_SETTING);
            param.Version = (uint)0;
            param.Flag = _HPD_SET_SETTING_FLAG.HPD_SS_WAKE_DISTANCE_AUTO_ADJUST;
            // The wake auto-adjust member is set as a bool here, while the leave counterpart below
            // is sent as a uint.
            param.values = new _HPD_SET_SETTING_UNION { WakeDistanceAutoAdjust = enabled };

            NativeWrap.ActualClient.SetHPDSetting(_rpcClient, param);
        }

        public void SetPresenceLeaveEnabled(bool enabled)
        {
            EnsureConnected();

            var param = default(_HPD_SET_SETTING);
            param.Version = (uint)0;
            param.Flag = _HPD_SET_SETTING_FLAG.HPD_SS_LEAVE_ENABLED;
            param.values = new _HPD_SET_SETTING_UNION { LeaveEnabled = enabled };

            NativeWrap.ActualClient.SetHPDSetting(_rpcClient, param);
        }

        public void SetPresenceLeaveWaitTime(PresenceLeaveWaitTimeType waitTime)
        {
            EnsureConnected();

            var param = default(_HPD_SET_SETTING);
            param.Version = (uint)0;
            param.Flag = _HPD_SET_SETTING_FLAG.HPD_SS_LEAVE_TIMEOUT;
            // Same checked int-to-uint conversion as SetApproachDistance, so negative wait-time
            // members throw before the call.
            param.values = new _HPD_SET_SETTING_UNION { LeaveTimeout = checked((uint)(int)waitTime) };

            NativeWrap.ActualClient.SetHPDSetting(_rpcClient, param);
        }

        public void SetPresenceLeaveDistance(PresenceLeaveDistanceType distance)
        {
            EnsureConnected();

            var param = default(_HPD_SET_SETTING);
            param.Version = (uint)0;
            param.Flag = _HPD_SET_SETTING_FLAG.HPD_SS_LEAVE_DISTANCE;
            param.values = new _HPD_SET_SETTING_UNION { LeaveDistance = checked((uint)(int)distance) };

            NativeWrap.ActualClient.SetHPDSetting(_rpcClient, param);
        }

        public void SetPresenceLeaveAction(PresenceLeaveActionType action)
        {
            EnsureConnected();

            var param = default(_HPD_SET_SETTING);
            param.Version = (uint)0;
            param.Flag = _HPD_SET_SETTING_FLAG.HPD_SS_LEAVE_ACTION;
            param.values = new _HPD_SET_SETTING_UNION { LeaveAction = checked((uint)(int)action) };

            NativeWrap.ActualClient.SetHPDSetting(_rpcClient, param);
        }

        public void SetPresenceLeaveDistanceAutoAdjust(bool enabled)
        {
            EnsureConnected();

            var param = default(_HPD_SET_SETTING);
            param.Version = (uint)0;
            param.Flag = _HPD_SET_SETTING_FLAG.HPD_SS_LEAVE_DISTANCE_AUTO_ADJUST;
            // The bool is encoded as 1 or 0 because this union member is numeric, matching how
            // GetAllSetting decodes the value with Convert.ToBoolean.
            param.values = new _HPD_SET_SETTING_UNION { LeaveDistanceAutoAdjust = checked((uint)(enabled ? 1 : 0)) };

            NativeWrap.ActualClient.SetHPDSetting(_rpcClient, param);
        }

        public void SetPrivacyGuardEnabled(bool enabled)
        {
            EnsureConnected();

            var param = default(_HPD_SET_SETTING);
            param.Version = (uint)0;
            param.Flag = _HPD_SET_SETTING_FLAG.HPD_SS_PRIVACY_GUARD_ENABLED;
            // Privacy guard setters follow the same flag-plus-member pattern as the approach and
            // leave setters.
            param.values = new _HPD_SET_SETTING_UNION { PrivacyGuardEnabled = enabled };

            NativeWrap.ActualClient.SetHPDSetting(_rpcClient, param);
        }

        public void SetPrivacyGuardDistance(PrivacyGuardDistanceType distance)
        {
            EnsureConnected();

            var param = default(_HPD_SET_SETTING);
            param.Version = (uint)0;
            param.Flag = _HPD_SET_SETTING_FLAG.HPD_SS_PRIVACY_GUARD_DISTANCE;
            param.values = new _HPD_SET_SETTING_UNION { PrivacyGuardDistance = checked((uint)(int)distance) };

            NativeWrap.ActualClient.SetHPDSetting(_rpcClient, param);
        }

        public void SetPrivacyGuardAction(PrivacyGuardActionType action)
        {
            EnsureConnected();

            var param = default(_HPD_SET_SETTING);
            param.Version = (uint)0;
            param.Flag = _HPD_SET_SETTING_FLAG.HPD_SS_PRIVACY_GUARD_ACTION;
            param.values = new _HPD_SET_SETTING_UNION { PrivacyGuardAction = checked((uint)(int)action) };

            NativeWrap.ActualClient.SetHPDSetting(_rpcClient, param);
        }

        /// <summary>
        /// Invoked through the delegate registered in the constructor; it takes no payload, so the
        /// current state is re-read over RPC.
        /// </summary>
        private void OnSettingUpdated()
        {
            try
            {
                // With the null-conditional call, GetAllSetting is not evaluated at all when there
                // are no subscribers, so no RPC happens in that case.
                SettingUpdated?.Invoke(this, GetAllSetting());
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            ReleaseUnmanagedResources();
            // Stops the finalizer from running, so ReleaseUnmanagedResources is not called a
            // second time for an object that was already disposed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only for instances that were never disposed and calls the same release path as
        /// Dispose.
        /// </summary>
        ~HumanPresenceDetection()
        {
            ReleaseUnmanagedResources();
        }

        private void EnsureConnected()
        {
            // Only a zero handle is rejected; any nonzero value is passed to the native calls as
            // is.
            if (_rpcClient == IntPtr.Zero)
            {
                throw new Win32Exception(19, "RO_E_CLOSED, The object has been closed.");
            }
        }
    }
}
