using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SmartSenseHsaRpcClient
{
    /// <summary>
    /// Human-presence detection client over the native HPD functions of NativeWrap: settings,
    /// their setters, a raw JSON request channel and a change event. A native failure throws
    /// Win32Exception.
    /// </summary>
    public sealed class HumanPresenceDetection : IDisposable
    {
        private IntPtr _rpcClient;
        private uint _version;

        public event EventHandler<HumanPresenceDetectionSetting> SettingUpdated;

        public HumanPresenceDetection()
        {
            NativeWrap.ActualClient.HPDRpcClientInitialize(out _rpcClient, OnSettingUpdated);
            NativeWrap.ActualClient.HPDRpcClientStartCallback(_rpcClient);
            NativeWrap.ActualClient.GetHPDVersion(_rpcClient, out _version);
        }

        public ulong Version => _version;

        public FeatureCapabilityType Capability
        {
            get
            {
                NativeWrap.ActualClient.GetHPDCapability(_rpcClient, out var capability);
                return capability;
            }
        }

        /// <summary>
        /// A value is null when the capability does not list its feature; the yoga mode is read
        /// only from clients that report it.
        /// </summary>
        public HumanPresenceDetectionSetting GetAllSetting()
        {
            var capability = Capability;
            uint capacity, sensorType, approachEnabled, approachDistance, approachAutoAdjust, leaveEnabled, leaveWaitTime,
                cameraAssist, leaveDistance, leaveAutoAdjust, videoAutoPause, faceIdRegistered, yogaMode = 0;
            if (Has(capability, FeatureCapabilityType.YogaMode))
            {
                NativeWrap.ActualClient.GetHPDAllSettingV2(_rpcClient, out capacity, out sensorType, out approachEnabled, out approachDistance,
                    out approachAutoAdjust, out leaveEnabled, out leaveWaitTime, out cameraAssist, out leaveDistance, out leaveAutoAdjust,
                    out videoAutoPause, out faceIdRegistered, out yogaMode);
            }
            else
            {
                NativeWrap.ActualClient.GetHPDAllSetting(_rpcClient, out capacity, out sensorType, out approachEnabled, out approachDistance,
                    out approachAutoAdjust, out leaveEnabled, out leaveWaitTime, out cameraAssist, out leaveDistance, out leaveAutoAdjust,
                    out videoAutoPause, out faceIdRegistered);
            }

            return new HumanPresenceDetectionSetting
            {
                Capacity = capacity != 0,
                SensorType = Has(capability, FeatureCapabilityType.SensorType) ? (SensorType?)sensorType : null,
                ApproachEnabled = Has(capability, FeatureCapabilityType.Approach) ? approachEnabled != 0 : (bool?)null,
                ApproachDistance = Has(capability, FeatureCapabilityType.ApproachDistance) ? (ApproachDistanceType?)approachDistance : null,
                ApproachDistanceAutoAdjust = Has(capability, FeatureCapabilityType.ApproachDistanceAdjust) ? approachAutoAdjust != 0 : (bool?)null,
                PresenceLeaveEnabled = Has(capability, FeatureCapabilityType.PresenceLeave) ? leaveEnabled != 0 : (bool?)null,
                PresenceLeaveWaitTime = leaveWaitTime,
                PresenceLeaveCameraAssist = Has(capability, FeatureCapabilityType.PresenceLeaveCameraAssist) ? cameraAssist != 0 : (bool?)null,
                PresenceLeaveDistance = Has(capability, FeatureCapabilityType.PresenceLeaveDistance) ? (PresenceLeaveDistanceType?)leaveDistance : null,
                PresenceLeaveDistanceAutoAdjust = Has(capability, FeatureCapabilityType.PresenceLeaveDistanceAdjust) ? leaveAutoAdjust != 0 : (bool?)null,
                VideoAutoPauseResumeEnabled = Has(capability, FeatureCapabilityType.VideoAutoPauseResume) ? videoAutoPause != 0 : (bool?)null,
                FaceIdRegistered = Has(capability, FeatureCapabilityType.FaceIdRegistered) ? faceIdRegistered != 0 : (bool?)null,
                EnabledYogaMode = Has(capability, FeatureCapabilityType.YogaMode) ? (YogaModeType?)yogaMode : null,
            };
        }

        public void ResetAllSetting() => NativeWrap.ActualClient.ResetHPDAllSetting(_rpcClient);

        public void SetApproachEnabled(bool enabled) => NativeWrap.ActualClient.SetHPDApproachEnabled(_rpcClient, enabled);

        public void SetApproachDistance(ApproachDistanceType distance) => NativeWrap.ActualClient.SetHPDApproachDistance(_rpcClient, distance);

        public void SetApproachDistanceAutoAdjust(bool enabled) => NativeWrap.ActualClient.SetHPDApproachDistanceAutoAdjust(_rpcClient, enabled);

        public void SetPresenceLeaveEnabled(bool enabled) => NativeWrap.ActualClient.SetHPDPresenceLeaveEnabled(_rpcClient, enabled);

        public void SetPresenceLeaveWaitTime(uint waitTime) => NativeWrap.ActualClient.SetHPDPresenceLeaveWaitTime(_rpcClient, waitTime);

        public void SetPresenceLeaveCameraAssist(bool enabled) => NativeWrap.ActualClient.SetHPDPresenceLeaveCameraAssist(_rpcClient, enabled);

        public void SetPresenceLeaveDistance(PresenceLeaveDistanceType distance) => NativeWrap.ActualClient.SetHPDPresenceLeaveDistance(_rpcClient, distance);

        public void SetPresenceLeaveDistanceAutoAdjust(bool enabled) => NativeWrap.ActualClient.SetHPDPresenceLeaveDistanceAutoAdjust(_rpcClient, enabled);

        public void SetVideoAutoPauseResume(bool enabled) => NativeWrap.ActualClient.SetHPDVideoAutoPauseResume(_rpcClient, enabled);

        public void SetEnabledYogaMode(YogaModeType yogaMode) => NativeWrap.ActualClient.SetHPDEnabledYogaModeV2(_rpcClient, yogaMode);

        /// <summary>
        /// Sends a JSON request to the service and returns its JSON answer (UTF-8 both ways).
        /// </summary>
        public unsafe string HandleRequest(string request)
        {
            string result = null;
            NativeWrap.AbstractClient.NativeResultCallback callback = (data, length) =>
            {
                result = data == null ? null : Encoding.UTF8.GetString(data, length);
            };
            NativeWrap.ActualClient.HandleNativeRequest(_rpcClient, Encoding.UTF8.GetBytes(request), callback);
            GC.KeepAlive(callback);
            return result;
        }

        private static bool Has(FeatureCapabilityType capability, FeatureCapabilityType feature)
        {
            return (capability & feature) == feature;
        }

        private void OnSettingUpdated()
        {
            SettingUpdated?.Invoke(this, GetAllSetting());
        }

        public void Dispose()
        {
            if (_rpcClient != IntPtr.Zero)
            {
                NativeWrap.ActualClient.HPDRpcClientStopCallback(_rpcClient);
                NativeWrap.ActualClient.HPDRpcClientClose(_rpcClient);
                _rpcClient = IntPtr.Zero;
            }
        }
    }
}
