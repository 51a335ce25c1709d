/*
 * Provides one shared entry point for camera names, hardware details and camera privacy state.
 * Internal camera names come first from CameraRT's runtime device list. If that finds nothing,
 * they come from core-info entries whose key starts with "Front" or "Rear" and whose value the
 * native layer confirms is a camera. The string "NULL" stands for no match. Privacy reads and
 * writes first combine the detailed permission checks into one PrivacyPermissionType, and they
 * reach the native camera only when that result is Allowed.
 */
using Newtonsoft.Json;
using System;
using System.Dynamic;
using MultimediaAddin.PayloadTypes.Camera;

using Windows.Security.Authorization.AppCapabilityAccess;

using Evritra.Multimedia.Native.Dispatch;
using Evritra.VantageService.Utilities;
using static MultimediaAddin.PayloadTypes.Camera.CameraRuntimeDefs;
using static MultimediaAddin.ContractHandlers.Camera.CameraPermissionCheck;
using System.Management;

namespace MultimediaAddin.ContractHandlers.Camera
{
    public sealed class CameraDS
    {
        /// <summary>
        /// Lazy builds the instance, and with it the NativeCamera, once on first access, and every
        /// caller then shares it.
        /// </summary>
        private static readonly Lazy<CameraDS> lazy = new Lazy<CameraDS>(() => new CameraDS());
        public static CameraDS Instance
        {
            get
            {
                try
                {
                    return lazy.Value;
                }
                catch
                {
                    // In its default mode Lazy caches a factory exception, so after a failed
                    // construction every later access also lands here and returns null. Callers
                    // must check for null.
                    LogUtil.Logger.Error("CameraDS  GetInstance null");
                    return null;
                }                
            }
        }
        /// <summary>
        /// This single native handle serves every name, provider, hardware-id and privacy call in
        /// the class.
        /// </summary>
        private NativeCamera _nc;

        private CameraDS()
        {
            _nc = new NativeCamera();
        }

        public string GetFrontInternalCameraName()
        {
            // Each call creates a new CameraRT, and its _init flag belongs to that instance. So
            // the device enumeration and the MediaCapture probing run again on every lookup.
            CameraRT camRT = new CameraRT();
            CameraContext entry = camRT.GetCameraContext(CameraRuntimeDefs.Location["front"]);
            if (entry != null)
                return entry.FriendlyName;

            // "NULL" is a sentinel that SetCameraPrivacy and GetCameraPrivacy test for, so they
            // refuse the native call when no camera was resolved.
            string strFriendlyName = "NULL";
            var coreInfo = CoreInfoSingleton.Instance?.GetCoreInfo();
            if (coreInfo == null) return strFriendlyName;

            // Only the first Items group is scanned. The break keeps the first matching entry.
            for (int i = 0; i < coreInfo.Items[0].Item.Count; i++)
            {
                if (coreInfo.Items[0].Item[i].Key.StartsWith("Front"))
                {
                    // A matching key prefix is not enough: the value must also be a camera name
                    // that the native layer knows.
                    if (_nc.IsCamera(coreInfo.Items[0].Item[i].Value))
                    {
                        strFriendlyName = coreInfo.Items[0].Item[i].Value;
                        break;
                    }
                }
            }
            return strFriendlyName;
        }

        public string GetRearInternalCameraName()
        {
            CameraRT camRT = new CameraRT();
            CameraContext entry = camRT.GetCameraContext(CameraRuntimeDefs.Location["rear"]);
            if (entry != null)
                return entry.FriendlyName;

            var coreInfo = CoreInfoSingleton.Instance?.GetCoreInfo();
            string strFriendlyName = "NULL";
            if (coreInfo != null)
            {
                for (int i = 0; i < coreInfo.Items[0].Item.Count; i++)
                {
                    if (coreInfo.Items[0].Item[i].Key.StartsWith("Rear"))
                    {
                        if (_nc.IsCamera(coreInfo.Items[0].Item[i].Value))
                        {
                            strFriendlyName = coreInfo.Items[0].Item[i].Value;
                            break;
                        }
                    }
                }
            }

            return strFriendlyName;
        }

        public bool IsCamera(String friendlyName)
        {
            return _nc.IsCamera(friendlyName);
        }

        public string GetCameraProvider(string friendlyName)
        {
            return _nc.GetCameraProvider(friendlyName);
        }

        public string GetCameraHardwareId(string friendlyName)
        {
            return _nc.GetCameraHardwareId(friendlyName);
        }

