/*
 * Defines the native data layouts exchanged with a human presence detection RPC client library,
 * and a wrapper that binds to that library once per process. NativeWrap's static constructor picks
 * one AbstractClient subclass: a bare library name on runtime 6 or later, otherwise an x64 or x86
 * subfolder path chosen by process bitness. Each subclass forwards the same calls. Version, get
 * and set results pass through ThrowIfError, which turns a nonzero status into a Win32Exception
 * carrying the system message text. The handle written by HPDRpcClientInitialize is what every
 * later call takes, and the callback registered there runs the caller's action.
 */
using System;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace AioSmartSenseHsaRpcClient
{
    /// <summary>
    /// Specifies flags to be used for setting WakeCapability.
    /// </summary>
    [Flags]
    public enum _HPD_WAKE_CAPABILITY_FLAG : int
    {
        /// <summary>
        /// Bit values combine with OR: 0x03 means applicable and enabled, and HPD_WC_NONE (0) means
        /// no bit is set.
        /// </summary>
        HPD_WC_NONE = 0,
        HPD_WC_APPLICABLE = 0x01,
        HPD_WC_ENABLED = 0x02,
        HPD_WC_DISTANCE_OPTIONS = 0x04,
        HPD_WC_DISTANCE = 0x08,
        HPD_WC_DISTANCE_AUTO_ADJUST = 0x10,
        HPD_WC_RESERVED1 = 0x20,
        HPD_WC_RESERVED2 = 0x40,
        HPD_WC_RESERVED3 = 0x80,
    };

    /// <summary>
    /// Specifies valid values to be used for setting WakeApplicable.
    /// </summary>
    [Flags]
    public enum _HPD_ALL_APPLICABLE_FLAG : int
    {
        /// <summary>
        /// Zero means no reason bit is set. The other values are separate bits, so 3 would mark
        /// both not-in-landscape and sensor-not-work.
        /// </summary>
        HPD_APPLICABLE_APPLICABLE = 0,
        HPD_APPLICABLE_NOT_IN_LANDSCAPE = 1,
        HPD_APPLICABLE_SENSOR_NOT_WORK = 2,
        HPD_APPLICABLE_UNKNOWN = 4,
    };

    /// <summary>
    /// Specifies flags to be used for setting LeaveCapability.
    /// </summary>
    [Flags]
    public enum _HPD_LEAVE_CAPABILITY_FLAG : int
    {
        /// <summary>
        /// These flags reach 0x400, so they need more than one byte, while the wake and privacy
        /// guard flags stop at 0x80. The whole enum is still marshaled as a four-byte int.
        /// </summary>
        HPD_LC_NONE = 0,
        HPD_LC_APPLICABLE = 0x01,
        HPD_LC_ENABLED = 0x02,
        HPD_LC_DISTANCE_OPTIONS = 0x04,
        HPD_LC_DISTANCE = 0x08,
        HPD_LC_DISTANCE_AUTO_ADJUST = 0x10,
        HPD_LC_TIMEOUT_OPTIONS = 0x20,
        HPD_LC_TIMEOUT = 0x40,
        HPD_LC_ACTION = 0x80,
        HPD_LC_RESERVED1 = 0x100,
        HPD_LC_RESERVED2 = 0x200,
        HPD_LC_RESERVED3 = 0x400,
    };

    /// <summary>
    /// Specifies flags to be used for setting PrivacyGuardCapability.
    /// </summary>
    [Flags]
    public enum _HPD_PRIVACY_GUARD_CAPABILITY_FLAG : int
    {
        /// <summary>
        /// Same bits as the wake flags up to 0x08, but 0x10 means action here rather than distance
        /// auto-adjust.
        /// </summary>
        HPD_PGC_NONE = 0,
        HPD_PGC_APPLICABLE = 0x01,
        HPD_PGC_ENABLED = 0x02,
        HPD_PGC_DISTANCE_OPTIONS = 0x04,
        HPD_PGC_DISTANCE = 0x08,
        HPD_PGC_ACTION = 0x10,
        HPD_PGC_RESERVED1 = 0x20,
        HPD_PGC_RESERVED2 = 0x40,
        HPD_PGC_RESERVED3 = 0x80,
    };

    /// <summary>
    /// Specifies flags to be used for setting OthersCapability.
    /// </summary>
    [Flags]
    public enum _HPD_OTHERS_CAPABILITY_FLAG : int
    {
        HPD_OC_NONE = 0,
        HPD_OC_FACEID_REGISTERED = 0x01,
        HPD_OC_RESERVED1 = 0x02,
        HPD_OC_RESERVED2 = 0x04,
        HPD_OC_RESERVED3 = 0x08,
    };

    /// <summary>
    /// It represents functionality of SmartSense sensors.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct _HPD_GET_SETTINGS
    {
        /// <summary>
        /// Filled by the native GetHPDSettings, so field order, sizes and sequential packing must
        /// match the native struct exactly. Moving, adding or resizing a field shifts every later
        /// offset.
        /// </summary>
        public UInt32 Version;
        public _HPD_WAKE_CAPABILITY_FLAG WakeCapability;
        /// <summary>
        /// I1 marshals this bool as a single byte rather than the default four-byte Win32 BOOL,
        /// which changes the padding before the next field.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool WakeCapable;
        public _HPD_ALL_APPLICABLE_FLAG WakeApplicable;
        [MarshalAs(UnmanagedType.I1)]
        public bool WakeEnabled;
        /// <summary>
        /// ByValArray with SizeConst 3 lays out three UInt32 values inline, and reading settings
        /// yields a three-element array here.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt32[] WakeDistanceOptions;
        public UInt32 WakeDistance;
        [MarshalAs(UnmanagedType.I1)]
        public bool WakeDistanceAutoAdjust;
        public UInt32 WakeReserved1;
        public UInt32 WakeReserved2;
        public UInt32 WakeReserved3;
        public _HPD_LEAVE_CAPABILITY_FLAG LeaveCapability;
        [MarshalAs(UnmanagedType.I1)]
        public bool LeaveCapable;
        public _HPD_ALL_APPLICABLE_FLAG LeaveApplicable;
        [MarshalAs(UnmanagedType.I1)]
        public bool LeaveEnabled;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt32[] LeaveDistanceOptions;
        public UInt32 LeaveDistance;
        /// <summary>
        /// Four bytes here, while WakeDistanceAutoAdjust is a one-byte bool. Changing either type
        /// moves every field after it.
        /// </summary>
        public UInt32 LeaveDistanceAutoAdjust;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt32[] LeaveTimeoutOptions;
        public UInt32 LeaveTimeout;
        public UInt32 LeaveAction;
        public UInt32 LeaveReserved1;
        public UInt32 LeaveReserved2;
        public UInt32 LeaveReserved3;
        public _HPD_PRIVACY_GUARD_CAPABILITY_FLAG PrivacyGuardCapability;
        [MarshalAs(UnmanagedType.I1)]
        public bool PrivacyGuardCapable;
        public _HPD_ALL_APPLICABLE_FLAG PrivacyGuardApplicable;
        [MarshalAs(UnmanagedType.I1)]
        public bool PrivacyGuardEnabled;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt32[] PrivacyGuardDistanceOptions;
        public UInt32 PrivacyGuardDistance;
        public UInt32 PrivacyGuardAction;
        public UInt32 PrivacyGuardReserved1;
        public UInt32 PrivacyGuardReserved2;
        public UInt32 PrivacyGuardReserved3;
        public _HPD_OTHERS_CAPABILITY_FLAG OthersCapability;
        [MarshalAs(UnmanagedType.I1)]
        public bool OthersFaceIdRegistered;
        public UInt32 OthersReserved1;
        public UInt32 OthersReserved2;
        public UInt32 OthersReserved3;
    };

    /// <summary>
    /// Members are numbered from 0 by position, so HPD_SS_LEAVE_ENABLED is 7,
    /// HPD_SS_PRIVACY_GUARD_ENABLED is 16 and HPD_SS_ALL_RESET is 26. Inserting a member renumbers
    /// every one after it and changes what the native side receives.
    /// </summary>
    public enum _HPD_SET_SETTING_FLAG : int
    {
        HPD_SS_WAKE_ENABLED = 0,
        HPD_SS_WAKE_DISTANCE,
        HPD_SS_WAKE_DISTANCE_AUTO_ADJUST,
        HPD_SS_WAKE_RESET,
        HPD_SS_WAKE_RESERVED1,
        HPD_SS_WAKE_RESERVED2,
        HPD_SS_WAKE_RESERVED3,
        HPD_SS_LEAVE_ENABLED,
        HPD_SS_LEAVE_DISTANCE,
        HPD_SS_LEAVE_DISTANCE_AUTO_ADJUST,
        HPD_SS_LEAVE_TIMEOUT,
        HPD_SS_LEAVE_ACTION,
        HPD_SS_LEAVE_RESET,
        HPD_SS_LEAVE_RESERVED1,
        HPD_SS_LEAVE_RESERVED2,
        HPD_SS_LEAVE_RESERVED3,
        HPD_SS_PRIVACY_GUARD_ENABLED,
        HPD_SS_PRIVACY_GUARD_DISTANCE,
        HPD_SS_PRIVACY_GUARD_ACTION,
        HPD_SS_PRIVACY_GUARD_RESET,
        HPD_SS_PRIVACY_RESERVED1,
        HPD_SS_PRIVACY_RESERVED2,
        HPD_SS_PRIVACY_RESERVED3,
        HPD_SS_OTHERS_RESERVED1,
        HPD_SS_OTHERS_RESERVED2,
        HPD_SS_OTHERS_RESERVED3,
        HPD_SS_ALL_RESET,
    };

    /// <summary>
    /// Every field sits at offset 0 in a four-byte block, so this acts as a union. Only the member
    /// matching _HPD_SET_SETTING.Flag holds the value, and writing one member overwrites the
    /// others.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 4)]
    public struct _HPD_SET_SETTING_UNION
    {
        /// <summary>
        /// The bool members cover only byte 0, and the other three bytes keep whatever an earlier
        /// write left. On these little-endian targets, setting WakeDistance to 0x100 and then
        /// WakeEnabled to true leaves the block reading as 0x101.
        /// </summary>
        [FieldOffset(0), MarshalAs(UnmanagedType.I1)]
        public bool WakeEnabled;
        [FieldOffset(0)]
        public UInt32 WakeDistance;
        [FieldOffset(0), MarshalAs(UnmanagedType.I1)]
        public bool WakeDistanceAutoAdjust;
        [FieldOffset(0)]
        public UInt32 WakeReserved1;
        [FieldOffset(0)]
        public UInt32 WakeReserved2;
        [FieldOffset(0)]
        public UInt32 WakeReserved3;
        [FieldOffset(0), MarshalAs(UnmanagedType.I1)]
        public bool LeaveEnabled;
        [FieldOffset(0)]
        public UInt32 LeaveDistance;
        [FieldOffset(0)]
        public UInt32 LeaveDistanceAutoAdjust;
        [FieldOffset(0)]
        public UInt32 LeaveTimeout;
        [FieldOffset(0)]
        public UInt32 LeaveAction;
        [FieldOffset(0)]
        public UInt32 LeaveReserved1;
        [FieldOffset(0)]
        public UInt32 LeaveReserved2;
        [FieldOffset(0)]
        public UInt32 LeaveReserved3;
        [FieldOffset(0), MarshalAs(UnmanagedType.I1)]
        public bool PrivacyGuardEnabled;
        [FieldOffset(0)]
        public UInt32 PrivacyGuardDistance;
        [FieldOffset(0)]
        public UInt32 PrivacyGuardAction;
        [FieldOffset(0)]
        public UInt32 PrivacyGuardReserved1;
        [FieldOffset(0)]
        public UInt32 PrivacyGuardReserved2;
        [FieldOffset(0)]
        public UInt32 PrivacyGuardReserved3;
        [FieldOffset(0)]
        public UInt32 OthersReserved1;
        [FieldOffset(0)]
        public UInt32 OthersReserved2;
        [FieldOffset(0)]
        public UInt32 OthersReserved3;
    };

    /// <summary>
    /// Passed by value to SetHPDSetting. Flag tells the native side which union member in values to
    /// read, for example HPD_SS_WAKE_DISTANCE (1) together with values.WakeDistance.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct _HPD_SET_SETTING
    {
        public UInt32 Version;
        public _HPD_SET_SETTING_FLAG Flag;
        public _HPD_SET_SETTING_UNION values;
    }

    /// <summary>
    /// Holds the single client binding for the process and the three platform bindings it can
    /// choose between.
    /// </summary>
    internal static class NativeWrap
    {
        /// <summary>
        /// Set only by the static constructor, so every caller shares the same instance along with
        /// its callback and thread state.
        /// </summary>
        internal static readonly AbstractClient ActualClient;

        /// <summary>
        /// Runs once, before the first use of NativeWrap. The runtime major version decides the
        /// binding: 8 gives RPcClientNet6, while 4 falls through to the bitness check.
        /// </summary>
        static NativeWrap()
        {
            //Runtime 6 or later
            if(Environment.Version.Major >= 6)
            {
                // From runtime 6 on, the library is loaded by bare name, and the runtime's normal
                // DLL search finds the file.
                ActualClient = new RPcClientNet6();
            }
            //Runtime lower than 6
            else
            {
                // A process can load only a library of its own bitness, so older runtimes pick the
                // x64 or x86 subfolder from Environment.Is64BitProcess.
                bool is64Bit = Environment.Is64BitProcess;
                if (is64Bit)
                {
                    ActualClient = new RPcClient64();
                }
                else
                {
                    ActualClient = new RPcClient86();
                }
            }
        }

        /// <summary>
        /// Declares the operations callers use and shares the error handling. The three subclasses
        /// differ only in which library file their imports name.
        /// </summary>
        internal abstract class AbstractClient
        {
            private static class NativeMethods
            {
                /// <summary>
                /// Imported with Unicode strings and SetLastError; it writes the message into the
                /// StringBuilder, up to nSize characters.
                /// </summary>
                [DllImport("Kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
                internal static extern int FormatMessage(
                     int dwFlags,
                      IntPtr lpSource,
                     int dwMessageId,
                     int dwLanguageId,
                     StringBuilder lpBuffer,
                     int nSize,
                     IntPtr[] Arguments);
            }

            /// <summary>
            /// Cdecl signature for the updateCallback passed to the native initialize call. The
            /// pointer argument comes from native code.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            public delegate void UpdateCallback(IntPtr setting);

            [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            protected delegate void SetStringValue(string value);

            /// <summary>
            /// Keeps the delegate passed to native code reachable. A delegate held only by native
            /// code can be collected by the garbage collector, after which the native callback
            /// would call into freed memory. Each HPDRpcClientInitialize call replaces it.
            /// </summary>
            protected UpdateCallback HpdCallback;

            /// <summary>
            /// Writes the native handle to rpcClient and registers onSettingUpdated as the update
            /// callback. That handle is then passed to every other method.
            /// </summary>
            public abstract void HPDRpcClientInitialize(out IntPtr rpcClient, Action onSettingUpdated);

            /// <summary>
            /// The shown implementations run the native start call on a separate background thread
            /// rather than on the caller's thread.
            /// </summary>
            public abstract void HPDRpcClientStartCallback(IntPtr rpcClient);

            public abstract void HPDRpcClientStopCallback(IntPtr rpcClient);

            public abstract void GetHPDVersion(IntPtr rpcClient, out UInt32 version);

            public abstract void GetHPDSettings(IntPtr clientHandle, out _HPD_GET_SETTINGS settings);

            public abstract void SetHPDSetting(IntPtr rpcClient, _HPD_SET_SETTING setting);

            public abstract void HPDRpcClientClose(IntPtr rpcClient);

            /// <summary>
            /// Zero is success. Any other status is cast to int inside checked, so a value outside
            /// the int range, such as 0x100000000, throws OverflowException instead of
            /// Win32Exception.
            /// </summary>
            protected void ThrowIfError(long l)
            {
                if (l != 0)
                {
                    throw checked(new Win32Exception((int)l, FormatWin32Message((int)l)));
                }
            }

            /// <summary>
            /// Asks the system message table for the code's text: 0x1000 is
            /// FORMAT_MESSAGE_FROM_SYSTEM, and language 0 lets the system choose. The buffer holds
            /// 1024 characters. If no text is copied, FormatMessage returns 0 and the fixed
            /// fallback string is returned.
            /// </summary>
            private static string FormatWin32Message(int win32ErrorCode)
            {
                var builder = new StringBuilder(1024);
                var copied = NativeMethods.FormatMessage(0x1000, IntPtr.Zero, win32ErrorCode, 0, builder, builder.Capacity, null);
                if (copied == 0)
                {
                    return "Unrecognized Win32 error code";
                }
                else
                {
                    return builder.ToString();
                }
            }
        }

        /// <summary>
        /// Binding used on runtimes before 6 in a 32-bit process.
        /// </summary>
        internal class RPcClient86 : AbstractClient
        {

            protected static class NativeMethods
            {
                /// <summary>
                /// Relative path into an x86 subfolder; RPcClient64 names the x64 copy of the same
                /// file.
                /// </summary>
                internal const string NativeDllName = @"x86\HumanPresenceDetectionRpcClient.dll";

                [DllImport(NativeDllName)]
                public static extern long HPDRpcClientInitialize(out IntPtr rpcClient, UpdateCallback updateCallback, IntPtr callee);

                [DllImport(NativeDllName)]
                public static extern long HPDRpcClientStartCallback(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern long HPDRpcClientStopCallback(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern long GetHPDVersion(IntPtr clientHandle, out UInt32 pVersion);

                [DllImport(NativeDllName)]
                public static extern long GetHPDSettings(IntPtr clientHandle, out _HPD_GET_SETTINGS settings);

                [DllImport(NativeDllName)]
                public static extern long SetHPDSetting(IntPtr clientHandle, _HPD_SET_SETTING setting);

                [DllImport(NativeDllName)]
                public static extern long HPDRpcClientClose(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern void HPDFree(IntPtr ptr);
            }

            #region Private Fields
            /// <summary>
            /// Thread running the native start call. It is kept so that a second start while it is
            /// still alive is ignored.
            /// </summary>
            private Thread _hpdMonitorThread;
            #endregion

            #region Public Methods 
            /// <summary>
            /// Wraps the action in a delegate that ignores the native setting pointer, so the
            /// action receives no data and current values must be read with GetHPDSettings. The
            /// delegate is stored in HpdCallback before the call so it stays reachable, and no
            /// callee context is passed.
            /// </summary>
            public override void HPDRpcClientInitialize(out IntPtr rpcClient, Action onSettingUpdated)
            {
                HpdCallback = (IntPtr s) =>
                {
                    onSettingUpdated();
                };
                NativeMethods.HPDRpcClientInitialize(out rpcClient, HpdCallback, IntPtr.Zero);
            }

            public override void HPDRpcClientStartCallback(IntPtr rpcClient)
            {
                // True when no thread exists yet or the previous one has finished: a null thread
                // gives null != true, which is true. A live thread makes this call do nothing.
                if (_hpdMonitorThread?.IsAlive != true)
                {
                    // The native call runs on this thread until it returns. Any exception it
                    // throws is caught and dropped so it cannot end the process, and IsBackground
                    // lets the process exit without waiting for the thread.
                    _hpdMonitorThread = new Thread(new ThreadStart(() =>
                    {
                        try
                        {
                            NativeMethods.HPDRpcClientStartCallback(rpcClient);
                        }
                        catch (Exception)
                        {
                        }
                    })) { Name = "HPDStateCallbackThread", IsBackground = true };
                    _hpdMonitorThread.Start();
                }
            }

            /// <summary>
            /// Runs on the caller's thread, not on the monitor thread started above.
            /// </summary>
            public override void HPDRpcClientStopCallback(IntPtr rpcClient)
            {
                NativeMethods.HPDRpcClientStopCallback(rpcClient);
            }

            /// <summary>
            /// ThrowIfError turns a nonzero status from the library into a Win32Exception.
            /// </summary>
            public override void GetHPDVersion(IntPtr rpcClient, out UInt32 version)
            {
                ThrowIfError(NativeMethods.GetHPDVersion(rpcClient, out version));
            }

            /// <summary>
            /// The marshaler copies the native struct into settings and creates its three option
            /// arrays.
            /// </summary>
            public override void GetHPDSettings(IntPtr clientHandle, out _HPD_GET_SETTINGS settings)
            {
                ThrowIfError(NativeMethods.GetHPDSettings(clientHandle, out settings));
            }

            /// <summary>
            /// The struct is copied to the native side by value: Version, Flag and the four-byte
            /// union.
            /// </summary>
            public override void SetHPDSetting(IntPtr clientHandle, _HPD_SET_SETTING setting)
            {
                ThrowIfError(NativeMethods.SetHPDSetting(clientHandle, setting));
            }

            public override void HPDRpcClientClose(IntPtr rpcClient)
            {
                NativeMethods.HPDRpcClientClose(rpcClient);
            }
            #endregion
        }

        /// <summary>
        /// Binding used on runtimes before 6 in a 64-bit process. Its members mirror RPcClient86
        /// except for the library path.
        /// </summary>
        internal class RPcClient64 : AbstractClient
        {
            protected static class NativeMethods
            {
                internal const string NativeDllName = @"x64\HumanPresenceDetectionRpcClient.dll";

                [DllImport(NativeDllName)]
                public static extern long HPDRpcClientInitialize(out IntPtr rpcClient, UpdateCallback updateCallback, IntPtr callee);

                [DllImport(NativeDllName)]
                public static extern long HPDRpcClientStartCallback(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern long HPDRpcClientStopCallback(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern long GetHPDVersion(IntPtr clientHandle, out UInt32 pVersion);

                [DllImport(NativeDllName)]
                public static extern long GetHPDSettings(IntPtr clientHandle, out _HPD_GET_SETTINGS settings);

                [DllImport(NativeDllName)]
                public static extern long SetHPDSetting(IntPtr clientHandle, _HPD_SET_SETTING setting);

                [DllImport(NativeDllName)]
                public static extern long HPDRpcClientClose(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern void HPDFree(IntPtr ptr);
            }
            #region Private Fields
            /// <summary>
            /// Separate from the other bindings' threads, so the already-running check covers only
            /// this instance.
            /// </summary>
            private Thread _hpdMonitorThread;
            #endregion

            #region Public Methods 
            /// <summary>
            /// Same wrapping as the x86 binding: the pointer from native code is ignored and only
            /// the action runs.
            /// </summary>
            public override void HPDRpcClientInitialize(out IntPtr rpcClient, Action onSettingUpdated)
            {
                HpdCallback = (IntPtr s) =>
                {
                    onSettingUpdated();
                };
                NativeMethods.HPDRpcClientInitialize(out rpcClient, HpdCallback, IntPtr.Zero);
            }

            public override void HPDRpcClientStartCallback(IntPtr rpcClient)
            {
                // A missing or finished thread lets a new one start; a live one leaves this call
                // doing nothing.
                if (_hpdMonitorThread?.IsAlive != true)
                {
                    _hpdMonitorThread = new Thread(new ThreadStart(() =>
                    {
                        try
                        {
                            NativeMethods.HPDRpcClientStartCallback(rpcClient);
                        }
                        catch (Exception)
                        {
                        }
                    })) { Name = "HPDStateCallbackThread", IsBackground = true };
                    _hpdMonitorThread.Start();
                }
            }

            public override void HPDRpcClientStopCallback(IntPtr rpcClient)
            {
                NativeMethods.HPDRpcClientStopCallback(rpcClient);
            }

            public override void GetHPDVersion(IntPtr rpcClient, out UInt32 version)
            {
                ThrowIfError(NativeMethods.GetHPDVersion(rpcClient, out version));
            }

            public override void GetHPDSettings(IntPtr clientHandle, out _HPD_GET_SETTINGS settings)
            {
                ThrowIfError(NativeMethods.GetHPDSettings(clientHandle, out settings));
            }

            public override void SetHPDSetting(IntPtr clientHandle, _HPD_SET_SETTING setting)
            {
                ThrowIfError(NativeMethods.SetHPDSetting(clientHandle, setting));
            }

            public override void HPDRpcClientClose(IntPtr rpcClient)
            {
                NativeMethods.HPDRpcClientClose(rpcClient);
            }
            #endregion
        }

        /// <summary>
        /// Binding used on runtime 6 or later, whatever the process bitness. The import name
        /// carries no folder.
        /// </summary>
        internal class RPcClientNet6 : AbstractClient
        {
            protected static class NativeMethods
            {
                /// <summary>
                /// Bare file name, so the runtime's default library search decides which copy is
                /// loaded.
                /// </summary>
                internal const string NativeDllName = "HumanPresenceDetectionRpcClient.dll";

                [DllImport(NativeDllName)]
                public static extern long HPDRpcClientInitialize(out IntPtr rpcClient, UpdateCallback updateCallback, IntPtr callee);

                [DllImport(NativeDllName)]
                public static extern long HPDRpcClientStartCallback(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern long HPDRpcClientStopCallback(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern long GetHPDVersion(IntPtr clientHandle, out UInt32 pVersion);

                [DllImport(NativeDllName)]
                public static extern long GetHPDSettings(IntPtr clientHandle, out _HPD_GET_SETTINGS settings);

                [DllImport(NativeDllName)]
                public static extern long SetHPDSetting(IntPtr clientHandle, _HPD_SET_SETTING setting);

                [DllImport(NativeDllName)]
                public static extern long HPDRpcClientClose(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern void HPDFree(IntPtr ptr);
            }
            #region Private Fields
            private Thread _hpdMonitorThread;
            #endregion

            #region Public Methods 
            public override void HPDRpcClientInitialize(out IntPtr rpcClient, Action onSettingUpdated)
            {
                HpdCallback = (IntPtr s) =>
                {
                    onSettingUpdated();
                };
                NativeMethods.HPDRpcClientInitialize(out rpcClient, HpdCallback, IntPtr.Zero);
            }

            public override void HPDRpcClientStartCallback(IntPtr rpcClient)
            {
                // Same guard as the other bindings: only a missing or finished thread leads to a
                // new one.
                if (_hpdMonitorThread?.IsAlive != true)
                {
                    _hpdMonitorThread = new Thread(new ThreadStart(() =>
                    {
                        try
                        {
                            // Runs inside try, so a failure stays on this background thread.
                            NativeMethods.HPDRpcClientStartCallback(rpcClient);
                        }
                        catch (Exception)
                        {
                        }
                    })) { Name = "HPDStateCallbackThread", IsBackground = true };
                    _hpdMonitorThread.Start();
                }
            }

            public override void HPDRpcClientStopCallback(IntPtr rpcClient)
            {
                NativeMethods.HPDRpcClientStopCallback(rpcClient);
            }

            public override void GetHPDVersion(IntPtr rpcClient, out UInt32 version)
            {
                ThrowIfError(NativeMethods.GetHPDVersion(rpcClient, out version));
            }

            public override void GetHPDSettings(IntPtr clientHandle, out _HPD_GET_SETTINGS settings)
            {
                ThrowIfError(NativeMethods.GetHPDSettings(clientHandle, out settings));
            }

            public override void SetHPDSetting(IntPtr clientHandle, _HPD_SET_SETTING setting)
            {
                ThrowIfError(NativeMethods.SetHPDSetting(clientHandle, setting));
            }

            public override void HPDRpcClientClose(IntPtr rpcClient)
            {
                NativeMethods.HPDRpcClientClose(rpcClient);
            }
            #endregion
        }
    }
}
