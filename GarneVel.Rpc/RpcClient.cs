using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using GarneVel.RpcCommon;

namespace GarneVel
{
    /// <summary>
    /// Sends one JSON request to the RpcServer listening on an endpoint and returns its response.
    /// Progress and heartbeat messages go to the callbacks while the request runs; a callback that
    /// answers Cancel ends the request with an OperationCanceledException. With no server on the
    /// endpoint the response is ServerUnavailable.
    /// </summary>
    public class RpcClient
    {
        private const int ConnectTimeoutMs = 3000;

        /// <summary>
        /// The response when no server listens on the endpoint: the RPC status 1722 (the RPC
        /// server is unavailable), which callers check for in the 1700-2000 range.
        /// </summary>
        public const string ServerUnavailable = "{\"type\":0,\"errorcode\":1722,\"errordesc\":\"The RPC server is unavailable.\",\"payload\":null}";
        private readonly string _endpoint;

        public RpcClient(string endpoint)
        {
            _endpoint = endpoint;
        }

        public string MakeRequest(string request)
        {
            return MakeRequest(request, null, null);
        }

        public string MakeRequest(string request, Func<string, RpcCallbackResult> onProgress)
        {
            return MakeRequest(request, onProgress, null);
        }

        /// <summary>
        /// Without a heartbeat callback a heartbeat reaches the progress callback as "HeartBeat".
        /// </summary>
        public string MakeRequest(string request, Func<string, RpcCallbackResult> onProgress, Func<RpcCallbackResult> onHeartbeat)
        {
            using (var pipe = new NamedPipeClientStream(".", RpcFrame.PipeName(_endpoint), PipeDirection.InOut))
            {
                try
                {
                    pipe.Connect(ConnectTimeoutMs);
                }
                catch (TimeoutException)
                {
                    return ServerUnavailable;
                }

                using (var reader = RpcFrame.Reader(pipe))
                using (var writer = RpcFrame.Writer(pipe))
                {
                    writer.Write(Process.GetCurrentProcess().Id);
                    writer.Write(request ?? string.Empty);
                    writer.Flush();
                    while (true)
                    {
                        var kind = reader.ReadByte();
                        var text = reader.ReadString();
                        if (kind == RpcFrame.Response)
                        {
                            return text;
                        }

                        if (kind == RpcFrame.Failed)
                        {
                            throw new InvalidOperationException($"RPC endpoint {_endpoint} failed the request: {text}");
                        }

                        var result = RpcCallbackResult.OK;
                        if (kind == RpcFrame.HeartBeat && onHeartbeat != null)
                        {
                            result = onHeartbeat();
                        }
                        else if (onProgress != null)
                        {
                            result = onProgress(text);
                        }

                        writer.Write((byte)result);
                        writer.Flush();
                        if (result == RpcCallbackResult.Cancel)
                        {
                            throw new OperationCanceledException($"RPC request to {_endpoint} was canceled by the caller.");
                        }
                    }
                }
            }
        }
    }
}
