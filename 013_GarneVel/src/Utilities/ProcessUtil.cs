/*
 * Starts a process at the desktop shell's privilege level instead of the caller's, and finds,
 * lists and kills the WebView2 and helper processes that belong to this shell's package. When not
 * running as SYSTEM, CreateDeElevateProcess calls CreateProcess with the desktop shell's process
 * set as the parent. WebView2 processes are matched by package family name inside an app
 * container, and by the --user-data-dir folder on their command line outside one. Each lookup logs
 * and swallows its own exceptions, so callers get a list that may be empty or partial.
 */
using GarneVel.Applicable;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.Impersonate;
using Evritra.VantageService.Utilities.ProcessUtil;
using Evritra.VantageService.Utilities.WinRTHelper;
using System.Text;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Vanara.PInvoke;
using static Vanara.PInvoke.Kernel32;
using Windows.ApplicationModel;

namespace GarneVel.Utilities
{
    public class ProcessUtil
    {
        /// <summary>
        /// Returns the started Process, or null when the child ended before it could be looked up.
        /// When ImpersonateHelper.IsSystem is true, the launch goes to
        /// ProcessLauncher.LaunchUserProcess. Otherwise the child gets the shell's process as its
        /// parent, and Windows takes the child's token from that parent rather than from the
        /// caller.
        /// </summary>
        public static Process CreateDeElevateProcess(string app, string args, bool visible = false)
        {
            if (ImpersonateHelper.IsSystem())
            {
                using (var pl = new ProcessLauncher())
                {
                    return pl.LaunchUserProcess(app, args);
                }
            }

            // GetShellWindow gives the desktop shell's window, and the id of the process that owns
            // it becomes the parent.
            User32.GetWindowThreadProcessId(User32.GetShellWindow(), out var pid);
            // PROCESS_CREATE_PROCESS is the access right Windows requires on a handle used as
            // PROC_THREAD_ATTRIBUTE_PARENT_PROCESS.
            SafeHPROCESS parentHandle = OpenProcess((ACCESS_MASK)(uint)ProcessAccess.PROCESS_CREATE_PROCESS, false, pid);

            var si = STARTUPINFOEX.Default;
            SizeT lpSize = default;

            // The first call, made with no list yet, only writes the needed byte count into
            // lpSize. The second call initializes the buffer allocated from that count. The count
            // 1 matches the single attribute set below.
            InitializeProcThreadAttributeList(si.lpAttributeList, 1, 0, ref lpSize);
            si.lpAttributeList = Marshal.AllocHGlobal((int)lpSize);
            InitializeProcThreadAttributeList(si.lpAttributeList, 1, 0, ref lpSize);

            // The attribute value must point at the handle, so the handle is written into
            // pointer-sized unmanaged memory that stays allocated until CreateProcess returns.
            var lpValue = Marshal.AllocHGlobal(IntPtr.Size);
            Marshal.WriteIntPtr(lpValue, parentHandle.DangerousGetHandle());

            UpdateProcThreadAttribute(si.lpAttributeList, 0, PROC_THREAD_ATTRIBUTE.PROC_THREAD_ATTRIBUTE_PARENT_PROCESS,
                lpValue, (SizeT)IntPtr.Size, IntPtr.Zero, IntPtr.Zero);

            var line = new StringBuilder();

            // The path is quoted so that spaces in it do not split the command line, and args
            // follow unquoted. Example: app C:\Program Files\Tool\t.exe with args -x gives
            // "C:\Program Files\Tool\t.exe" -x.
            line.Append($"\"{app}\" ");
            line.Append(args);

            // EXTENDED_STARTUPINFO_PRESENT makes CreateProcess read the attribute list from the
            // STARTUPINFOEX; without it the parent attribute is ignored. visible picks a new
            // console window over no window.
            var flags = CREATE_PROCESS.EXTENDED_STARTUPINFO_PRESENT;
            flags |= visible
                ? CREATE_PROCESS.CREATE_NEW_CONSOLE
                : CREATE_PROCESS.CREATE_NO_WINDOW;

            if (!CreateProcess(null, line,
                null, null, false, flags,
                null, null, ref si, out var pi))
            {
                Win32Error err = GetLastError();
                err.ThrowIfFailed($"CreateProcess \"{line}\"");
            }

            // The list is deleted before its buffer is freed. After CreateProcess has returned,
            // neither the list nor the handle copy in lpValue is needed.
            DeleteProcThreadAttributeList(si.lpAttributeList);
            Marshal.FreeHGlobal(si.lpAttributeList);
            Marshal.FreeHGlobal(lpValue);

            // Looked up while the native handle is still open, so the id cannot be reused by another
            // process. A child that has already ended is no longer listed: the launch still
            // succeeded and null is returned.
            Process process = null;
            try
            {
                process = Process.GetProcessById((int)pi.dwProcessId);
            }
            catch (ArgumentException)
            {
                LogUtil.Logger.Info($"CreateDeElevateProcess: {app} already ended.");
            }
            pi.hThread.Close();
            pi.hProcess.Close();
            parentHandle.Close();

            return process;
        }

