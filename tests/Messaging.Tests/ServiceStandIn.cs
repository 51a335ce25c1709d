using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Messaging.Tests
{
    // stubs/VantageService on the service endpoint, its request lines kept. Others serve the endpoint too: wait.
    internal sealed class ServiceStandIn : IDisposable
    {
        private readonly string _data = Path.GetTempFileName();
        private readonly List<string> _lines = new List<string>();
        private const string Ready = "service stand-in ready";
        private readonly Process _process;

        internal ServiceStandIn(JObject data)
        {
            File.WriteAllText(_data, data.ToString());
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VantageServiceStandIn.exe");
            for (int i = 0; ; i++)
            {
                _process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" \"{_data}\"") { UseShellExecute = false, RedirectStandardOutput = true });
                _process.OutputDataReceived += (s, e) => { lock (_lines) if (e.Data != null) _lines.Add(e.Data); };
                _process.BeginOutputReadLine();
                if (Addin.Eventually(() => Seen(Ready) || _process.HasExited) && Seen(Ready))
                {
                    return;
                }

                if (i == 60)
                {
                    throw new InvalidOperationException("the service endpoint is served by another process");
                }

                Thread.Sleep(500);
            }
        }

        internal bool Seen(string text)
        {
            lock (_lines)
            {
                return _lines.Any(l => l.Contains(text));
            }
        }

        internal string[] Requests()
        {
            lock (_lines)
            {
                return _lines.Skip(1).Select(l => l.Split(' ')[0]).ToArray();
            }
        }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
            File.Delete(_data);
        }
    }
}
