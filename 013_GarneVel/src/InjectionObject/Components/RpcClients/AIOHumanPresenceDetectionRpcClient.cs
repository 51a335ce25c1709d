/*
 * Exposes a human presence detection sensor's settings to script through COM. Each instance runs
 * Init, which creates a single static HumanPresenceDetection RPC object shared by every instance,
 * then routes its own StatusUpdated event to the inherited DispatchEvent. The setter and reset
 * methods forward one value to that object and return 0 on success, -255 when it was never
 * created, -2 when an int is not a defined enum value, and -1 when the call throws. GetAllSetting
 * and each setting-change notification flatten the RPC setting object into a
 * HumanPresenceDetectionSettingWrap and serialize it to JSON. RegisterCallback and
 * UnRegisterCallback add or remove the change subscription and keep a count.
 */
using System;
using System.Runtime.InteropServices;
using Evritra.VantageService.Utilities;
using Newtonsoft.Json;
using System.Threading.Tasks;
using GarneVel.InjectionObject.Components.Shared;

namespace GarneVel.InjectionObject.Components.RpcClients
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public sealed class AIOHumanPresenceDetectionRpcClient : EventListener
    {
        /// <summary>
        /// Returned negated, as -255, by every method that finds the RPC object missing.
        /// </summary>
        private const int DetectionObjectInitFail = 255;

        /// <summary>
        /// Returned negated, as -2, when an int argument is not a value of the enum it must be cast
        /// to.
        /// </summary>
        private const int ParameterInvalid = 2;

        /// <summary>
        /// Static, so the first instance whose Init succeeds creates it and all later instances
        /// reuse it; while it is null, each new instance tries again.
        /// </summary>
        private static AioSmartSenseHsaRpcClient.HumanPresenceDetection _rpcClient;

        public AIOHumanPresenceDetectionRpcClient()
        {
            Init();
            // Subscribed after Init, so notifications built by RpcClient_SettingUpdated reach
            // DispatchEvent with "statusupdated" as the sender.
            StatusUpdated += DispatchEvent;
        }

        public event EventHandler<string> StatusUpdated;

        /// <summary>
        /// Counts this instance's RegisterCallback calls minus UnRegisterCallback calls made while
        /// the RPC object existed; it is not shared between instances.
        /// </summary>
        public int EventUsedCount { get; set; }

        /// <summary>
        /// Always returns JSON: when the RPC object is missing or the call throws, the newly
        /// constructed setting is copied instead, so the caller gets its values rather than an
        /// error.
        /// </summary>
        public string GetAllSetting()
        {
            AioSmartSenseHsaRpcClient.HumanPresenceDetectionSetting setting = new AioSmartSenseHsaRpcClient.HumanPresenceDetectionSetting();
            HumanPresenceDetectionSettingWrap wrap = new HumanPresenceDetectionSettingWrap();
            try
            {
                if (_rpcClient != null)
                {
                    setting = _rpcClient.GetAllSetting();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Failed to GetAllSetting " + ex.Message);
            }
            // Copy runs outside the try, so a failure while flattening leaves this method as an
            // exception.
            Copy(ref wrap, setting);
            return JsonConvert.SerializeObject(wrap);
        }

        /// <summary>
        /// The result is built as an int and widened to long, so the values script sees are 0, -1
        /// or -255.
        /// </summary>
        public long ResetAllSetting()
        {
            int result = 0;
            try
            {
                if (_rpcClient != null)
                {
                    _rpcClient.ResetAllSetting();
                }
                else
                {
                    // -DetectionObjectInitFail gives -255, the code for "RPC object was never
                    // created".
                    result = -DetectionObjectInitFail;
                    LogUtil.Logger.Error($"Failed to ResetAllSetting {result}");
                }
            }
            catch (Exception ex)
            {
                // Any exception from the RPC call maps to -1; the detail appears only in the log.
                result = -1;
                LogUtil.Logger.Error("AIOHumanPresenceDetectionRpcClient ResetAllSetting error:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Same result codes as ResetAllSetting, applied to the approach settings alone.
        /// </summary>
        public long ResetApproachSetting()
        {
            int result = 0;
            try
            {
                if (_rpcClient != null)
                {
                    _rpcClient.ResetApproachSetting();
                }
                else
                {
                    result = -DetectionObjectInitFail;
                    LogUtil.Logger.Error($"Failed to ResetApproachSetting {result}");
                }
            }
            catch (Exception ex)
            {
                result = -1;
                LogUtil.Logger.Error("AIOHumanPresenceDetectionRpcClient ResetApproachSetting error:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Same result codes as ResetAllSetting, applied to the present/leave settings alone.
        /// </summary>
        public long ResetPresentLeaveSetting()
        {
            int result = 0;
            try
            {
                if (_rpcClient != null)
                {
                    _rpcClient.ResetPresentLeaveSetting();
                }
                else
                {
                    result = -DetectionObjectInitFail;
                    LogUtil.Logger.Error($"Failed to ResetPresentLeaveSetting {result}");
                }
            }
            catch (Exception ex)
            {
                result = -1;
                LogUtil.Logger.Error("AIOHumanPresenceDetectionRpcClient ResetPresentLeaveSetting error:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Same result codes as ResetAllSetting, applied to the privacy guard settings alone.
        /// </summary>
        public long ResetPrivacyGuardSetting()
        {
            int result = 0;
            try
            {
                if (_rpcClient != null)
                {
                    _rpcClient.ResetPrivacyGuardSetting();
                }
                else
                {
                    result = -DetectionObjectInitFail;
                    LogUtil.Logger.Error($"Failed to ResetPrivacyGuardSetting {result}");
                }
            }
            catch (Exception ex)
            {
                result = -1;
                LogUtil.Logger.Error("AIOHumanPresenceDetectionRpcClient ResetPrivacyGuardSetting error:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Bool setters cannot get -2; they return only 0, -255 or -1.
        /// </summary>
        public long SetApproachEnabled(bool enabled)
        {
            int result = 0;
            try
            {
                if (_rpcClient != null)
                {
                    _rpcClient.SetApproachEnabled(enabled);
                }
                else
                {
                    result = -DetectionObjectInitFail;
                    LogUtil.Logger.Error($"Failed to SetApproachEnabled status {result}");
                }
            }
            catch (Exception ex)
            {
                result = -1;
                LogUtil.Logger.Error("AIOHumanPresenceDetectionRpcClient SetApproachEnabled error:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// The int is checked against the enum's defined values before the cast, so a value no
        /// member holds returns -2 and the RPC object is not called.
        /// </summary>
        public long SetApproachDistance(int distance)
        {
            int result = 0;
            try
            {
                if (_rpcClient != null)
                {
                    // If the enum's underlying type is not int, IsDefined throws for an int
                    // argument and the catch turns that into -1.
                    if (Enum.IsDefined(typeof(AioSmartSenseHsaRpcClient.ApproachDistanceType), distance))
                    {
                        _rpcClient.SetApproachDistance((AioSmartSenseHsaRpcClient.ApproachDistanceType)distance);
                    }
                    else
                    {
                        // Returns straight away with -2; with no finally block, this gives the
                        // same value the shared return at the end would.
                        result = -ParameterInvalid;
                        LogUtil.Logger.Error($"Failed to SetApproachDistance {result}");
                        return result;
                    }
                }
                else
                {
                    result = -DetectionObjectInitFail;
                    LogUtil.Logger.Error($"Failed to SetApproachDistance {result}");
                }
            }
            catch (Exception ex)
            {
                result = -1;
                LogUtil.Logger.Error("AIOHumanPresenceDetectionRpcClient SetApproachDistance error:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns 0, -255 or -1; the flag goes through without checks.
        /// </summary>
        public long SetApproachDistanceAutoAdjust(bool enabled)
        {
            int result = 0;
            try
            {
                if (_rpcClient != null)
                {
                    _rpcClient.SetApproachDistanceAutoAdjust(enabled);
                }
                else
                {
                    result = -DetectionObjectInitFail;
                    LogUtil.Logger.Error($"Failed to SetApproachDistanceAutoAdjust {result}");
                }
            }
            catch (Exception ex)
            {
                result = -1;
                LogUtil.Logger.Error("AIOHumanPresenceDetectionRpcClient SetApproachDistanceAutoAdjust error:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns 0, -255 or -1; the flag goes through without checks.
        /// </summary>
        public long SetPresenceLeaveEnabled(bool enabled)
        {
            int result = 0;
            try
            {
                if (_rpcClient != null)
                {
                    _rpcClient.SetPresenceLeaveEnabled(enabled);
                }
                else
                {
                    result = -DetectionObjectInitFail;
                    LogUtil.Logger.Error($"Failed to SetPresenceLeaveEnabled {result}");
                }
            }
            catch (Exception ex)
            {
                result = -1;
                LogUtil.Logger.Error("AIOHumanPresenceDetectionRpcClient SetPresenceLeaveEnabled error:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Checked against PresenceLeaveWaitTimeType; a value outside its members returns -2
        /// without reaching the RPC object.
        /// </summary>
        public long SetPresenceLeaveWaitTime(int waitTime)
        {
            int result = 0;
            try
            {
                if (_rpcClient != null)
                {
                    if (Enum.IsDefined(typeof(AioSmartSenseHsaRpcClient.PresenceLeaveWaitTimeType), waitTime))
                    {
                        _rpcClient.SetPresenceLeaveWaitTime((AioSmartSenseHsaRpcClient.PresenceLeaveWaitTimeType)waitTime);
                    }
                    else
                    {
                        result = -ParameterInvalid;
                        LogUtil.Logger.Error($"Failed to SetPresenceLeaveWaitTime {result}");
                        return result;
                    }
                }
                else
                {
                    result = -DetectionObjectInitFail;
                    LogUtil.Logger.Error($"Failed to SetPresenceLeaveWaitTime {result}");
                }
            }
            catch (Exception ex)
            {
                result = -1;
                LogUtil.Logger.Error("AIOHumanPresenceDetectionRpcClient SetPresenceLeaveWaitTime error:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Checked against PresenceLeaveDistanceType, a different enum from the approach distance
        /// one, so the same int may pass one check and fail the other.
        /// </summary>
        public long SetPresenceLeaveDistance(int distance)
        {
            int result = 0;
            try
            {
                if (_rpcClient != null)
                {
                    if (Enum.IsDefined(typeof(AioSmartSenseHsaRpcClient.PresenceLeaveDistanceType), distance))
                    {
                        _rpcClient.SetPresenceLeaveDistance((AioSmartSenseHsaRpcClient.PresenceLeaveDistanceType)distance);
                    }
                    else
                    {
                        result = -ParameterInvalid;
                        LogUtil.Logger.Error($"Failed to SetPresenceLeaveDistance {result}");
                        return result;
                    }
                }
                else
                {
                    result = -DetectionObjectInitFail;
                    LogUtil.Logger.Error($"Failed to SetPresenceLeaveDistance {result}");
                }
            }
            catch (Exception ex)
            {
                result = -1;
                LogUtil.Logger.Error("AIOHumanPresenceDetectionRpcClient SetPresenceLeaveDistance error:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Checked against PresenceLeaveActionType before the cast; the result codes match the
        /// other enum setters.
        /// </summary>
        public long SetPresenceLeaveAction(int action)
        {
            int result = 0;
            try
            {
                if (_rpcClient != null)
                {
                    if (Enum.IsDefined(typeof(AioSmartSenseHsaRpcClient.PresenceLeaveActionType), action))
                    {
                        _rpcClient.SetPresenceLeaveAction((AioSmartSenseHsaRpcClient.PresenceLeaveActionType)action);
                    }
                    else
                    {
                        result = -ParameterInvalid;
                        LogUtil.Logger.Error($"Failed to SetPresenceLeaveDistance {result}");
                        return result;
                    }
                }
                else
                {
                    result = -DetectionObjectInitFail;
                    LogUtil.Logger.Error($"Failed to SetPresenceLeaveDistance {result}");
                }
            }
            catch (Exception ex)
            {
                result = -1;
                LogUtil.Logger.Error("AIOHumanPresenceDetectionRpcClient SetPresenceLeaveDistance error:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns 0, -255 or -1; the flag goes through without checks.
        /// </summary>
        public long SetPresenceLeaveDistanceAutoAdjust(bool enabled)
        {
            int result = 0;
            try
            {
                if (_rpcClient != null)
                {
                    _rpcClient.SetPresenceLeaveDistanceAutoAdjust(enabled);
                }
                else
                {
                    result = -DetectionObjectInitFail;
                    LogUtil.Logger.Error($"Failed to SetPresenceLeaveDistanceAutoAdjust {result}");
                }
            }
            catch (Exception ex)
            {
                result = -1;
                LogUtil.Logger.Error("AIOHumanPresenceDetectionRpcClient SetPresenceLeaveDistanceAutoAdjust error:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns 0, -255 or -1; the flag goes through without checks.
        /// </summary>
        public long SetPrivacyGuardEnabled(bool enabled)
        {
            int result = 0;
            try
            {
                if (_rpcClient != null)
                {
                    _rpcClient.SetPrivacyGuardEnabled(enabled);
                }
                else
                {
                    result = -DetectionObjectInitFail;
                    LogUtil.Logger.Error($"Failed to SetPrivacyGuardEnabled {result}");
                }
            }
            catch (Exception ex)
            {
                result = -1;
                LogUtil.Logger.Error("AIOHumanPresenceDetectionRpcClient SetPrivacyGuardEnabled error:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Checked against PrivacyGuardDistanceType, whose options are reported as two values by
        /// GetAllSetting rather than three.
        /// </summary>
        public long SetPrivacyGuardDistance(int distance)
        {
            int result = 0;
            try
            {
                if (_rpcClient != null)
                {
                    if (Enum.IsDefined(typeof(AioSmartSenseHsaRpcClient.PrivacyGuardDistanceType), distance))
                    {
                        _rpcClient.SetPrivacyGuardDistance((AioSmartSenseHsaRpcClient.PrivacyGuardDistanceType)distance);
                    }
                    else
                    {
                        result = -ParameterInvalid;
                        LogUtil.Logger.Error($"Failed to SetPrivacyGuardDistance {result}");
                        return result;
                    }
                }
                else
                {
                    result = -DetectionObjectInitFail;
                    LogUtil.Logger.Error($"Failed to SetPrivacyGuardDistance {result}");
                }
            }
            catch (Exception ex)
            {
                result = -1;
                LogUtil.Logger.Error("AIOHumanPresenceDetectionRpcClient SetPresenceLeaveDistance error:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Checked against PrivacyGuardActionType before the cast; same result codes as the other
        /// enum setters.
        /// </summary>
        public long SetPrivacyGuardAction(int privacyGuardAction)
        {
            int result = 0;
            try
            {
                if (_rpcClient != null)
                {
                    if (Enum.IsDefined(typeof(AioSmartSenseHsaRpcClient.PrivacyGuardActionType), privacyGuardAction))
                    {
                        _rpcClient.SetPrivacyGuardAction((AioSmartSenseHsaRpcClient.PrivacyGuardActionType)privacyGuardAction);
                    }
                    else
                    {
                        result = -ParameterInvalid;
                        LogUtil.Logger.Error($"Failed to SetPrivacyGuardAction {result}");
                        return result;
                    }
                }
                else
                {
                    result = -DetectionObjectInitFail;
                    LogUtil.Logger.Error($"Failed to SetPrivacyGuardAction {result}");
                }
            }
            catch (Exception ex)
            {
                result = -1;
                LogUtil.Logger.Error("AIOHumanPresenceDetectionRpcClient SetPrivacyGuardAction error:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Each call adds one more subscription of the same handler, so registering twice delivers
        /// every change twice and takes two unregisters to stop. The shared static RPC object keeps
        /// this instance referenced while subscribed.
        /// </summary>
        public int RegisterCallback()
        {
            try
            {
                if (_rpcClient != null)
                {
                    _rpcClient.SettingUpdated += RpcClient_SettingUpdated;
                    ++EventUsedCount;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("AIOHumanPresenceDetectionRpcClient RegisterCallback error:" + ex.Message);
            }
            return EventUsedCount;
        }

        /// <summary>
        /// Removes one subscription and lowers the count by one for each call made while the RPC
        /// object exists.
        /// </summary>
        public int UnRegisterCallback()
        {
            try
            {
                if (_rpcClient != null)
                {
                    _rpcClient.SettingUpdated -= RpcClient_SettingUpdated;
                    --EventUsedCount;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("AIOHumanPresenceDetectionRpcClient UnRegisterCallback error:" + ex.Message);
            }
            return EventUsedCount;
        }

        /// <summary>
        /// If creation fails, _rpcClient stays null and every setter, reset and register call goes
        /// down its "not created" path.
        /// </summary>
        private void Init()
        {
            try
            {
                // Only the first successful creation sticks; later instances find the field set
                // and skip this.
                if (_rpcClient == null)
                {
                    _rpcClient = new AioSmartSenseHsaRpcClient.HumanPresenceDetection();
                }
                if (_rpcClient == null)
                {
                    LogUtil.Logger.Error("cannot create new instance of AIOHumanPresenceDetectionRpcClient");
                }
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException while creating is logged at Info level as a missing or
                // broken driver; any other exception is logged as an error.
                LogUtil.Logger.Info("AIOHumanPresenceDetectionRpcClient: smart sense driver may not installed or doesn't work");
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Failed init AIOHumanPresenceDetectionRpcClient, error:" + ex.Message);
            }
        }

        /// <summary>
        /// Copies field by field and joins each group of option values into a comma list, so
        /// approach options of 500, 800 and 1000 become "500,800,1000"; privacy guard distance has
        /// two options, so its list holds two values.
        /// </summary>
        private void Copy(ref HumanPresenceDetectionSettingWrap wrap, AioSmartSenseHsaRpcClient.HumanPresenceDetectionSetting hpdSetting)
        {
            wrap.Capability = hpdSetting.Capability;
            wrap.ApproachEnabled = hpdSetting.ApproachEnabled;
            wrap.ApproachDistance = hpdSetting.ApproachDistance;
            wrap.ApproachCapable = hpdSetting.ApproachCapable;
            wrap.ApproachApplicable = hpdSetting.ApproachApplicable;
            wrap.ApproachDistanceAutoAdjust = hpdSetting.ApproachDistanceAutoAdjust;
            wrap.PresenceLeaveCapable = hpdSetting.PresenceLeaveCapable;
            wrap.PresenceLeaveApplicable = hpdSetting.PresenceLeaveApplicable;
            wrap.PresenceLeaveEnabled = hpdSetting.PresenceLeaveEnabled;
            wrap.PresenceLeaveDistance = hpdSetting.PresenceLeaveDistance;
            wrap.PresenceLeaveDistanceAutoAdjust = hpdSetting.PresenceLeaveDistanceAutoAdjust;
            wrap.PresenceLeaveWaitTime = hpdSetting.PresenceLeaveWaitTime;
            wrap.PresenceLeaveAction = hpdSetting.PresenceLeaveAction;
            wrap.PrivacyGuardCapable = hpdSetting.PrivacyGuardCapable;
            wrap.PrivacyGuardApplicable = hpdSetting.PrivacyGuardApplicable;
            wrap.PrivacyGuardEnabled = hpdSetting.PrivacyGuardEnabled;
            wrap.PrivacyGuardDistance = hpdSetting.PrivacyGuardDistance;
            wrap.PrivacyGuardAction = hpdSetting.PrivacyGuardAction;
            wrap.FaceIdRegistered = hpdSetting.FaceIdRegistered;
            wrap.HelloFaceSupported = hpdSetting.HelloFaceSupported;
            wrap.ApproachDistanceOptionsInMm = string.Format("{0},{1},{2}",
                hpdSetting.ApproachDistanceOption1InMm, hpdSetting.ApproachDistanceOption2InMm, hpdSetting.ApproachDistanceOption3InMm);
            wrap.PresenceLeaveDistanceOptionsInMm = string.Format("{0},{1},{2}",
                hpdSetting.PresenceLeaveDistanceOption1InMm, hpdSetting.PresenceLeaveDistanceOption2InMm, hpdSetting.PresenceLeaveDistanceOption3InMm);
            wrap.PresenceLeaveWaitTimeOptionsInSec = string.Format("{0},{1},{2}",
                hpdSetting.PresenceLeaveWaitTimeOption1InSec, hpdSetting.PresenceLeaveWaitTimeOption2InSec, hpdSetting.PresenceLeaveWaitTimeOption3InSec);
            wrap.PrivacyGuardDistanceOptionsInMm = string.Format("{0},{1}",
                hpdSetting.PrivacyGuardDistanceOption1InMm, hpdSetting.PrivacyGuardDistanceOption2InMm);
        }

        /// <summary>
        /// Runs on the RPC object's notification; the copy and the event are moved to the thread
        /// pool, so that caller does not wait on script listeners.
        /// </summary>
        private void RpcClient_SettingUpdated(object sender, AioSmartSenseHsaRpcClient.HumanPresenceDetectionSetting e)
        {
            try
            {
                Task.Run(() =>
                {
                    // This inner catch is where failures in Copy, serialization or listeners are
                    // logged, since nothing waits on the task to see them.
                    try
                    {
                        HumanPresenceDetectionSettingWrap wrap = new HumanPresenceDetectionSettingWrap();
                        this.Copy(ref wrap, e);
                        StatusUpdated?.Invoke("statusupdated", JsonConvert.SerializeObject(wrap));
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Logger.Error("AIOHumanPresenceDetectionRpcClient StatusUpdated invoke error. " + ex.Message);
                    }
                });
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("AIOHumanPresenceDetectionRpcClient StatusUpdated error. " + ex.Message);
            }
        }
    }
}
