/*
 * Exposes a presence-detection sensor service as JSON and status-code methods, and forwards its
 * setting changes as "StatusUpdated" events. Each instance creates its own HumanPresenceDetection
 * client in Init. When creation fails, the client stays null, and calls report -255 instead of
 * throwing. Setters return 0 on success, -255 without a client, -2 for a value outside the
 * matching enum, and -1 when the call throws. Every setting snapshot is built by hand with
 * string.Format into one JSON shape, both from GetAllSetting and from the SettingUpdated handler.
 * ReConnect drops the current client and builds a new one.
 */
using System;
using System.Runtime.InteropServices;
using GarneVel.InjectionObject.Components.Shared;
using SmartSenseHsaRpcClient;

namespace GarneVel.InjectionObject.Components.RpcClients
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public sealed class HumanPresenceDetectionRpcClient : EventListener
    {
        /// <summary>
        /// Null whenever Init could not create the client. Every public method checks for this
        /// case.
        /// </summary>
        private HumanPresenceDetection _rpcClient;

        public event EventHandler<string> StatusUpdated;
        /// <summary>
        /// Counts how many times RpcClient_SettingUpdated has been attached, minus detach calls.
        /// ReConnect and Disconnect read it to decide whether to detach.
        /// </summary>
        public int EventUsedCount { get; set; }

        public HumanPresenceDetectionRpcClient()
        {
            // Init runs before the event wiring, so a failed client still leaves StatusUpdated
            // dispatching to listeners.
            Init();

            StatusUpdated += DispatchEvent;
        }

        public int RegisterCallback()
        {
            try
            {
                if (_rpcClient != null)
                {
                    // Each call attaches the same handler again, so after two calls every setting
                    // update is formatted and dispatched twice.
                    _rpcClient.SettingUpdated += RpcClient_SettingUpdated;
                    ++EventUsedCount;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error(@"HumanPresenceDetectionRpcClient RegisterCallback error:" + e.Message);
            }

            // The count is returned even without a client, in which case it is unchanged.
            return EventUsedCount;
        }

        public int UnRegisterCallback()
        {
            try
            {
                if (_rpcClient != null)
                {
                    _rpcClient.SettingUpdated -= RpcClient_SettingUpdated;
                    // The count is lowered whenever a client exists, whether or not the handler
                    // was attached.
                    --EventUsedCount;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error(@"HumanPresenceDetectionRpcClient UnRegisterCallback error:" + e.Message);
            }

            return EventUsedCount;
        }

        public string GetAllSetting()
        {
            // Doubled braces are literal braces in string.Format. The sixteen slots fill a flat
            // JSON object whose last field, errorCode, tells callers which path produced it.
            var format = @"{{""capacity"": {0},""capability"": {1},""sensorType"":{2},""approachEnabled"":{3},""approachDistance"":{4},""approachDistanceAutoAdjust"":{5},""presenceLeaveEnabled"":{6}, ""presenceLeaveWaitTime"":{7},""presenceLeaveCameraAssist"":{8},""presenceLeaveDistance"":{9}, ""presenceLeaveDistanceAutoAdjust"":{10}, ""videoAutoPauseResumeEnabled"":{11}, ""faceIdRegistered"":{12}, ""videoAutoPauseResumeVersion"":{13}, ""enabledYogaMode"":{14}, ""errorCode"":{15}}}";

            try
            {
                if (_rpcClient != null)
                {
                    var setting = _rpcClient.GetAllSetting();
                    // Capability comes from the client, not from the snapshot. Nullable booleans
                    // become null, true or false, and nullable enums become their integer value or
                    // null. Slot 7, presenceLeaveWaitTime, is always written as null.
                    var data = string.Format(format,
                        setting.Capacity ? "true" : "false",
                        (int)_rpcClient.Capability,
                        setting.SensorType == null ? "null" : ((int)setting.SensorType).ToString(),
                        setting.ApproachEnabled == null ? "null" : (bool)setting.ApproachEnabled ? "true" : "false",
                        setting.ApproachDistance == null ? "null" : ((int)setting.ApproachDistance).ToString(),
                        setting.ApproachDistanceAutoAdjust == null ? "null" : (bool)setting.ApproachDistanceAutoAdjust ? "true" : "false",
                        setting.PresenceLeaveEnabled == null ? "null" : (bool)setting.PresenceLeaveEnabled ? "true" : "false",
                        "null",
                        setting.PresenceLeaveCameraAssist == null ? "null" : (bool)setting.PresenceLeaveCameraAssist ? "true" : "false",
                        setting.PresenceLeaveDistance == null ? "null" : ((int)setting.PresenceLeaveDistance).ToString(),
                        setting.PresenceLeaveDistanceAutoAdjust == null ? "null" : (bool)setting.PresenceLeaveDistanceAutoAdjust ? "true" : "false",
                        setting.VideoAutoPauseResumeEnabled == null ? "null" : (bool)setting.VideoAutoPauseResumeEnabled ? "true" : "false",
                        setting.FaceIdRegistered == null ? "null" : (bool)setting.FaceIdRegistered ? "true" : "false",
                        setting.VideoAutoPauseResumeVersion == null ? "null" : ((int)setting.VideoAutoPauseResumeVersion).ToString(),
                        setting.EnabledYogaMode == null ? "null" : ((int)setting.EnabledYogaMode).ToString(),
                        "0"
                    );
                    return data;
                }
                else
                {
                    // Without a client, capacity is false, capability is 0, all optional fields
                    // are null and errorCode is -255.
                    var data = string.Format(format,
                        "false",
                        0,
                        "null",
                        "null",
                        "null",
                        "null",
                        "null",
                        "null",
                        "null",
                        "null",
                        "null",
                        "null",
                        "null",
                        "null",
                        "null",
                        "-255");
                    return data;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error(@"Failed to GetAllSetting " + e.Message);
                // Same shape as the no-client case, but errorCode -1 marks a call that threw.
                var data = string.Format(format,
                    "false",
                    0,
                    "null",
                    "null",
                    "null",
                    "null",
                    "null",
                    "null",
                    "null",
                    "null",
                    "null",
                    "null",
                    "null",
                    "null",
                    "null",
                    "-1");
                return data;
            }
        }

        public long ResetAllSetting()
        {
            // 0 means the reset call returned normally, -255 means there was no client, and -1
            // means the call threw.
            int Status = 0;
            try
            {
                if (_rpcClient != null)
                {
                    _rpcClient.ResetAllSetting();
                }
                else
                {
                    Status = -255;
                    LogUtil.Logger.Error(@"Failed to ResetAllSetting " + Status);
                }
            }
            catch (Exception e)
            {
                Status = -1;
                LogUtil.Logger.Error(@"HumanPresenceDetectionRpcClient ResetAllSetting error:" + e.Message);
            }

            return Status;
        }

        public long SetApproachEnabled(bool enabled)
        {
            int status = 0;
            try
            {
                if (_rpcClient != null)
                {
                    _rpcClient.SetApproachEnabled(enabled);
                }
                else
                {
                    status = -255;
                    LogUtil.Logger.Error(@"Failed to SetApproachEnabled status " + status);
                }
            }
            catch (Exception e)
            {
                status = -1;
                LogUtil.Logger.Error(@"HumanPresenceDetectionRpcClient SetApproachEnabled error:" + e.Message);
            }

            return status;
        }

        public long SetApproachDistance(int distance)
        {
            int status = 0;
            try
            {
                if (_rpcClient != null)
                {
                    // Only integers that name a member of ApproachDistanceType reach the client.
                    // Any other integer returns -2 without a call.
                    if (Enum.IsDefined(typeof(ApproachDistanceType), distance))
                    {
                        _rpcClient.SetApproachDistance((ApproachDistanceType)distance);
                    }
                    else
                    {
                        status = -2;
                        LogUtil.Logger.Error(@"Failed to SetApproachDistance " + status);
                    }
                }
                else
                {
                    status = -255;
                    LogUtil.Logger.Error(@"Failed to SetApproachDistance " + status);
                }


            }
            catch (Exception e)
            {
                status = -1;
                LogUtil.Logger.Error(@"HumanPresenceDetectionRpcClient SetApproachDistance error:" + e.Message);
            }

            return status;
        }

        public long SetApproachDistanceAutoAdjust(bool enabled)
        {
            int status = 0;
            try
            {
                if (_rpcClient != null)
                {
                    _rpcClient.SetApproachDistanceAutoAdjust(enabled);
                }
                else
                {
                    status = -255;
                    LogUtil.Logger.Error(@"Failed to SetApproachDistanceAutoAdjust " + status);
                }
            }
            catch (Exception e)
            {
                status = -1;
                LogUtil.Logger.Error(@"HumanPresenceDetectionRpcClient SetApproachDistanceAutoAdjust error:" + e.Message);
            }

            return status;
        }

        public long SetPresenceLeaveEnabled(bool enabled)
        {
            int status = 0;
            try
            {
                if (_rpcClient != null)
                {
                    _rpcClient.SetPresenceLeaveEnabled(enabled);
                }
                else
                {
                    status = -255;
                    LogUtil.Logger.Error(@"Failed to SetPresenceLeaveEnabled " + status);
                }
            }
            catch (Exception e)
            {
                status = -1;
                LogUtil.Logger.Error(@"HumanPresenceDetectionRpcClient SetPresenceLeaveEnabled error:" + e.Message);
            }

            return status;
        }

        public long SetPresenceLeaveWaitTime(int waitTime)
        {
            int status = 0;
            try
            {
                if (_rpcClient != null)
                {
                    // Validated against PresenceLeaveWaitTimeType, but passed on as a uint rather
                    // than as that enum.
                    if (Enum.IsDefined(typeof(PresenceLeaveWaitTimeType), waitTime))
                    {
                        // The cast to uint cannot wrap here, because a value that passed the check
                        // above is an integer the enum defines.
                        _rpcClient.SetPresenceLeaveWaitTime((uint)waitTime);
                    }
                    else
                    {
                        status = -2;
                        LogUtil.Logger.Error(@"Failed to SetPresenceLeaveWaitTime " + status);
                    }
                }
                else
                {
                    status = -255;
                    LogUtil.Logger.Error(@"Failed to SetPresenceLeaveWaitTime " + status);
                }
            }
            catch (Exception e)
            {
                status = -1;
                LogUtil.Logger.Error(@"HumanPresenceDetectionRpcClient SetPresenceLeaveWaitTime error:" + e.Message);
            }

            return status;
        }

        public long SetPresenceLeaveCameraAssist(bool enabled)
        {
            int status = 0;
            try
            {
                if (_rpcClient != null)
                {
                    _rpcClient.SetPresenceLeaveCameraAssist(enabled);
                }
                else
                {
                    status = -255;
                    LogUtil.Logger.Error(@"Failed to SetPresenceLeaveCameraAssist " + status);
                }
            }
            catch (Exception e)
            {
                status = -1;
                LogUtil.Logger.Error(@"HumanPresenceDetectionRpcClient SetPresenceLeaveCameraAssist error:" + e.Message);
            }

            return status;
        }

        public long SetPresenceLeaveDistance(int distance)
        {
            int status = 0;
            try
            {
                if (_rpcClient != null)
                {
                    if (Enum.IsDefined(typeof(PresenceLeaveDistanceType), distance))
                    {
                        _rpcClient.SetPresenceLeaveDistance((PresenceLeaveDistanceType)distance);
                    }
                    else
                    {
                        // -2 separates an undefined distance value from a missing client (-255)
                        // and from a call that threw (-1).
                        status = -2;
                        LogUtil.Logger.Error(@"Failed to SetPresenceLeaveDistance " + status);
                    }
                }
                else
                {
                    status = -255;
                    LogUtil.Logger.Error(@"Failed to SetPresenceLeaveDistance " + status);
                }
            }
            catch (Exception e)
            {
                status = -1;
                LogUtil.Logger.Error(@"HumanPresenceDetectionRpcClient SetPresenceLeaveDistance error:" + e.Message);
            }

            return status;
        }

        public long SetPresenceLeaveDistanceAutoAdjust(bool enabled)
        {
            int status = 0;
            try
            {
                if (_rpcClient != null)
                {
                    _rpcClient.SetPresenceLeaveDistanceAutoAdjust(enabled);
                }
                else
                {
                    status = -255;
                    LogUtil.Logger.Error(@"Failed to SetPresenceLeaveDistanceAutoAdjust " + status);
                }
            }
            catch (Exception e)
            {
                status = -1;
                LogUtil.Logger.Error(@"HumanPresenceDetectionRpcClient SetPresenceLeaveDistanceAutoAdjust error:" + e.Message);
            }

            return status;
        }

        public long SetVideoAutoPauseResume(bool enabled)
        {
            int status = 0;
            try
            {
                if (_rpcClient != null)
                {
                    _rpcClient.SetVideoAutoPauseResume(enabled);
                }
                else
                {
                    status = -255;
                    LogUtil.Logger.Error(@"Failed to SetVideoAutoPauseResume " + status);
                }
            }
            catch (Exception e)
            {
                status = -1;
                LogUtil.Logger.Error(@"HumanPresenceDetectionRpcClient SetVideoAutoPauseResume error:" + e.Message);
            }

            return status;
        }

        public long SetEnabledYogaMode(uint mode)
        {
            int status = 0;
            try
            {
                if (_rpcClient != null)
                {
                    // The uint is cast to YogaModeType without an enum check, so any value is
                    // passed through to the client.
                    _rpcClient.SetEnabledYogaMode((YogaModeType)mode);
                }
                else
                {
                    status = -255;
                    LogUtil.Logger.Error(@"Failed to SetEnabledYogaMode " + status);
                }
            }
            catch (Exception e)
            {
                status = -1;
                LogUtil.Logger.Error(@"HumanPresenceDetectionRpcClient SetEnabledYogaMode error:" + e.Message);
            }

            return status;
        }

        public void ReConnect()
        {
            // Detaches once while any registration is counted, before the old client is disposed.
            if (EventUsedCount > 0)
            {
                UnRegisterCallback();
            }
            // The old client is disposed before it is replaced.
            _rpcClient?.Dispose();
            // Cleared before Init, so if Init throws, the field is null rather than pointing at
            // the disposed client.
            _rpcClient = null;
            // A fresh client starts with no SettingUpdated handler attached.
            Init();
        }

        private void Init()
        {
            try
            {
                // Creating the client is where a missing or failing sensor service shows up,
                // through the catches below.
                _rpcClient = new HumanPresenceDetection();
                if (_rpcClient == null)
                {
                    LogUtil.Logger.Error(@"cannot create new instance of HumanPresenceDetectionRpcClient");
                }
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException during creation is logged at info level as a missing or
                // non-working driver, rather than as an error.
                LogUtil.Logger.Info(@"HumanPresenceDetectionRpcClient: smart sense driver may not installed or doesn't work");
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error(@"Failed init HumanPresenceDetectionRpcClient, error:" + e.Message);
            }
        }

        private void RpcClient_SettingUpdated(object sender, HumanPresenceDetectionSetting e)
        {
            try
            {
                // The JSON is built and dispatched on a worker task, so the client's event-raising
                // thread does not wait on listener callbacks.
                System.Threading.Tasks.Task.Run(
                    () =>
                    {
                        // This shape has fifteen slots and no videoAutoPauseResumeVersion, so
                        // errorCode is slot 14 and is always 0. presenceLeaveWaitTime is always
                        // null.
                        var status = string.Format(
                            @"{{""capacity"": {0},""capability"": {1},""sensorType"":{2},""approachEnabled"":{3},""approachDistance"":{4},""approachDistanceAutoAdjust"":{5},""presenceLeaveEnabled"":{6}, ""presenceLeaveWaitTime"":{7},""presenceLeaveCameraAssist"":{8},""presenceLeaveDistance"":{9}, ""presenceLeaveDistanceAutoAdjust"":{10}, ""videoAutoPauseResumeEnabled"":{11}, ""faceIdRegistered"":{12}, ""enabledYogaMode"":{13}, ""errorCode"":{14}}}",
                            e.Capacity ? "true" : "false",
                            _rpcClient != null ? (int)_rpcClient.Capability : 0,
                            e.SensorType == null ? "null" : ((int)e.SensorType).ToString(),
                            e.ApproachEnabled == null ? "null" : (bool)e.ApproachEnabled ? "true" : "false",
                            e.ApproachDistance == null ? "null" : ((int)e.ApproachDistance).ToString(),
                            e.ApproachDistanceAutoAdjust == null ? "null" : (bool)e.ApproachDistanceAutoAdjust ? "true" : "false",
                            e.PresenceLeaveEnabled == null ? "null" : (bool)e.PresenceLeaveEnabled ? "true" : "false",
                            "null",
                            e.PresenceLeaveCameraAssist == null ? "null" : (bool)e.PresenceLeaveCameraAssist ? "true" : "false",
                            e.PresenceLeaveDistance == null ? "null" : ((int)e.PresenceLeaveDistance).ToString(),
                            e.PresenceLeaveDistanceAutoAdjust == null ? "null" : (bool)e.PresenceLeaveDistanceAutoAdjust ? "true" : "false",
                            e.VideoAutoPauseResumeEnabled == null ? "null" : (bool)e.VideoAutoPauseResumeEnabled ? "true" : "false",
                            e.FaceIdRegistered == null ? "null" : (bool)e.FaceIdRegistered ? "true" : "false",
                            e.EnabledYogaMode == null ? "null" : ((int)e.EnabledYogaMode).ToString(),
                            "0"
                        );

                        // The sender string becomes the event name, so listeners registered as
                        // "statusupdated" in any letter case receive the JSON.
                        StatusUpdated?.Invoke(@"StatusUpdated", status);
                    });
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error(@"HumanPresenceDetectionRpcClient StatusUpdated error. " + ex.Message);
            }
        }

        private void Disconnect()
        {
            try
            {
                // Like ReConnect, this detaches once if any registration is counted, then disposes
                // the client but leaves the field set.
                if (EventUsedCount > 0)
                {
                    UnRegisterCallback();
                }
                _rpcClient?.Dispose();
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error(@"SmartMotionAlertRpcClient close error " + e.Message);
            }
        }
    }
}
