/*
 * Watches for microphone-related changes from two sources and raises micModeUpdateEvent once each
 * burst of changes settles. A background thread waits on a registry change notification for the
 * HKLM audio Integrated key. Each signal re-arms the notification and starts a worker that waits
 * out a 200 ms quiet period, rereads six status values and sets the matching changed flags.
 * Separately, a Core Audio volume callback on the default capture device tracks mute and volume
 * with a one-second debounce, and an endpoint notification re-binds to the current default device.
 * StopListener ends the registry wait loop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Win32;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Reflection;
using Evritra.VantageService.Utilities;
using CoreAudioApi;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace MultimediaAddin.ContractHandlers.Microphone
{
    class RegListener : IDisposable
    {
        /// <summary>
        /// 0xFF means no value has been read yet. ModeChange uses the same 0xFF default for absent
        /// registry values, so an absent value never counts as a change. A present value, such as
        /// DMStatus=1, differs on the first pass and is reported.
        /// </summary>
        public int mKNStatus = 0xFF;
        public int mVEStatus = 0xFF;
        public int mDMStatus = 0xFF;
        public int mVRStatus = 0xFF;
        public int mFFStatus = 0xFF;
        public int mBFStatus = 0xFF;
        private IntPtr mhCtrlNwKey = IntPtr.Zero;
        private IntPtr mhAutoNwKey = IntPtr.Zero;
        /// <summary>
        /// Volume of the default capture device as a whole percentage, or -1 until it is first
        /// read. A scalar of 0.42 is stored as 42.
        /// </summary>
        public int mVolume = -1;
        public Dictionary<string, int> CurrentMicSettings;
        private static string _PluginVersion = null;

        public RegListener()
        {
            // Keeps the StartListener loop running, and is cleared only when TerminateEvent fires.
            _signal = true;
            locker = new object();
            // Both events are auto-reset and start unsignaled, so each wake-up consumes its signal
            // without an explicit reset.
            ForteEvent = NativeMethods.CreateEvent(IntPtr.Zero, false, false, null);
            TerminateEvent = NativeMethods.CreateEvent(IntPtr.Zero, false, false, null);
            // The order matters: WaitForMultipleObjects returns 0 for ForteEvent (registry change)
            // and 1 for TerminateEvent.
            EventHandles = new IntPtr[2] { ForteEvent, TerminateEvent };

            // Requests notification of subkey add/delete, attribute changes, value writes and
            // security changes.
            _regFilter = REG_NOTIFY_CHANGE_NAME | REG_NOTIFY_CHANGE_ATTRIBUTES | REG_NOTIFY_CHANGE_LAST_SET | REG_NOTIFY_CHANGE_SECURITY;
            try
            {
                // Read access includes the notify right that RegNotifyChangeKeyValue needs, and
                // WOW64_64Key selects the 64-bit registry view. The handle is opened before the
                // listener thread starts, because that thread arms the notification on it
                // immediately.
                NativeMethods.RegOpenKeyEx(HKEY_LOCAL_MACHINE, @"SOFTWARE\Evritra\Audio\Integrated", NativeMethods.RegOption.NonVolatile, NativeMethods.RegSAM.Read | NativeMethods.RegSAM.WOW64_64Key, ref mhCtrlNwKey);

                // A background thread, so it does not keep the process alive at exit.
                _thread = new Thread(new ThreadStart(StartListener));
                _thread.IsBackground = true;
                _thread.Start();

                devEnum = new MMDeviceEnumerator();

                notify = new ClientNotification();
                notify.Notifier += UpdateDefaultDevice;
                // notify raises UpdateDefaultDevice through its Notifier event. It is registered
                // before the first device is fetched.
                devEnum.RegisterEndpointNotificationCallback(notify);

                device = devEnum.GetDefaultAudioEndpoint(EDataFlow.eCapture, ERole.eMultimedia);
                // Seeds mMuted and mVolume so the volume callback can tell real changes apart from
                // repeats of the current state.
                mMuted = device.AudioEndpointVolume.Mute;
                mVolume = Convert.ToInt32(device.AudioEndpointVolume.MasterVolumeLevelScalar * 100);
                device.AudioEndpointVolume.OnVolumeNotification += AudioEndpointVolume_OnVolumeNotification;

                // Reached only when every step above succeeded, and until then the volume callback
                // ignores notifications. If a later step threw, the listener thread may already be
                // running while this stays false.
                InitializeSucceed = true;
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Info("Exception in start Listener:" + ex.Message);
            }
        }


        public event MicModeUpdateDelegate micModeUpdateEvent;
        private bool _signal;
        public EventWaitHandle m_hNotify;
        private double _num = 0;
        public object locker;

        IntPtr AutoEvent;
        IntPtr ForteEvent;
        IntPtr TerminateEvent;
        IntPtr[] EventHandles;

        /// <summary>
        /// Predefined registry root handles passed to RegOpenKeyEx.
        /// </summary>
        public static UIntPtr HKEY_CURRENT_USER = (UIntPtr)0x80000001u;
        public static UIntPtr HKEY_LOCAL_MACHINE = (UIntPtr)0x80000002u;
        public static int REG_NOTIFY_CHANGE_NAME = 0x00000001;
        public static int REG_NOTIFY_CHANGE_ATTRIBUTES = 0x00000002;
        public static int REG_NOTIFY_CHANGE_LAST_SET = 0x00000004;
        public static int REG_NOTIFY_CHANGE_SECURITY = 8;
        private int _regFilter;
        private Thread _thread;
        private RegistryKey autoKey;

        public bool InitializeSucceed = false;
        private MMDeviceEnumerator devEnum;
        private MMDevice device;
        private ClientNotification notify;
        public bool mMuted = false;
        /// <summary>
        /// Passed as the timeout so the wait never times out.
        /// </summary>
        const uint INFINITE = 0xFFFFFFFF;
        private int mProfileModified;
        private int mChangeNum;

        public bool bVEChanged = false;
        public bool bKNChanged = false;
        public bool bDMChanged = false;
        public bool bModeChanged = false;
        public bool bMuteVolumeChanged = false;

        public void Dispose()
        {
        }

        /// <summary>
        /// Takes a percentage, so 50 becomes a scalar of 0.5. mVolume is stored first, so a
        /// notification reporting that same level compares equal and starts no debounce thread.
        /// </summary>
        public void SetDeviceVolume(int volume)
        {
            if (device != null)
            {
                mVolume = volume;
                device.AudioEndpointVolume.MasterVolumeLevelScalar = (float)(volume / 100.0);
            }
            else
            {
                LogUtil.Logger.Info("SetDeviceVolume null");
            }
        }

        /// <summary>
        /// mMuted is stored before the write for the same reason as in SetDeviceVolume: the
        /// matching notification then compares equal.
        /// </summary>
        public void SetDeviceMute(bool bMuted)
        {
            if (device != null)
            {
                mMuted = bMuted;
                device.AudioEndpointVolume.Mute = bMuted;
            }
            else
            {
                LogUtil.Logger.Info("SetDeviceMute null");
            }
        }


        /// <summary>
        /// Re-binds to the current default capture device. It detaches the volume callback from the
        /// old device, reads the new device's state and reattaches, then raises micModeUpdateEvent
        /// with bMuteVolumeChanged set. Subscribers are notified even when the lookup throws.
        /// </summary>
        public void UpdateDefaultDevice(string id)
        {
            LogUtil.Logger.Info("UpdateDefaultDevice: Receive change " + id);

            // deattach callback
            if (device != null)
            {
                device.AudioEndpointVolume.OnVolumeNotification -= AudioEndpointVolume_OnVolumeNotification;
            }

            try
            {
                device = devEnum.GetDefaultAudioEndpoint(EDataFlow.eCapture, ERole.eMultimedia);

                mMuted = device.AudioEndpointVolume.Mute;
                mVolume = Convert.ToInt32(device.AudioEndpointVolume.MasterVolumeLevelScalar * 100);
                device.AudioEndpointVolume.OnVolumeNotification += AudioEndpointVolume_OnVolumeNotification;

                InitializeSucceed = true;

                bMuteVolumeChanged = true;
                    LogUtil.Logger.Info("SetHandle1");
                SetHandle();
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Info("SetHandle1 Exception");

                SetHandle();
                LogUtil.Logger.Info("Exception UpdateDefaultDevice: " + ex.Message);
            }
        }

        /// <summary>
        /// Unregisters the endpoint callback, then signals TerminateEvent so StartListener's wait
        /// returns 1 and the loop exits.
        /// </summary>
        public void StopListener()
        {
            devEnum.UnregisterEndpointNotificationCallback(notify);
            NativeMethods.SetEvent(TerminateEvent);
        }

        private void StartListener()
        {
            try
            {
                // In asynchronous mode the call returns at once and ForteEvent is signaled on the
                // next change. Each arming fires only once, so it has to be re-armed after every
                // signal.
                NativeMethods.RegNotifyChangeKeyValue(mhCtrlNwKey, true, _regFilter, ForteEvent, true);

                while (_signal)
                {
                    // Blocks until either event is signaled. With bWaitAll false, the result is
                    // the index of the signaled handle.
                    uint ret = NativeMethods.WaitForMultipleObjects((uint)EventHandles.Length, EventHandles, false, INFINITE);

                    if (ret == 0)
                    {
                        LogUtil.Logger.Info("Receive Reg Notify");

                        // Re-armed before the worker starts, so changes made while ModeChange is
                        // reading still signal ForteEvent.
                        NativeMethods.RegNotifyChangeKeyValue(mhCtrlNwKey, true, _regFilter, ForteEvent, true);
                        // Each signal gets a new sequence number, and only the worker holding the
                        // latest one reads the registry. For example, three writes within 200 ms
                        // start workers 1, 2 and 3, and only worker 3 finds its number still
                        // current.
                        mChangeNum++;
                        Thread thread = new Thread(new ParameterizedThreadStart(ModeChange));
                        thread.Start(mChangeNum);
                    }
                    else if (ret == 1)
                    {
                        LogUtil.Logger.Info("Receive Terminate Notify");
                        device = null;
                        _signal = false;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("Exception in WinProc Listener:" + e.Message);
            }
        }

        private void AudioEndpointVolume_OnVolumeNotification(AudioVolumeNotificationData data)
        {
            if (InitializeSucceed)
            {
                // Compares rounded percentages, so scalar changes that round to the same whole
                // percent are ignored.
                if ((mMuted != data.Muted) ||
                    (mVolume != (Convert.ToInt32(data.MasterVolume * 100))))
                {
                    mMuted = data.Muted;
                    mVolume = Convert.ToInt32(data.MasterVolume * 100);
                    LogUtil.Logger.Info("mVolume response: " + mVolume.ToString());
                    // The same latest-wins debounce as ModeChange, but with a one-second window.
                    _num++;
                    Thread thread = new Thread(new ParameterizedThreadStart(T_Minus));
                    thread.Start(_num);

                }
            }
        }

        private void T_Minus(object num)
        {
            try
            {
                // The argument was boxed from the double _num, so it must be unboxed as double;
                // unboxing it as another type would throw.
                double mynum = (double)num;
                Thread.Sleep(1000);
                // Only the newest notification within the last second raises the event. Earlier
                // threads find that _num has moved on and exit without doing anything.
                if (mynum == _num)
                {
                    bMuteVolumeChanged = true;
                    LogUtil.Logger.Info("SetHandle2");
                    SetHandle();
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("T_Minus:" + e.Message);
            }
        }

        /// <summary>
        /// Runs on its own thread after a registry signal. After 200 ms it proceeds only if no
        /// newer signal has arrived, then rereads the six values and compares each with its stored
        /// field.
        /// </summary>
        private void ModeChange(object num)
        {
            try
            {
                int temp = (int)num;
                Thread.Sleep(200);
                if (temp == mChangeNum)
                {
                    int DMStatus = 0xFF;
                    int AECStatus = 0xFF;
                    int KNStatus = 0xFF;
                    int VRStatus = 0xFF;
                    int FFStatus = 0xFF;
                    int BFStatus = 0xFF;
                    RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                    using (RegistryKey VIDkey = hklm.OpenSubKey(@"SOFTWARE\Evritra\Audio\Integrated"))
                    {
                        if (VIDkey != null)
                        {
                            // Absent values default to 0xFF. The cast needs a DWORD value; any
                            // other type throws, and the catch below ends this pass.
                            DMStatus = (int)VIDkey.GetValue("DMStatus", 0xFF);
                            AECStatus = (int)VIDkey.GetValue("AECStatus", 0xFF);
                            KNStatus = (int)VIDkey.GetValue("KNStatus", 0xFF);
                            VRStatus = (int)VIDkey.GetValue("VRStatus", 0xFF);
                            FFStatus = (int)VIDkey.GetValue("FFStatus", 0xFF);
                            BFStatus = (int)VIDkey.GetValue("BFStatus", 0xFF);
                            VIDkey.Close();
                        }
                    }
                    hklm.Close();

                    if (mDMStatus != DMStatus)
                    {
                        LogUtil.Logger.Info("ModeChange:DMStatus change to" + DMStatus.ToString());
                        mDMStatus = DMStatus;
                        bDMChanged = true;
                    }

                    if (mKNStatus != KNStatus)
                    {
                        LogUtil.Logger.Info("ModeChange:KNStatus change to" + KNStatus.ToString());
                        mKNStatus = KNStatus;
                        bKNChanged = true;
                    }

                    // AECStatus is tracked in mVEStatus and reported through bVEChanged.
                    if (mVEStatus != AECStatus)
                    {
                        LogUtil.Logger.Info("ModeChange:VEStatus change to " + AECStatus.ToString());
                        mVEStatus = AECStatus;
                        bVEChanged = true;
                    }

                    // VR, FF and BF all set the same bModeChanged flag, so the flag alone cannot
                    // tell subscribers which of the three changed. These flags are only set here
                    // and are never cleared within this class.
                    if (mVRStatus != VRStatus)
                    {
                        LogUtil.Logger.Info("ModeChange:VRStatus change to " + VRStatus.ToString());
                        mVRStatus = VRStatus;
                        bModeChanged = true;
                    }

                    if (mFFStatus != FFStatus)
                    {
                        LogUtil.Logger.Info("ModeChange:FFStatus change to " + FFStatus.ToString());
                        mFFStatus = FFStatus;
                        bModeChanged = true;
                    }

                    if (mBFStatus != BFStatus)
                    {
                        LogUtil.Logger.Info("ModeChange:BFStatus change to " + BFStatus.ToString());
                        mBFStatus = BFStatus;
                        bModeChanged = true;
                    }

                    LogUtil.Logger.Info("SetHandle3");

                    // Raised after every debounced pass, even when no value differed.
                    SetHandle();
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("ModeChange:" + e.Message);
            }
        }

        /// <summary>
        /// Invokes micModeUpdateEvent on the calling thread, which may be any of the worker threads
        /// above. Exceptions thrown by subscribers are logged and swallowed.
        /// </summary>
        private void SetHandle()
        {
            LogUtil.Logger.Info("-------SetHandle---------");

            try
            {
                if (micModeUpdateEvent != null)
                {
                    LogUtil.Logger.Info("-------Invoke------");
                    micModeUpdateEvent();
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("SetHandle:" + e.Message);
            }
        }

        /// <summary>
        /// Gets the plugin version
        /// </summary>
        private static string PluginVersion
        {
            get
            {
                if (_PluginVersion == null)
                {
                    _PluginVersion = typeof(RegListener).Assembly?.GetName()?.Version?.ToString();
                }
                return _PluginVersion ?? "0.0.0.0";
            }
        }

        /// <summary>
        /// Returns true only when the metrics value reads as "1", so both a string "1" and a DWORD
        /// 1 qualify. An absent key or value gives false.
        /// </summary>
        private bool IsToggleOn()
        {
            RegistryKey hkcu = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
            RegistryKey metricsKey = hkcu.OpenSubKey(@"software\evritra\metrics");
            if (metricsKey == null)
            {
                hkcu.Close();
                return false;
            }
            object toggleValue = metricsKey.GetValue("com.evritra.companion");
            metricsKey.Close();
            hkcu.Close();
            if (toggleValue == null)
                return false;
            else if (toggleValue.ToString() == "1")
                return true;
            else
                return false;
        }

        // Import dll  

        internal static class NativeMethods
        {
            [Flags]
            internal enum RegOption : int
            {
                NonVolatile = 0x0000,
                Volatile = 0x0001,
                CreateLink = 0x0002,
                BackupRestore = 0x0004,
                OpenLink = 0x0008
            }

            [Flags]
            internal enum RegSAM
            {
                QueryValue = 0x0001,
                SetValue = 0x0002,
                CreateSubKey = 0x0004,
                EnumerateSubKeys = 0x0008,
                Notify = 0x0010,
                CreateLink = 0x0020,
                /// <summary>
                /// The WOW64 flags pick the 32- or 64-bit registry view regardless of the process's
                /// bitness.
                /// </summary>
                WOW64_32Key = 0x0200,
                WOW64_64Key = 0x0100,
                WOW64_Res = 0x0300,
                /// <summary>
                /// Equal to standard read rights plus query, enumerate and notify.
                /// </summary>
                Read = 0x00020019,
                Write = 0x00020006,
                Execute = 0x00020019,
                AllAccess = 0x000f003f
            }

            [DllImport("kernel32.dll", EntryPoint = "CreateEvent", CharSet = CharSet.Unicode)]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            internal static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

            [DllImport("Advapi32.dll", EntryPoint = "RegNotifyChangeKeyValue", CallingConvention = CallingConvention.Winapi)]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            internal static extern Int32 RegNotifyChangeKeyValue(
                IntPtr hKey, bool watchSubtree, Int32 notifyFilter, IntPtr hEvent, bool asynchronous);

            [DllImport("advapi32.dll", EntryPoint = "RegOpenKey", CharSet = CharSet.Unicode)]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            internal static extern Int32 RegOpenKey(UIntPtr hKey, string lpSubKey, ref IntPtr phkResult);

            [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Unicode)]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            internal static extern int RegOpenKeyEx(UIntPtr hKey, string lpSubKey, RegOption dwOptions, RegSAM samDesired, ref IntPtr phkResult);

            [DllImport("advapi32.dll", EntryPoint = "RegCreateKeyEx", CharSet = CharSet.Unicode)]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            internal static extern int RegCreateKeyEx(UIntPtr hKey, String
                lpSubKey, int Reserved, String lpClass, RegOption dwOptions, RegSAM samDesired, ref int lpSecurityAttributes, out UInt32 phkResult, out int lpdwDisposition);

            [DllImport("kernel32.dll", SetLastError = true)]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            internal static extern UInt32 WaitForSingleObject(
                IntPtr hHandle,
                UInt32 dwMilliseconds);

            /// <summary>
            /// Returns the zero-based index of the signaled handle, or a timeout or failure code.
            /// </summary>
            [DllImport("kernel32.dll")]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            internal static extern UInt32 WaitForMultipleObjects(uint nCount, IntPtr[] lpHandles, bool
            bWaitAll, uint dwMilliseconds);

            [DllImport("kernel32.dll")]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            internal static extern bool SetEvent(IntPtr hEvent);
        }
    }
}
