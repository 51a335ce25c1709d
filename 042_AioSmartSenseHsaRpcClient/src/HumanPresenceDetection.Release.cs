using static AioSmartSenseHsaRpcClient.NativeWrap;

namespace AioSmartSenseHsaRpcClient
{
    public sealed partial class HumanPresenceDetection
    {
        /// <summary>
        /// Stops the native callback and closes the client once; a zero handle means it is already
        /// released, so Dispose and the finalizer may both call this.
        /// </summary>
        private void ReleaseUnmanagedResources()
        {
            if (_rpcClient == 0)
                return;
            ActualClient.HPDRpcClientStopCallback(_rpcClient);
            ActualClient.HPDRpcClientClose(_rpcClient);
            _rpcClient = 0;
        }
    }
}
