/*
 * Starts an external program with a chosen window style and optionally waits for it to finish.
 */
using System;
using System.Diagnostics;

namespace MultimediaAddin.ContractHandlers.Dolby.CoreDolby
{
    public static class ProcessExec
    {
        /// <summary>
        /// Returns the exit code when wait is true, and 0 when not waiting or when Process.Start
        /// returns no process. It returns -1 when starting or waiting throws, for example for a
        /// missing file.
        /// </summary>
        private static int ExecuteSync(ProcessWindowStyle winStyle, string exe, string param, bool wait)
        {
            int result = 0;

            ProcessStartInfo si = new ProcessStartInfo();
            si.Arguments = param;
            si.FileName = exe;
            si.WindowStyle = winStyle;

            try
            {
                Process process = Process.Start(si);
                if (process != null && wait)
                {
                    process.WaitForExit();
                    result = process.ExitCode;
                    process.Close();
                }
            }
            catch (Exception)
            {
                result = -1;
            }

            return result;
        }

        public static int HiddenExecuteSync(string exe, string param, bool wait)
        {
            return ExecuteSync(ProcessWindowStyle.Hidden, exe, param, wait);
        }

        public static int NormalExecuteSync(string exe, string param, bool wait)
        {
            return ExecuteSync(ProcessWindowStyle.Normal, exe, param, wait);
        }
    }
}