        /// <summary>
        /// The current process comes first, then its WebView2 processes. An exception keeps
        /// whatever was added before it, so the list can hold only the current process.
        /// </summary>
        public static List<Process> GetVantageShellProcesses()
        {
            var processes = new List<Process>();
            try
            {
                processes.Add(Process.GetCurrentProcess());
                processes.AddRange(GetVantageWebView2Processes());
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"Exception while GetVantageShellProcesses. ErrMsg: {e.Message}");
            }
            return processes;
        }

        public static List<Process> GetVantageWebView2Processes()
        {
            if (!WinRtUtil.IsInAppContainer)
            {
                return GetVantageWebView2ProcessesByCmdLine();
            }

            return GetVantageWebView2ProcessesByPfn();
        }

        /// <summary>
        /// Gathers processes with five fixed names and keeps those whose package family name starts
        /// with the shell's. An exception ends the scan and returns the matches found so far.
        /// </summary>
        public static List<Process> GetVantageMiscProcesses()
        {
            var processes = new List<Process>();
            try
            {
                var allProcesses = new List<Process>();
                allProcesses.AddRange(Process.GetProcessesByName("RuntimeBroker"));
                allProcesses.AddRange(Process.GetProcessesByName("BackgroundTaskHost"));
                allProcesses.AddRange(Process.GetProcessesByName("ToastService"));
                allProcesses.AddRange(Process.GetProcessesByName("DeployAssistant"));
                allProcesses.AddRange(Process.GetProcessesByName("DependencyInstaller"));
                foreach (var process in allProcesses)
                {
                    var pfn = WinRtUtil.GetPackageFamilyName((uint)process.Id);
                    if (!string.IsNullOrWhiteSpace(pfn) && pfn.StartsWith(GarneVel.InjectionObject.VantageAPI.Instance.Shell.PackageFamilyName))
                    {
                        processes.Add(process);
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"Exception while GetVantageMiscProcesses. ErrMsg: {e.Message}");
            }
            return processes;
        }

        /// <summary>
        /// Each Kill is tried on its own, so a process that fails to die is logged and the rest are
        /// still attempted.
        /// </summary>
        public static void KillVantageWv2Processes()
        {
            var processes = GetVantageWebView2Processes();
            foreach (var process in processes)
            {
                try
                {
                    process.Kill();
                }
                catch (Exception e)
                {
                    LogUtil.Logger.Error($"Exception while kill process({process.Id}). ErrMsg: {e.Message}");
                }
            }
        }

        private static List<Process> GetVantageWebView2ProcessesByPfn()
        {
            var processes = new List<Process>();
            try
            {
                var allProcesses = Process.GetProcessesByName("msedgewebview2");
                foreach (var process in allProcesses)
                {
                    var pfn = WinRtUtil.GetPackageFamilyName((uint)process.Id);
                    if (!string.IsNullOrWhiteSpace(pfn) && pfn.StartsWith(GarneVel.InjectionObject.VantageAPI.Instance.Shell.PackageFamilyName))
                    {
                        processes.Add(process);
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"Exception while GetVantageWebView2ProcessesByPfn. ErrMsg: {e.Message}");
            }

            return processes;
        }

        /// <summary>
        /// With no UserDataFolder nothing can be matched, so the thrown exception is logged and an
        /// empty list is returned.
        /// </summary>
        private static List<Process> GetVantageWebView2ProcessesByCmdLine()
        {
            var processes = new List<Process>();
            try
            {
                if (string.IsNullOrEmpty(AppConfiguration.Instance.WebAppContainer?.UserDataFolder))
                {
                    throw new Exception("WebAppContainer.UserDataFolder is null or empty");
                }

                var allProcesses = Process.GetProcessesByName("msedgewebview2");
                foreach (var process in allProcesses)
                {
                    var commandLine = process.GetCommandLine();
                    if (string.IsNullOrWhiteSpace(commandLine)) continue;
                    // Both the quoted and the unquoted form of the switch match, ignoring case.
                    // Example: with folder C:\Data, a command line holding
                    // --user-data-dir="C:\Data" or --user-data-dir=C:\Data is kept.
                    if (commandLine.IndexOf($"--user-data-dir=\"{AppConfiguration.Instance.WebAppContainer.UserDataFolder}", StringComparison.OrdinalIgnoreCase) != -1 ||
                        commandLine.IndexOf($"--user-data-dir={AppConfiguration.Instance.WebAppContainer.UserDataFolder}", StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        processes.Add(process);
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"Exception while GetVantageWebView2ProcessesByCmdLine. ErrMsg: {e.Message}");
            }

            return processes;
        }
    }
}
