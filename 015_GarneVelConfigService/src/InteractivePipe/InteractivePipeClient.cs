using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace GarneVel.ConfigService.InteractivePipe
{
    /// <summary>
    /// The writing end of the anonymous pipe that the service hands to the config agent: one
    /// message a line, as JSON.
    /// </summary>
    public class InteractivePipeClient : IDisposable
    {
        private readonly AnonymousPipeClientStream _pipe;
        private readonly StreamWriter _writer;

        public InteractivePipeClient(string pipeHandle)
        {
            _pipe = new AnonymousPipeClientStream(PipeDirection.Out, pipeHandle);
            _writer = new StreamWriter(_pipe, new UTF8Encoding(false)) { AutoFlush = true };
        }

        public void WriteMessage(PipeMessage message)
        {
            _writer.WriteLine(message.ToJson());
        }

        public void Dispose()
        {
            _writer.Dispose();
            _pipe.Dispose();
        }
    }
}
