using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using GarneVel.RpcCommon;

namespace GarneVel
{
    /// <summary>
    /// Serves JSON requests on an endpoint (a named pipe of that name), each connection on its own
    /// thread. The handler gets the request, the caller's process id, and gives the response;
    /// while it runs, ReportProgress and MakeHeartBeat on that thread reach the caller.
    /// </summary>
    public class RpcServer
    {
        public delegate bool RequestHandler(string request, out string response, uint callerPid);

        /// <summary>Returned by ReportProgress/MakeHeartBeat when the client cancelled.</summary>
        public const int ClientClosedRequest = 499;

        [ThreadStatic]
        private static PipeStream _currentPipe;

        private readonly string _endpoint;
        private RequestHandler _handler;
        private Thread _listener;
        private volatile bool _stopped;

        public RpcServer(string endpoint)
        {
            _endpoint = endpoint;
        }

        /// <summary>
        /// Starts listening. Returns false when another server already serves the endpoint, so only
        /// the first process to start wins it.
        /// </summary>
        public bool Start(RequestHandler handler)
        {
            if (_listener != null || IsServed(_endpoint))
            {
                return false;
            }

            _handler = handler;
            var listening = NewPipe();
            _listener = new Thread(() => Listen(listening)) { IsBackground = true, Name = "RpcServer " + _endpoint };
            _listener.Start();
            return true;
        }

        public void Stop()
        {
            if (_listener == null || _stopped)
            {
                return;
            }

            _stopped = true;
            // A last connection wakes the listener so it sees the stop.
            IsServed(_endpoint);
            _listener.Join();
        }

        /// <summary>Sends a progress message to the caller of the request this thread serves.</summary>
        public static int ReportProgress(string progress)
        {
            return Send(RpcFrame.Progress, progress);
        }

        /// <summary>Tells the caller of the request this thread serves that it is still running.</summary>
        public static int MakeHeartBeat()
        {
            return Send(RpcFrame.HeartBeat, RpcFrame.HeartBeatText);
        }

        private static int Send(byte kind, string text)
        {
            var pipe = _currentPipe ?? throw new InvalidOperationException("No RPC request is served on this thread.");
            using (var writer = RpcFrame.Writer(pipe))
            using (var reader = RpcFrame.Reader(pipe))
            {
                writer.Write(kind);
                writer.Write(text ?? string.Empty);
                writer.Flush();
                return (RpcCallbackResult)reader.ReadByte() == RpcCallbackResult.Cancel ? ClientClosedRequest : 0;
            }
        }

        private static bool IsServed(string endpoint)
        {
            try
            {
                using (var probe = new NamedPipeClientStream(".", RpcFrame.PipeName(endpoint), PipeDirection.InOut))
                {
                    probe.Connect(100);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private NamedPipeServerStream NewPipe()
        {
            return new NamedPipeServerStream(RpcFrame.PipeName(_endpoint), PipeDirection.InOut,
                NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte);
        }

        private void Listen(NamedPipeServerStream listening)
        {
            while (true)
            {
                listening.WaitForConnection();
                if (_stopped)
                {
                    listening.Dispose();
                    return;
                }

                var connected = listening;
                listening = NewPipe();
                new Thread(() => Serve(connected)) { IsBackground = true }.Start();
            }
        }

        private void Serve(NamedPipeServerStream pipe)
        {
            try
            {
                using (pipe)
                using (var reader = RpcFrame.Reader(pipe))
                using (var writer = RpcFrame.Writer(pipe))
                {
                    var callerPid = (uint)reader.ReadInt32();
                    var request = reader.ReadString();
                    _currentPipe = pipe;
                    string response;
                    bool handled;
                    try
                    {
                        handled = _handler(request, out response, callerPid);
                    }
                    catch (Exception e)
                    {
                        handled = false;
                        response = e.Message;
                    }
                    finally
                    {
                        _currentPipe = null;
                    }

                    writer.Write(handled ? RpcFrame.Response : RpcFrame.Failed);
                    writer.Write(response ?? string.Empty);
                    writer.Flush();
                }
            }
            catch (Exception)
            {
                // The caller went away (or was a probe): nothing is left to answer.
            }
        }
    }
}
