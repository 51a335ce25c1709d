using System.IO;
using System.IO.Pipes;
using System.Text;

namespace GarneVel.RpcCommon
{
    /// <summary>
    /// What a client's progress or heartbeat callback answers: Cancel makes the server's
    /// ReportProgress/MakeHeartBeat return 499. NoError is the other callers' name for OK.
    /// </summary>
    public enum RpcCallbackResult
    {
        OK = 0,
        NoError = OK,
        Cancel = 1,
    }

    /// <summary>
    /// The framing both sides share. The client writes its process id and the request; the server
    /// answers with messages of a kind and a text; the client answers each progress or heartbeat
    /// message with one RpcCallbackResult byte. The caller's pid travels in the framing because a
    /// pipe peer's pid cannot be read the same way on every system.
    /// </summary>
    internal static class RpcFrame
    {
        internal const byte Response = 0;
        internal const byte Failed = 1;
        internal const byte Progress = 2;
        internal const byte HeartBeat = 3;
        internal const string HeartBeatText = "HeartBeat";

        internal static string PipeName(string endpoint) => endpoint;

        internal static BinaryReader Reader(PipeStream pipe) => new BinaryReader(pipe, new UTF8Encoding(false), true);

        internal static BinaryWriter Writer(PipeStream pipe) => new BinaryWriter(pipe, new UTF8Encoding(false), true);
    }
}
