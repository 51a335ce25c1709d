/*
 * Wraps a native DolbyHSAClient in a lazily created singleton and rebuilds it when its callback
 * wait ends. Construction starts a background thread that waits on m_hCrash, then initializes the
 * client; on success it registers a callback and starts a thread that blocks in WaitForCallBack.
 * When that call returns, the client is marked unsupported and cleared, and m_hCrash is signalled.
 * The waiting thread then sleeps three seconds and retries initialization. The public getters and
 * setters act only while bHSASupported is true and turn exceptions into defaults such as -1 or
 * false.
 */
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using MultimediaAddin.ContractHandlers.Dolby.CoreDolby;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace MultimediaAddin.ContractHandlers.Dolby.DolbyAudio
{
    internal class DolbyHSAControl
    {
        /// <summary>
        /// Set to null by WaitForCallback and recreated by RestructDolbyObj; bHSASupported is
        /// cleared before it is nulled, so guarded methods skip it.
        /// </summary>
        private DolbyHSASupport.DolbyHSAClient _client;
        /// <summary>
        /// Kept in a field so the managed delegate stays reachable while native code holds the
        /// function pointer taken from it.
        /// </summary>
        private CallbackDelegate callbackDelegate;
        private IntPtr callbackDelegatePointer;
        private GCHandle gchcallbackDelegate;
        public EventWaitHandle m_hNotify;
        public EventWaitHandle m_hCrash;
        /// <summary>
        /// Raised with the callback's type and value on whichever thread the native client calls
        /// back on.
        /// </summary>
        public event CallbackHandler handler;
        /// <summary>
        /// True only between a successful Initialize and the return of WaitForCallBack.
        /// </summary>
        bool bHSASupported = false;

        private delegate void CallbackDelegate(int type, int value);

        private static DolbyHSAControl _instance = null;
        private static readonly object SynObject = new object();
        public static DolbyHSAControl Instance
        {
            get
            {
                lock (SynObject)
                {
                    // The constructor, including native initialization, runs once, on the first
                    // caller's thread, while this lock is held.
                    return _instance ?? (_instance = new DolbyHSAControl());
                }
            }
        }


        private DolbyHSAControl()
        {
            try
            {
                // Auto-reset, so each Set wakes WaitToReset for exactly one rebuild.
                m_hCrash = new EventWaitHandle(false, EventResetMode.AutoReset);
                // The reset watcher starts before the first Initialize, so it is already waiting
                // by the time the callback thread can signal m_hCrash.
                Thread th_CrashNotify = new Thread(WaitToReset);
                th_CrashNotify.IsBackground = true;
                th_CrashNotify.Start();
                _client = new DolbyHSASupport.DolbyHSAClient();
                // Initialize must return 0; any other result, or an exception, leaves
                // bHSASupported false with no callback thread and no retry.
                if (_client.Initialize() == 0)
                {
                    bHSASupported = true;
                    RegisterCallback();
                    Thread thWaitCB = new Thread(WaitForCallback);
                    thWaitCB.Start();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// This is used to restruct the dolby cotrol object when crash happens
        /// </summary>
        private void RestructDolbyObj()
        {
            try
            {
                // WaitForCallback nulls the client, so a rebuild normally starts with a fresh
                // object.
                if (_client == null)
                {
                    _client = new DolbyHSASupport.DolbyHSAClient();
                }
                // Up to two Initialize attempts, one second apart; if both fail, bHSASupported
                // stays false and guarded methods keep returning defaults.
                int i = 2;//test two times
                while (i > 0)
                {
                    LogUtil.Logger.Info("RestructDolbyObj");
                    if (_client.Initialize() == 0)
                    {
                        LogUtil.Logger.Info("Restruct Success");
                        bHSASupported = true;
                        RegisterCallback();
                        Thread thWaitCB = new Thread(WaitForCallback);
                        thWaitCB.Start();
                        break;
                    }
                    i--;
                    Thread.Sleep(1000);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// This is used to re-register the callback 
        /// </summary>
        private void RegisterCallback()
        {
            // Each registration creates a new delegate and pointer, replacing those from any
            // earlier registration.
            callbackDelegate = new CallbackDelegate(TheCallback);
            callbackDelegatePointer = Marshal.GetFunctionPointerForDelegate(callbackDelegate);    //get callback function's pointer
            gchcallbackDelegate = GCHandle.Alloc(callbackDelegatePointer);
            GC.Collect();
            _client.CallbackRegister(callbackDelegatePointer);
        }

        //the sync callback when dolby state changed
        private void TheCallback(int type, int value)
        {
            // Subscribers run synchronously inside this native callback; with none attached the
            // event is only logged.
            LogUtil.Logger.Info("Recieve Dolby Callback，type " + type + " value: " + value);
            if (this.handler != null)
            {
                this.handler(type, value);
            }
        }

        ///This is used to wait for the callback; when it returns, the client is reset
        private void WaitForCallback()
        {
            // Blocks until the native side stops delivering callbacks; the return is treated as
            // the client having failed.
            long ret = _client.WaitForCallBack();
            LogUtil.Logger.Error("WaitCallback returns: " + ret);
            // The flag is cleared before the client is nulled, so guarded calls see "unsupported"
            // rather than a null client.
            bHSASupported = false;
            _client = null;
            m_hCrash.Set();
        }

        private void WaitToReset()
        {
            if (m_hCrash != null)
            {
                WaitHandle[] hNotifyArray = new WaitHandle[] { m_hCrash };
                while (true)
                {
                    // With a single handle, WaitAny returns 0 when m_hCrash is signalled; the loop
                    // runs for the life of the process.
                    int nResult = WaitHandle.WaitAny(hNotifyArray);
                    switch (nResult)
                    {
                        case 0:
                            // Gives the native side three seconds before the rebuild is attempted.
                            Thread.Sleep(3000);//wait the crash thing
                            RestructDolbyObj();
                            break;
                    }
                }
            }
        }

        public bool IsDolbyHSASupport()
        {
            return bHSASupported;
        }

        public string GetVersionNumber()
        {
            int major = 0;
            int minor = 0;
            int maintenance = 0;
            int developer = 0;
            // This calls _client directly without checking bHSASupported. After a crash, _client
            // is null; the error is caught and the default version is returned.
            try
            {
                _client.GetVersionNumber(ref major, ref minor, ref maintenance, ref developer);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("GetVersionNumber: " + e.Message);
            }
            return string.Format("{0}.{1}.{2}.{3}", major, minor, maintenance, developer);
        }

        /// <summary>
        /// Is Dolby enabled.
        /// </summary>
        public int GetDolbyEnabled()
        {
            // -1 means unavailable or failed, distinct from 0 (off) and 1 (on).
            int ret = -1;
            try
            {
                if (bHSASupported)
                {
                    ret = _client.GetDolbyEnabled() ? 1 : 0;
                }
            }
            catch (Exception e)
            {
                ret = -1;
                LogUtil.Logger.Error("GetDolbyEnabled: " + e.Message);
            }
            return ret;
        }

        /// <summary>
        /// Enable/Disable Dolby
        /// </summary>
        public void SetDolbyEnabled(bool enabled)
        {
            try
            {
                if (bHSASupported)
                {
                    _client.SetDolbyEnabled(enabled);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("SetDolbyEnabled:" + e.Message);
            }
        }


        /// <summary>
        /// Get profile
        /// </summary>
        public int GetActiveProfile()
        {
            // -1 when HSA is unsupported or the call throws; otherwise the native profile number.
            int ret = -1;
            try
            {
                if (bHSASupported)
                {
                    ret = _client.GetActiveProfile();
                }
            }
            catch
            {
                ret = -1;
            }
            return ret;
        }

        /// <summary>
        /// Set profile
        /// </summary>
        public void SetActiveProfile(int value)
        {
            try
            {
                if (bHSASupported)
                {
                    _client.SetActiveProfile(value);
                }
            }
            catch
            {
            }
        }

        public bool GetCSDEnabled()
        {
            bool ret = false;
            try
            {
                if (bHSASupported)
                {
                    ret = _client.GetCSDEnabled();
                }
            }
            catch
            {
            }
            return ret;
        }

        public void SetCSDEnabled(bool value)
        {
            try
            {
                if (bHSASupported)
                {
                    _client.SetCSDEnabled(value);
                }
            }
            catch
            {
            }
        }


        public bool GetECourseSupported()
        {
            bool ret = false;
            try
            {
                if (bHSASupported)
                {
                    ret = _client.GetECourseSupported();
                }
            }
            catch
            {
            }
            return ret;
        }

        /// <summary>
        /// DolbyControl.GetCapability uses this to decide whether the Dynamic profile is offered;
        /// it returns false while HSA is unavailable.
        /// </summary>
        public bool GetSKU()
        {
            bool ret = false;
                try
                {
                    if (bHSASupported)
                    {
                        ret = _client.GetSKU();
                    }
                }
                catch
                {
                }
            return ret;
            }
    }
}