        /// <summary>
        /// Returns -2 when the combined permission is not Allowed. Otherwise it returns -1 for
        /// bException or the "NULL" name, or else the native SetPrivacy result. Permission is
        /// checked first here, while GetCameraPrivacy checks the early-exit flags first.
        /// </summary>
        public int SetCameraPrivacy(string friendlyName, int state, bool bException)
        {
            if(PrivacyPermissionType.Allowed == GetPrivacyPermission())
            {
                if (bException)
                    return -1;
                if (friendlyName == "NULL")
                    return -1;
                return _nc.SetPrivacy(friendlyName, state);
            }
            else
            {
                return -2;
            }
        }

        public int GetCameraPrivacy(string friendlyName, bool bException, ref PrivacyPermissionType permission)
        {
            LogUtil.Logger.Info("Enter GetCameraPrivacy friendlyName: " + friendlyName);
            // The ref permission is set before any early return, so callers always receive it,
            // even when state stays -1.
            permission = GetPrivacyPermission();
            int state = -1;
            if (bException)
                return state;
            if (friendlyName == "NULL")
                return state;

            if (PrivacyPermissionType.Allowed == permission)
            {
                _nc.GetPrivacy(friendlyName, ref state);
            }
            LogUtil.Logger.Info(string.Format("GetCameraPrivacy state: {0}, permission: {1}", state, permission));
            // Normalises the result so callers see only 0, 1 or -1. A native value of 2, or a
            // state left at -1 because permission was not Allowed, both end as -1.
            if (state != 0 && state != 1)
                state = -1;

            return state;
        }

        /// <summary>
        /// Allowed needs Item1, Item2 and Item3 to be Allow, plus at least one of Item4 to Item6. A
        /// null value is not Allow, so it counts as denied.
        /// </summary>
        private PrivacyPermissionType GetPrivacyPermission()
        {
            PrivacyPermissionType permission = PrivacyPermissionType.Allowed;
            Tuple<CameraPermission?, CameraPermission?, CameraPermission?, CameraPermission?, CameraPermission?, CameraPermission?> permissions = GetDetailedCameraPermission();
            
            LogUtil.Logger.Info(string.Format("Get Camera Permssion: device:{0} service:{1} destop: {2} vantage:{3} vantage beta:{4} LE:{5}", permissions.Item1, permissions.Item2, permissions.Item3, permissions.Item4, permissions.Item5, permissions.Item6));

            // deivce/microsoft/user permission/desktop app permission
            if (!(permissions.Item1 == CameraPermission.Allow 
                && permissions.Item2 == CameraPermission.Allow
                && permissions.Item3 == CameraPermission.Allow
                && (permissions.Item4 == CameraPermission.Allow || permissions.Item5 == CameraPermission.Allow || permissions.Item6 == CameraPermission.Allow)))
            {
                if (permissions.Item1 != CameraPermission.Allow)
                    permission = PrivacyPermissionType.DeviceNotAllowed;
                else if (permissions.Item2 != CameraPermission.Allow)
                    permission = PrivacyPermissionType.AppsNotAllowed;
                else if (permissions.Item3 != CameraPermission.Allow)
                {
                    // Example: Item1 and Item2 Allow, Item3 Deny, Item4 Allow gives
                    // DesktopNotAllowed. If Item4 to Item6 were all not Allow, it would give
                    // UIAndDesktopNotAllowed instead.
                    if (permissions.Item4 != CameraPermission.Allow && permissions.Item5 != CameraPermission.Allow && permissions.Item6 != CameraPermission.Allow)
                        permission = PrivacyPermissionType.UIAndDesktopNotAllowed;
                    else
                        permission = PrivacyPermissionType.DesktopNotAllowed;
                }
                else if (permissions.Item4 != CameraPermission.Allow && permissions.Item5 != CameraPermission.Allow && permissions.Item6 != CameraPermission.Allow)
                {
                    permission = PrivacyPermissionType.UINotAllowed;
                }
            }
            return permission;
        }

        public PrivacyPermissionType GetCameraPermission()
        {
            PrivacyPermissionType permission = PrivacyPermissionType.Allowed;
            Tuple<CameraPermission?, CameraPermission?> permissions = CameraPermissionCheck.GetCameraPermission();
            LogUtil.Logger.Info(String.Format("GetCameraPermission: device:{0} service:{1}", permissions.Item1, permissions.Item2));
            // Unlike GetPrivacyPermission, a null from either check here yields Invalid instead of
            // being treated as denied.
            if (permissions.Item1 == null || permissions.Item2 == null)
                return PrivacyPermissionType.Invalid;
            if (permissions.Item1 == CameraPermission.Allow && permissions.Item2 == CameraPermission.Allow)
                return PrivacyPermissionType.Allowed;

            if (permissions.Item1 != CameraPermission.Allow)
                return PrivacyPermissionType.DeviceNotAllowed;
            else if (permissions.Item2 != CameraPermission.Allow)
                return PrivacyPermissionType.AppsNotAllowed;

            LogUtil.Logger.Info("GetCameraPermission: default");
            return permission;
        }
    }
}
