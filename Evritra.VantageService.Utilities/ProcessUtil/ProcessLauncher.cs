using System;
using System.Diagnostics;

namespace Evritra.VantageService.Utilities.ProcessUtil
{
    /// <summary>
    /// Starts a program as the logged-on user. The product does this from its SYSTEM service with
    /// the user's session token; here the process already runs as the user and starts it directly.
    /// </summary>
    public sealed class ProcessLauncher : IDisposable
    {
        public Process LaunchUserProcess(string path, string args, string workDir = null)
        {
            var startInfo = new ProcessStartInfo(path, args ?? string.Empty) { UseShellExecute = false };
            if (workDir != null)
            {
                startInfo.WorkingDirectory = workDir;
            }

            return Process.Start(startInfo);
        }

        public void Dispose()
        {
        }
    }
}
