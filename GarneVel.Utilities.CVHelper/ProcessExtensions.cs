using System;
using System.Diagnostics;
using System.IO;
using GenericMessagingAddin.Utilities;

namespace GarneVel.Utilities.CVHelper
{
    /// <summary>
    /// Who started a process, and whether that starter may be trusted: a starter is trusted when the
    /// program file it runs passes the code validation (CvHelper.IsAssemblyTrusted, which honours the
    /// developer bypass).
    /// </summary>
    public static class ProcessExtensions
    {
        /// <summary>
        /// The id of the process that started this one, read from /proc. Code run by ExecuteAssembly in
        /// another AppDomain of its starter (as a host started in-process is) was started by that very
        /// process, so its own id is given.
        /// </summary>
        public static int ParentProcessId(this Process process)
        {
            if (process.Id == Process.GetCurrentProcess().Id && !AppDomain.CurrentDomain.IsDefaultAppDomain())
            {
                return process.Id;
            }

            // "pid (name) state ppid ...": the name may hold spaces and brackets, so fields count from the last ')'.
            var stat = File.ReadAllText($"/proc/{process.Id}/stat");
            return int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
        }

        /// <summary>
        /// The starter must run a trusted program file; a starter that is this process itself runs the
        /// program its default domain was started with.
        /// </summary>
        public static bool IsParentProcessTrusted(this Process process)
        {
            try
            {
                var parentId = process.ParentProcessId();
                if (parentId == process.Id)
                {
                    return CvHelper.IsAssemblyTrusted(Environment.GetCommandLineArgs()[0], out _);
                }

                using (var parent = Process.GetProcessById(parentId))
                {
                    return CvHelper.IsAssemblyTrusted(parent.MainModule?.FileName, out _);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn("Parent process check failed: " + e.Message);
                return false;
            }
        }
    }
}
