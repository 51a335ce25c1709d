/*
 * Wraps the native Dolby client and exposes profile, enabled-state and spatial-audio queries, plus
 * change notifications, as events. Initialization runs on a background task, so the singleton is
 * returned before the native client is ready. Until initialization succeeds, _bSupported stays
 * false and every query returns false or -1. After a successful Initialize, a thread-pool work
 * item waits for native callbacks. Those callbacks arrive in TheCallback and are dispatched as
 * "type,value" strings under the event name "Callback".
 */
using DolbyClient;
using GarneVel.InjectionObject.Components.Shared;
using System;
using System.Runtime.InteropServices;
using Windows.Foundation;
using Windows.System.Threading;

namespace GarneVel.InjectionObject.Components.RpcClients
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public sealed class DolbyRpcClient : EventListener
    {
        private static readonly object SynObject = new object();
        private static DolbyRpcClient _instance = null;

        public event EventHandler<string> Callback;

        private DolbyClient.RpcClient _rpcClient;
        /// <summary>
        /// Keeps the delegate handed to Initialize referenced by this instance for as long as the
        /// client lives.
        /// </summary>
        private DolbyClient.RpcClient.DolbyIntermediateResponseHandler _callbackDelegate;

        /// <summary>
        /// Becomes true only after Initialize returns 0 on the background task. Every query checks
        /// it before touching _rpcClient.
        /// </summary>
        private bool _bSupported;
        private int _errorCode;
        /// <summary>
        /// Reads as true until GetSKU replaces it after a successful initialization. It also stays
        /// true if initialization fails.
        /// </summary>
        private bool _isDynamicSupported = true;

        public static DolbyRpcClient Instance
        {
            get
            {
                lock (SynObject)
                {
                    return _instance ?? (_instance = new DolbyRpcClient());
                }
            }
        }

        private DolbyRpcClient()
        {
            Callback += DispatchEvent;

            // The constructor returns at once, so calls made right after the first Instance access
            // can still see the unsupported defaults.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    _rpcClient = new DolbyClient.RpcClient();
                    _callbackDelegate = TheCallback;
                    // A nonzero code leaves the client unsupported. The code is kept in
                    // _errorCode.
                    _errorCode = _rpcClient.Initialize(_callbackDelegate);
                    if (_errorCode == 0)
                    {
                        _bSupported = true;
                        _isDynamicSupported = _rpcClient.GetSKU();
                        //create a task to run waitForCallback without blocking upper functions
                        ThreadPool.RunAsync(
                            (IAsyncAction handler) =>
                            {
                                // Waits for callbacks from the native client, which come back
                                // through TheCallback.
                                _rpcClient.WaitForCallBack();
                            }
                        );
                    }
                }
                catch (Exception e)
                {
                    LogUtil.Logger.Error(@"DolbyRpcClient constructure error " + e.Message);
                }
            });
        }

        public void RegisterCallback(DolbyEffectChangeEvent callback)
        {
        }

        public bool GetDolbyHSASupported()
        {
            return _bSupported;
        }

        public bool GetDynamicSupported()
        {
            return _isDynamicSupported;
        }

        public int GetDolbyProfile()
        {
            if (_bSupported)
            {
                // Returns -1 when unsupported. Otherwise it returns whatever the native client
                // reports.
                return _rpcClient.GetActiveProfile();
            }
            return -1;
        }

        public bool SetDolbyProfile(int mode)
        {
            // Short-circuiting means the native setter is never called while unsupported, and the
            // result is then false.
            return _bSupported && _rpcClient.SetActiveProfile(mode);
        }

        public bool GetDolbyState()
        {
            return _bSupported && _rpcClient.GetDolbyEnabled();
        }

        public bool SetDolbyState(bool enabled)
        {
            return _bSupported && _rpcClient.SetDolbyEnabled(enabled);
        }

        public bool IsSpatialAudioSupported()
        {
            return _bSupported && _rpcClient.IsSpatialAudioSupported();
        }

        public long GetSpatialAudioStatus()
        {
            if (_bSupported)
            {
                return _rpcClient.GetSpatialAudioStatus();
            }

            return -1;
        }

        private void TheCallback(long type, long value)
        {
            // A native callback with type 3 and value 1 reaches listeners as "3,1".
            Callback?.Invoke(@"Callback", $@"{type},{value}");
        }
    }
}
