/*
 * Adds extension methods on Process that read a process's command line, parent, access token and
 * power-throttling state through Win32 and native calls. The command-line path locates the
 * target's Process Environment Block and follows its process-parameters pointer. It then reads the
 * command-line UNICODE_STRING header and the UTF-16 text it points to, choosing 32- or 64-bit
 * layouts from the target's bitness and this process's own. Private helpers signal failure by
 * throwing Win32Exception, and the public methods catch exceptions, log them and return an empty
 * string, null, IntPtr.Zero or false.
 */
using Vanara.PInvoke;
using Windows.System;

namespace GarneVel.Utilities
{
    using Evritra.VantageService.Utilities;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.InteropServices;

    public static class ProcessExtensions
    {
        public static string GetCommandLine(this Process process)
        {
            try
            {
                return GetCommandLineCore(process.Handle);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while GetCommandLine. ErrMsg: " + e.Message);
            }
            // Reached only after a logged exception; a successfully read empty command line also
            // comes back empty.
            return string.Empty;
        }

        /// <summary>
        /// Walks a Toolhelp snapshot of all processes to find this process's entry and the parent
        /// ID recorded in it.
        /// </summary>
        public static Process? GetParent(this Process process)
        {
            int parentPid = 0;
            int pid = process.Id;
            try
            {
                // The process ID argument is ignored for a process snapshot, which always covers
                // every process.
                Kernel32.HSNAPSHOT snapHandle = Kernel32.CreateToolhelp32Snapshot(Kernel32.TH32CS.TH32CS_SNAPPROCESS, 0);
                if (snapHandle == IntPtr.Zero)
                    return null;

                Kernel32.PROCESSENTRY32 procEntry = new Kernel32.PROCESSENTRY32();
                // dwSize must hold the structure size before Process32First, or the enumeration
                // fails.
                procEntry.dwSize = (uint)Marshal.SizeOf(typeof(Kernel32.PROCESSENTRY32));
                if (!Kernel32.Process32First(snapHandle, ref procEntry))
                {
                    return null;
                }

                // Stops once a nonzero parent ID is found or the snapshot runs out, so an entry
                // whose parent ID is 0 ends with null.
                do
                {
                    if (pid == procEntry.th32ProcessID)
                        parentPid = (int)procEntry.th32ParentProcessID;
                } while ((parentPid == 0) && Kernel32.Process32Next(snapHandle, ref procEntry));

                if (parentPid > 0)
                {
                    // GetProcessById throws if the parent has already exited, and the catch then
                    // returns null. Windows can reuse an exited parent's ID, so the returned
                    // process may not be the original parent.
                    return Process.GetProcessById(parentPid);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while Get Process Parent. ErrMsg: " + e.Message);
                return null;
            }
            return null;
        }

        public static IntPtr GetProcessToken(this Process process)
        {
            try
            {
                // Opens the token with query access only.
                if (AdvApi32.OpenProcessToken(process.Handle, AdvApi32.TokenAccess.TOKEN_QUERY, out var tokenHandle))
                {
                    // ReleaseOwnership detaches the raw handle from its wrapper, so closing it
                    // falls to the caller.
                    return tokenHandle.ReleaseOwnership();
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while GetProcessToken. ErrMsg: " + e.Message);
            }
            return IntPtr.Zero;
        }

        public static bool IsProcessPowerThrottlingEnabled(this Process process)
        {
            try
            {
                // Only Version and ControlMask are filled; GetProcessInformation writes the
                // current StateMask into the same buffer.
                Kernel32.PROCESS_POWER_THROTTLING_STATE throttlingState = new Kernel32.PROCESS_POWER_THROTTLING_STATE
                {
                    Version = 1,
                    ControlMask = Kernel32.PROCESS_POWER_THROTTLING_MASK.PROCESS_POWER_THROTTLING_EXECUTION_SPEED,
                };

                int dwSize = Marshal.SizeOf(throttlingState);
                IntPtr ptrThrottlingState = Marshal.AllocHGlobal(dwSize);
                try
                {
                    Marshal.StructureToPtr(throttlingState, ptrThrottlingState, false);

                    if (Kernel32.GetProcessInformation(process.Handle, Kernel32.PROCESS_INFORMATION_CLASS.ProcessPowerThrottling, ptrThrottlingState, (uint)dwSize))
                    {
                        Kernel32.PROCESS_POWER_THROTTLING_STATE currentState =
                            (Kernel32.PROCESS_POWER_THROTTLING_STATE)(Marshal.PtrToStructure(ptrThrottlingState, typeof(Kernel32.PROCESS_POWER_THROTTLING_STATE))
                            ?? new Kernel32.PROCESS_POWER_THROTTLING_STATE());

                        // Any nonzero StateMask counts as enabled. A failed query, a cleared mask
                        // or an exception all yield false.
                        if (currentState.StateMask != 0)
                            return true;
                    }
                }
                finally
                {
                    // Frees the buffer on every path, including the early return of true.
                    Marshal.FreeHGlobal(ptrThrottlingState);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while IsProcessPowerThrottlingEnabled. ErrMsg: " + e.Message);
            }
            return false;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "GetCommandLine has a well-known name.")]
        private static string GetCommandLineCore(IntPtr hProcess)
        {
            // A 32-bit caller cannot read a 64-bit target's PEB, so this throws, and
            // GetCommandLine turns that into an empty string.
            int bitness = GetProcessBitness(hProcess);

            if (bitness == 64 && !Environment.Is64BitProcess)
            {
                throw new Win32Exception(
                    "The current process should run in 64 bit mode to be able to get the environment of another 64 bit process.");
            }

            // For a 32-bit target seen from a 64-bit caller, GetPeb32 returns the WOW64 PEB;
            // otherwise the native PEB from basic information is used.
            IntPtr peb = bitness == 64 ? GetPebNative(hProcess) : GetPeb32(hProcess);

            int readOffset;
            int commandLineOffset;
            if (bitness == 64)
            {
                readOffset = 0x20; // (x64) offset inside of PEB containing address of ProcessParameters info.
                commandLineOffset = 0x70; // (x64) offset inside of ProcessParameters containing CommandLine property offset.
            }
            else
            {
                readOffset = 0x10; // (x32) offset inside of PEB containing address of ProcessParameters info.
                commandLineOffset = 0x40; // (x32) offset inside of ProcessParameters containing CommandLine property offset.
            }

            IntPtr rtlInfo;
            // rtlInfo receives the address of the target's process-parameters block; a short read
            // makes this throw.
            if (!TryReadIntPtr(hProcess, peb + readOffset, out rtlInfo))
            {
                throw new Win32Exception("Unable to read PEB.");
            }

            int length;
            IntPtr stringPointer;
            // When caller and target bitness match, the native UnicodeString layout applies.
            // Otherwise the caller is 64-bit and the target 32-bit, so UnicodeString32 is used and
            // its 32-bit Buffer is widened into an IntPtr.
            if ((bitness == 64 && Environment.Is64BitProcess) ||
                (bitness == 32 && !Environment.Is64BitProcess))
            {
                var str = new GarneVel.Utilities.COM.NativeMethods.UnicodeString();
                if (!GarneVel.Utilities.COM.NativeMethods.ReadProcessMemory(
                    hProcess,
                    rtlInfo + commandLineOffset,
                    ref str,
                    new IntPtr(Marshal.SizeOf(str)),
                    IntPtr.Zero))
                {
                    throw new Win32Exception(
                        $"Unable to read command line, win32 error {Marshal.GetLastWin32Error()}");
                }

                // Length is a byte count, not a character count, so it sizes the byte array
                // directly; for example, 20 bytes hold 10 UTF-16 characters.
                length = str.Length;
                stringPointer = str.Buffer;
            }
            else
            {
                var str = new GarneVel.Utilities.COM.NativeMethods.UnicodeString32();
                if (!GarneVel.Utilities.COM.NativeMethods.ReadProcessMemory(
                    hProcess,
                    rtlInfo + commandLineOffset,
                    ref str,
                    new IntPtr(Marshal.SizeOf(str)),
                    IntPtr.Zero))
                {
                    throw new Win32Exception(
                        $"Unable to read command line, win32 error {Marshal.GetLastWin32Error()}");
                }

                length = str.Length;
                stringPointer = new IntPtr(str.Buffer);
            }

            var strBytes = new byte[length];
            if (!GarneVel.Utilities.COM.NativeMethods.ReadProcessMemory(
                hProcess,
                stringPointer,
                strBytes,
                new IntPtr(length),
                IntPtr.Zero))
            {
                throw new Win32Exception(
                    $"Unable to read command line, win32 error {Marshal.GetLastWin32Error()}");
            }

            // Decoded as UTF-16 little-endian, the Windows wide-string format.
            return System.Text.Encoding.Unicode.GetString(strBytes);
        }

        /// <summary>
        /// Returns true only if exactly IntPtr.Size bytes were copied; a failed read throws rather
        /// than returning false.
        /// </summary>
        private static bool TryReadIntPtr(IntPtr hProcess, IntPtr ptr, out IntPtr readPtr)
        {
            // The size will always by the pointer size (4 in x32 processes, 8 in x64 processes).
            IntPtr size = new IntPtr(IntPtr.Size);
            IntPtr read = IntPtr.Zero;
            if (!GarneVel.Utilities.COM.NativeMethods.ReadProcessMemory(hProcess, ptr, out readPtr, size, ref read))
            {
                throw new Win32Exception("Unable to ReadProcessMemory.");
            }

            return read == size;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "IsWow64Process has a well-known name.")]
        private static int GetProcessBitness(IntPtr hProcess)
        {
            // A 32-bit operating system runs only 32-bit processes.
            if (!Environment.Is64BitOperatingSystem)
            {
                return 32;
            }

            bool isWow64Process;
            // If the WOW64 query itself fails, the target is treated as 32-bit.
            if (!GarneVel.Utilities.COM.NativeMethods.IsWow64Process(hProcess, out isWow64Process))
            {
                return 32;
            }

            // On a 64-bit OS, a process outside WOW64 is native 64-bit, while one under WOW64 is
            // 32-bit.
            if (!isWow64Process)
            {
                return 64;
            }

            return 32;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "PEB means Process Environment Block, a well-known name.")]
        private static IntPtr GetPeb32(IntPtr hProcess)
        {
            // In a 32-bit caller, a 32-bit target's PEB is simply the native one.
            if (!Environment.Is64BitProcess)
            {
                return GetPebNative(hProcess);
            }

            // If the current process is 64 bits then we are able to query 32 bit processes PEB.
            IntPtr peb = IntPtr.Zero;
            int processRead = 0;
            int expectedSize = Marshal.SizeOf(peb);

            // (0x1a = 26) = ProcessWow64Information
            GarneVel.Utilities.COM.NativeMethods.NtQueryInformationProcess(
                hProcess,
                0x1a,
                ref peb,
                expectedSize,
                ref processRead);

            // Success is judged by the byte count written, and anything other than the pointer
            // size throws.
            if (processRead != expectedSize)
            {
                throw new Win32Exception("Unable to query process information.");
            }

            return peb;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "PEB means Process Environment Block, a well-known name.")]
        private static IntPtr GetPebNative(IntPtr hProcess)
        {
            // The basic-information record carries the PEB base address in the target's address
            // space.
            GarneVel.Utilities.COM.NativeMethods.ProcessInformation basicInfo = new GarneVel.Utilities.COM.NativeMethods.ProcessInformation();

            int expectedSize = Marshal.SizeOf(basicInfo);
            int processRead;

            // (0 = ProcessBasicInformation) = ProcessBasicInformation
            GarneVel.Utilities.COM.NativeMethods.NtQueryInformationProcess(
                hProcess,
                0,
                ref basicInfo,
                expectedSize,
                out processRead);

            // Success is judged by the byte count written, and a count that differs from the
            // record size throws.
            if (processRead != expectedSize)
            {
                throw new Win32Exception("Unable to query process information.");
            }

            // The address is meaningful only inside the target process and is read with
            // ReadProcessMemory.
            return basicInfo.PebBaseAddress;
        }
    }
}
