using System;
using System.Diagnostics;

namespace Evritra.VantageService.Utilities.ProcessUtil
{
    public static class ProcessHelper
    {
        /// <summary>The executable file of a running process; null when it is gone or can't be read.</summary>
        public static string GetProcessFullPath(int processId)
        {
            try
            {
                using (var process = Process.GetProcessById(processId))
                {
                    return process.MainModule?.FileName;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
