/*
 * Wraps the Dolby Fusion RPC endpoint and exposes it to script callers, reporting property changes
 * back as events. Construction opens the endpoint once, and a zero return marks the client as
 * supported. Most calls, including RegistryCallback, do nothing unless that flag is set. Once
 * RegistryCallback passes this object to the remote side, OnPropertyChanged receives JSON and
 * raises Callback, which goes to DispatchEvent under the name "Callback". Query methods never
 * throw to the caller: failures are logged and replaced with zeroed or fixed failure JSON.
 */
using GarneVel.InjectionObject.Components.Shared;
using System;
using System.Runtime.InteropServices;
using Evritra.VantageService.Utilities.SerializeUtil;
using SerializeUtil = Evritra.VantageService.Utilities.SerializeUtil.SerializeUtil;

namespace GarneVel.InjectionObject.Components.RpcClients
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public sealed class DolbyFusionRpcClient : EventListener, Dolby.Fusion.IFusionEvent
    {
        /// <summary>
        /// Guards lazy creation in Instance so that concurrent first calls still build only one
        /// client.
        /// </summary>
        private static readonly object SynObject = new object();
        private static DolbyFusionRpcClient _instance = null;

        public event EventHandler<string> Callback;

        private readonly Dolby.Fusion.CDolbyFusion _rpcClient;

        /// <summary>
        /// Set to true only when OpenRPCEndpoint returns 0, here or in ConnectEndpoint. Nothing in
        /// this class sets it back to false.
        /// </summary>
        private bool _isSupported = false;

        public static DolbyFusionRpcClient Instance
        {
            get
            {
                lock (SynObject)
                {
                    // The constructor opens the endpoint, so the first Instance access pays the
                    // cost of the RPC connection.
                    return _instance ?? (_instance = new DolbyFusionRpcClient());
                }
            }
        }

        private DolbyFusionRpcClient()
        {
            // The lambda supplies the event name itself instead of relying on the sender argument.
            Callback += (sender, e) => DispatchEvent(@"Callback", e);

            try
            {
                _rpcClient = new Dolby.Fusion.CDolbyFusion();
                var ret = _rpcClient.OpenRPCEndpoint();
                if (ret == 0)
                {
                    _isSupported = true;
                }
                LogUtil.Logger.Info($"DolbyFusionRpcClient constructure ret {ret}");
            }
            catch (Exception e)
            {
                // If creating the client throws, _rpcClient stays null and every later call takes
                // its fallback path.
                LogUtil.Logger.Info(@"DolbyFusionRpcClient constructure error " + e.Message);
            }
        }

        /// <summary>
        /// Reopens the endpoint and returns the raw result, or -1 when no client object exists.
        /// Only a 0 result marks the client as supported.
        /// </summary>
        public long ConnectEndpoint()
        {
            long ret = -1;
            if(_rpcClient != null)
            {
                ret = _rpcClient.OpenRPCEndpoint();
                if(ret == 0)
                {
                    _isSupported = true;
                }
            }
            return ret;
        }

        public void DisconnectEndpoint()
        {
            // The endpoint is closed only if it was opened successfully at some point, because the
            // check uses _isSupported.
            if(_rpcClient != null && _isSupported)
            {
                _rpcClient.CloseRPCEndpoint();
            }
        }

        public void UnRegistryCallback()
        {
            LogUtil.Logger.Info(@"DolbyFusionRpcClient UnRegistryCallback");
            try
            {
                if (_rpcClient != null && _isSupported)
                {
                    _rpcClient.UnregisterCallback();
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info(@"DolbyFusionRpcClient UnRegistryCallback error " + e.Message);
            }
        }

        public void RegistryCallback()
        {
            try
            {
                if (_rpcClient != null && _isSupported)
                {
                    // Passing this object lets the remote side call OnPropertyChanged.
                    _rpcClient.RegisterCallback(this);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info(@"DolbyFusionRpcClient RegistryCallback error " + e.Message);
            }
        }

        public bool GetDolbyFusionSupported()
        {
            return _isSupported;
        }

        public string GetVersion()
        {
            // The zeros stay in place if the client is unsupported or the call throws, so the
            // result is then four zeros.
            int major = 0, minor = 0, patch = 0, build = 0;
            try
            {
                if (_rpcClient != null && _isSupported)
                {
                    _rpcClient.GetVersionNumber(out major, out minor, out patch, out build);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info(@"DolbyFusionRpcClient GetVersionNumber error " + e.Message);
            }

            // The four numbers are serialized together as one JSON value.
            return SerializeUtil.ToJson(new Vector<int, int, int, int>(major, minor, patch, build));
        }

        public string GetProperty(string name)
        {
            try
            {
                if (_rpcClient != null && _isSupported)
                {
                    return _rpcClient.GetProperty(name);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info(@"DolbyFusionRpcClient GetProperty: " + name + @" error " + e.Message);
            }
            // Reached both when the client is unsupported and when the call throws, so callers
            // cannot tell these cases apart.
            return "{\"success\":false,\"message\":\"GetProperty error\"}";
        }

        public string SetProperty(string inJson)
        {
            try
            {
                if (_rpcClient != null && _isSupported)
                {
                    return _rpcClient.SetProperty(inJson);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info(@"DolbyFusionRpcClient SetProperty: " + inJson + @" error " + e.Message);
            }
            return "{\"success\":false,\"message\":\"SetProperty error\"}";
        }

        /// <summary>
        /// Invoked from the remote side through the event interface once RegistryCallback has run.
        /// The JSON is passed through unchanged.
        /// </summary>
        public void OnPropertyChanged(string json)
        {
            Callback?.Invoke(@"Callback", json);
        }
    }
}
