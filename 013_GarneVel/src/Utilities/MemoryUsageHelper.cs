/*
 * Tracks a fixed set of processes and applies memory, priority and power-throttling operations to
 * them. The set is the current process plus the WebView2 and other processes that ProcessUtil
 * returns. Initialize must run first to fill the lists; before it, both lists hold only the
 * current process. The throttling subset is computed once, at initialization, as the processes
 * whose execution-speed throttling was off at that moment. Memory usage comes from WMI raw
 * performance data, summed over the tracked process IDs, and failures are logged rather than
 * thrown.
 */
using CoreAudio;
using GarneVel.Utilities.COM;
using Microsoft.Win32;
using System.Diagnostics;
using System.Management;
using System.Runtime.InteropServices;
using Vanara.PInvoke;

namespace GarneVel.Utilities
{
    using Evritra.VantageService.Utilities;

    public class MemoryUsageHelper
    {
        /// <summary>
        /// Seeded with the current process; Initialize appends the rest, and nothing ever removes
        /// entries.
        /// </summary>
        public static List<Process> VantageShellProcesses { get; } = new() { Process.GetCurrentProcess() };
        /// <summary>
        /// Replaced wholesale in Initialize; until then priority and throttling calls affect only
        /// the current process.
        /// </summary>
        public static List<Process> VantageShellNeedPowerThrottlingProcesses { get; private set; } = new() { Process.GetCurrentProcess() };
        private static bool _initialized = false;

        public static void Initialize()
        {
            try
            {
                // The flag is set only after both lists are built, so a call that throws leaves it
                // false and a later call retries.
                if(!_initialized)
                {
                    VantageShellProcesses.AddRange(ProcessUtil.GetVantageWebView2Processes());
                    VantageShellProcesses.AddRange(ProcessUtil.GetVantageMiscProcesses());

                    // Snapshot taken once, so processes already throttled here are excluded from
                    // all later priority and throttling changes. IsProcessPowerThrottlingEnabled
                    // returns false when its query fails, so such processes are kept.
                    VantageShellNeedPowerThrottlingProcesses = VantageShellProcesses.Where(x => !x.IsProcessPowerThrottlingEnabled()).ToList();
                    _initialized = true;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while Initialize. ErrMsg: " + e.Message);
            }
        }

        public static void FreeVantageMemory()
        {
            try
            {
                foreach (Process process in VantageShellProcesses)
                {
                    // EmptyWorkingSet asks Windows to trim the process's resident pages. A false
                    // result is logged and the loop continues, but an exception, for example from
                    // Handle on an exited process, skips the remaining processes.
                    if (!NativeMethods.EmptyWorkingSet(process.Handle))
                        LogUtil.Logger.Error($"Failed to SetWorkingSetSizeForGpuProcess. ErrCode: {NativeMethods.GetLastError()}");
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while FreeVantageMemory. ErrMsg: " + e.Message);
            }
        }

        public static UInt64 GetVantageShellMemoryUsage()
        {
           // Result is in bytes, summed over every tracked process, or 0 if the WMI query fails.
           return GetProcessesPrivateWorkingSet(VantageShellProcesses.Select(x => x.Id));
        }
        
        public static void SetVantageShellProcessPriority(ProcessPriorityClass priority)
        {
            try
            {
                // Only the throttling subset is changed; an exception on one process leaves the
                // later ones untouched.
                foreach (Process process in VantageShellNeedPowerThrottlingProcesses)
                    process.PriorityClass = priority;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while SetVantageShellProcessPriority. ErrMsg: " + e.Message);
            }
        }

        public static void SetVantageShellProcessPowerThrottling(bool flag)
        {
            try
            {
                LogUtil.Logger.Info($"SetVantageShellProcessPowerThrottling: {flag}");
                // With ControlMask set to execution speed, a StateMask with the same bit turns
                // that throttling on and 0 turns it off; other throttling kinds stay under system
                // control.
                Kernel32.PROCESS_POWER_THROTTLING_STATE throttlingState = new Kernel32.PROCESS_POWER_THROTTLING_STATE
                {
                    Version = 1,
                    ControlMask = Kernel32.PROCESS_POWER_THROTTLING_MASK.PROCESS_POWER_THROTTLING_EXECUTION_SPEED,
                    StateMask = flag ? Kernel32.PROCESS_POWER_THROTTLING_MASK.PROCESS_POWER_THROTTLING_EXECUTION_SPEED : 0
                };

                // The struct is marshalled once into unmanaged memory, and the same buffer is
                // passed for every process before being freed after the loop.
                int dwSize = Marshal.SizeOf(throttlingState);
                IntPtr ptrThrottlingState = Marshal.AllocHGlobal(dwSize);
                Marshal.StructureToPtr(throttlingState, ptrThrottlingState, false);

                foreach (Process process in VantageShellNeedPowerThrottlingProcesses)
                {
                    // Priority changes only when the throttling call succeeds: idle when
                    // throttling is turned on, normal when it is turned off.
                    if(Kernel32.SetProcessInformation(process.Handle, Kernel32.PROCESS_INFORMATION_CLASS.ProcessPowerThrottling, ptrThrottlingState, (uint)dwSize))
                        Kernel32.SetPriorityClass(process.Handle, flag? Kernel32.CREATE_PROCESS.IDLE_PRIORITY_CLASS : Kernel32.CREATE_PROCESS.NORMAL_PRIORITY_CLASS);
                    else
                        LogUtil.Logger.Error($"Failed to SetProcessInformation. ErrCode: {Kernel32.GetLastError()}");
                }
                
                Marshal.FreeHGlobal(ptrThrottlingState);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while SetVantageShellProcessPowerThrottling. ErrMsg: " + e.Message);
            }
        }

        /// <summary>
        /// Builds one WQL query with an IDProcess clause for each ID, joined by "or". For example,
        /// IDs 12 and 34 give "... WHERE IDProcess=12 or IDProcess=34". Null or empty input returns
        /// 0 without querying.
        /// </summary>
        private static UInt64 GetProcessesPrivateWorkingSet(IEnumerable<int> processIds)
        {
            UInt64 wsPrivate = 0;
            try
            {
                if(processIds != null && processIds.Any())
                {
                    string query = $"SELECT WorkingSetPrivate FROM Win32_PerfRawData_PerfProc_Process WHERE";
                    for (int i = 0; i < processIds.Count(); i++)
                    {
                        if (i != 0)
                            query += $" or";

                        int processId = processIds.ElementAt(i);
                        // A zero or negative ID contributes no IDProcess clause.
                        if (processId > 0)
                            query += $" IDProcess={processId}";
                    }

                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", query);
                    var workingSets = searcher.Get();
                    foreach (var workingSet in workingSets)
                    {
                        // Each matching row adds its raw private working set, and a process with
                        // no row adds nothing.
                        wsPrivate += (UInt64)workingSet["WorkingSetPrivate"];
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while GetProcessesPrivateWorkingSet. ErrMsg: " + e.Message);
            }
            // If enumeration throws midway, the partial sum collected so far is returned.
            return wsPrivate;
        }
    }
}
