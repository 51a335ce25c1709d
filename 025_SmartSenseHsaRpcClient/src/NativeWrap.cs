/*
 * Routes calls for three native RPC features, labelled GPUOC, HPD and SMA, to one of three
 * P/Invoke bindings of the same native library. A static constructor picks the binding once per
 * process from the runtime version and process bitness, and stores it in ActualClient, so callers
 * reach the native side through that single instance. For each feature the calling sequence is:
 * Initialize, which stores a callback delegate and yields a client handle; StartCallback, which
 * runs the native subscription on a named background thread; then getters and setters with that
 * handle; then StopCallback and Close. Most wrappers pass the native status code to ThrowIfError,
 * which raises a Win32Exception carrying the system message text for the code.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.ComponentModel;

namespace SmartSenseHsaRpcClient
{
    /// <summary>
    /// Holds the chosen binding and the three concrete clients; the class is static, so it has no
    /// instance state beyond ActualClient and the statics it contains.
    /// </summary>
    static class NativeWrap
    {
        /// <summary>
        /// Set exactly once by the static constructor and never reassigned, so the callback
        /// delegates and monitor threads stored on this one instance live for the rest of the
        /// process.
        /// </summary>
        internal static readonly AbstractClient ActualClient;
        /// <summary>
        /// Runs before the first access to ActualClient. The order of the checks matters: the
        /// runtime version test comes first, so a modern runtime uses the unprefixed DLL name
        /// whatever its bitness, and only older runtimes fall through to the bitness test.
        /// </summary>
        static NativeWrap()
        {
            // Environment.Version reports the runtime version, not the OS version; on .NET
            // Framework 4.x it reports 4.0.x, and on .NET 5 it reports 5.0.x.
            var netVer = Environment.Version;
            // Worked cases: .NET 8 gives Major 8 and picks RPcClientNet6; .NET 5 gives Major 5 and
            // falls to the bitness test; .NET Framework 4.8 gives Major 4 and also falls to the
            // bitness test.
            if (netVer.Major >= 6)
            {
                // This binding loads "SmartSenseRpcClient.dll" by plain name, so the library is
                // found through the normal DLL search order rather than through an architecture
                // subfolder.
                ActualClient = new RPcClientNet6();
            }
            else if (Environment.Is64BitProcess)
            {
                // A 64-bit process on an older runtime binds to the copy under the x64 subfolder;
                // a 32-bit library cannot be loaded into this process.
                ActualClient = new RPcClient64();
            }
            else
            {
                // This is the remaining case, a 32-bit process on an older runtime, which binds to
                // the copy under the x86 subfolder.
                ActualClient = new RPcClient86();
            }
        }

        /// <summary>
        /// Defines the contract that all three bindings implement, plus the shared delegate types,
        /// callback fields and error translation. Each method takes the opaque handle produced by
        /// the matching Initialize call, and the handle has no meaning across features.
        /// </summary>
        internal abstract class AbstractClient
        {
            /// <summary>
            /// Signature for the native change notification. It uses Cdecl so the function pointer
            /// the marshaler builds matches a C caller. The IntPtr argument is opaque here, and the
            /// wrappers in this file ignore it.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void UpdateCallback(IntPtr setting);
            /// <summary>
            /// Used only as an output channel: native code calls it with a UTF-16 string, because
            /// CharSet.Unicode marshals the string as wide characters, and the managed side copies
            /// the string into a local.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)] protected delegate void SetStringValue(string value);
            /// <summary>
            /// Receives a raw result buffer from HandleRpcRequest; data is valid only for the
            /// duration of the callback, so a handler must copy the `length` bytes before
            /// returning.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)] public unsafe delegate void NativeResultCallback(byte* data, int length);

            /// <summary>
            /// One field per feature keeps the delegate passed to the native StartCallback
            /// reachable. Native code holds only a function pointer, so without a managed reference
            /// the garbage collector could reclaim the delegate while callbacks are still expected.
            /// Each field is written by the matching Initialize and read by the matching
            /// StartCallback.
            /// </summary>
            protected UpdateCallback GpuocCallback, HpdCallback, SmaCallback;

            // GPUOC
            public abstract void GPUOCRpcClientInitialize(out IntPtr clientHandler, Action onSettingUpdated);
            /// <summary>
            /// Asks the native side to stop delivering notifications; once the native StartCallback
            /// call returns, the monitor thread ends, and a later StartCallback can start a fresh
            /// one.
            /// </summary>
            public abstract void GPUOCRpcClientStopCallback(IntPtr rpcClient);


            /// <summary>
            /// Releases the handle from GPUOCRpcClientInitialize; after this the handle must not be
            /// passed to any other GPUOC call.
            /// </summary>
            public abstract void GPUOCRpcClientClose(IntPtr rpcClient);

            public abstract void GetGPUOCVersion(IntPtr rpcClient, out uint version);

            public abstract void GetGPUOCCapability(IntPtr rpcClient, out ulong capability);

            /// <summary>
            /// Returns three raw native values in one round trip; the enabled flag arrives as a
            /// uint rather than a bool.
            /// </summary>
            public abstract void GetGPUOCAllSetting(IntPtr rpcClient, out uint pCapacity, out uint enabled, out uint freq);

            public abstract void SetGPUOCEnabled(IntPtr rpcClient, bool enabled);

            public abstract void SetGPUOCFreq(IntPtr rpcClient, uint freq);

            /// <summary>
            /// Must follow GPUOCRpcClientInitialize on the same instance, because the
            /// implementation hands the native side the delegate that Initialize stored in
            /// GpuocCallback.
            /// </summary>
            public abstract void GPUOCRpcClientStartCallback(IntPtr rpcClient);

            // HPD
            public abstract void HPDRpcClientInitialize(out IntPtr rpcClient, Action onSettingUpdated);

            public abstract void HPDRpcClientStartCallback(IntPtr rpcClient);

            public abstract void GetHPDVersion(IntPtr rpcClient, out uint version);

            /// <summary>
            /// Returns the capability as an enum; the implementations read a native ulong and
            /// convert it.
            /// </summary>
            public abstract void GetHPDCapability(IntPtr rpcClient, out FeatureCapabilityType featureCapabilityType);

            /// <summary>
            /// Returns twelve native values in a fixed positional order; the parameter order here
            /// must match the native export exactly, since the values are matched by position and
            /// not by name.
            /// </summary>
            public abstract void GetHPDAllSetting(IntPtr clientHandle, out uint pCapacity, out uint pSensorType, out uint pApproachEnabled, out uint pApproachDistance, out uint pApproachDistanceAutoAdjust, out uint pPresenceLeaveEnabled, out uint pPresenceLeaveWaitTime, out uint pPresenceLeaveCameraAssist, out uint pPresenceLeaveDistance, out uint pPresenceLeaveDistanceAutoAdjust, out uint pVideoAutoPauseResumeEnabled,out uint pFaceIdRegistered);
            
            /// <summary>
            /// Same as GetHPDAllSetting plus a thirteenth trailing value; the first twelve
            /// positions are identical, so callers can switch between the two calls without
            /// reordering.
            /// </summary>
            public abstract void GetHPDAllSettingV2(IntPtr clientHandle, out uint pCapacity, out uint pSensorType, out uint pApproachEnabled, out uint pApproachDistance, out uint pApproachDistanceAutoAdjust, out uint pPresenceLeaveEnabled, out uint pPresenceLeaveWaitTime, out uint pPresenceLeaveCameraAssist, out uint pPresenceLeaveDistance, out uint pPresenceLeaveDistanceAutoAdjust, out uint pVideoAutoPauseResumeEnabled, out uint pFaceIdRegistered, out uint pEnabledYogaMode);

            public abstract void ResetHPDAllSetting(IntPtr rpcClient);

            public abstract void SetHPDApproachEnabled(IntPtr rpcClient, bool enabled);

            public abstract void SetHPDApproachDistance(IntPtr rpcClient, ApproachDistanceType distance);

            public abstract void SetHPDApproachDistanceAutoAdjust(IntPtr rpcClient, bool enabled);

            public abstract void SetHPDPresenceLeaveEnabled(IntPtr rpcClient, bool enabled);

            public abstract void SetHPDPresenceLeaveWaitTime(IntPtr rpcClient, uint waitTime);

            public abstract void SetHPDPresenceLeaveCameraAssist(IntPtr rpcClient, bool enabled);

            public abstract void SetHPDPresenceLeaveDistance(IntPtr rpcClient, PresenceLeaveDistanceType distance);

            public abstract void SetHPDPresenceLeaveDistanceAutoAdjust(IntPtr rpcClient, bool enabled);
            public abstract void SetHPDVideoAutoPauseResume(IntPtr rpcClient, bool enabled);

            /// <summary>
            /// Takes the yoga mode as an enum; the implementations send its numeric value as a
            /// uint.
            /// </summary>
            public abstract void SetHPDEnabledYogaModeV2(IntPtr rpcClient, YogaModeType yogaMode);

            public abstract void HPDRpcClientStopCallback(IntPtr rpcClient);

            public abstract void HPDRpcClientClose(IntPtr rpcClient);

            /// <summary>
            /// Forwards an opaque request buffer; the native side reports its answer through
            /// `result` rather than through a return value.
            /// </summary>
            public abstract unsafe void HandleNativeRequest(IntPtr rpcClient, byte[] request, NativeResultCallback result);

            // SMA
            public abstract void SMARpcClientInitialize(out IntPtr rpcClient, Action onSettingUpdated);

            public abstract void SMARpcClientStartCallback(IntPtr rpcClient);

            public abstract void GetSMAVersion(IntPtr rpcClient, out uint version);

            public abstract void GetSMACapability(IntPtr rpcClient, out ulong capability);

            /// <summary>
            /// Mixes numeric out values with a string; the string is gathered through a callback,
            /// not as a native out pointer.
            /// </summary>
            public abstract void GetSMAAllSetting(IntPtr rpcClient, out uint capacity, out uint enabled, out uint cameraAllowed, out uint alarmDurationInSecs, out uint photoNumber, out string pszPhotoAddress);

            public abstract void SetSMAEnabled(IntPtr rpcClient, bool enabled);

            public abstract void SetSMACameraAllowed(IntPtr rpcClient, bool allowed);

            public abstract void SetSMAAlarmDuration(IntPtr rpcClient, uint durationTotalSeconds);

            public abstract void SetSMAPhotoNumber(IntPtr rpcClient, uint photoNumber);

            /// <summary>
            /// Sends the address as a UTF-16 string to the native side.
            /// </summary>
            public abstract void SetSMAPhotoAddress(IntPtr rpcClient, string address);

            public abstract void SMARpcClientStopCallback(IntPtr rpcClient);

            public abstract void SMARpcClientClose(IntPtr rpcClient);

            /// <summary>
            /// Treats zero as success and any other value as an error code. The parameter is a
            /// long, so the Int64 results of most imports and the int result of HandleRpcRequest
            /// both pass through it unchanged.
            /// </summary>
            protected void ThrowIfError(long l_result)
            {
                // Zero returns silently, so the out values from the call just made are taken as
                // valid only on this path.
                if (l_result != 0)
                {
                    // The cast to int keeps the low 32 bits in the default unchecked context; for
                    // example, a result of 0x1_0000_0005 becomes error code 5. That code is used
                    // both for NativeErrorCode and for the message lookup.
                    var exception = new Win32Exception((int)l_result, FormatWin32Message((int)l_result));
                    throw exception;
                }
            }
			
			/// <summary>
			/// Separate from each binding's NativeMethods so the system message lookup does not
			/// depend on which DLL was chosen.
			/// </summary>
			private static class NativeMethods
			{
				/// <summary>
				/// CharSet.Unicode binds FormatMessageW, so lpBuffer is filled as UTF-16 and nSize
				/// counts characters, not bytes.
				/// </summary>
				[DllImport("Kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
				internal static extern int FormatMessage(
					int dwFlags,
					IntPtr lpSource,
					int dwMessageId,
					int dwLanguageId,
					StringBuilder lpBuffer,
					int nSize,
					IntPtr[] Arguments
					);
			}

			/// <summary>
			/// Turns a numeric code into text for the exception message. The text comes from the
			/// system message table, with a fixed fallback when the lookup fails.
			/// </summary>
			private static string FormatWin32Message(int win32ErrorCode)
			{
				// Pre-sizes the buffer; FormatMessage writes at most nSize characters into it, and
				// longer system messages make the call fail.
				StringBuilder sb = new StringBuilder(1024);
				// FORMAT_MESSAGE_FROM_SYSTEM tells FormatMessage to search the system message
				// table for dwMessageId; no insert arguments are supplied.
				const int FORMAT_MESSAGE_FROM_SYSTEM	= 0x00001000;
				// Passing 0 as dwLanguageId lets FormatMessage choose the language by its own
				// fallback order. The return value is the number of characters written, excluding
				// the terminating null.
				int ret = NativeMethods.FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, win32ErrorCode, 0, sb, sb.Capacity, null);
				// A zero count means no text was produced, for example an unknown code or a
				// message longer than the 1024-character buffer.
				if (ret == 0)
				{
					return "Unrecognized Win32 error code";
				}
				// The system text usually ends with a line break, which is kept as is in the
				// exception message.
				return sb.ToString();
			}
        }

        /// <summary>
        /// Binding for a 32-bit process on an older runtime. Its members match RPcClient64 line for
        /// line except for the DLL path, so a change to one wrapper usually needs the same change
        /// in all three bindings.
        /// </summary>
        internal class RPcClient86 : AbstractClient
        {
            /// <summary>
            /// Imports from the x86 library. Imports without an explicit CallingConvention use the
            /// platform default, which is stdcall on x86; only HandleRpcRequest is declared Cdecl.
            /// </summary>
            private static class NativeMethods
            {
                /// <summary>
                /// A relative path; the loader resolves it against the DLL search locations,
                /// normally starting from the application directory, so the x86 folder must sit
                /// beside the executable.
                /// </summary>
                internal const string NativeDllName = @"x86\SmartSenseRpcClient.dll";

                /// <summary>
                /// The handle comes back through the out parameter, and the Int64 return is the
                /// status code that ThrowIfError checks.
                /// </summary>
                [DllImport(NativeDllName)]
                public static extern Int64 GPUOCRpcClientInitialize(out IntPtr clientHandle, IntPtr callee);
                
                /// <summary>
                /// The marshaler turns the UpdateCallback delegate into a native function pointer
                /// for this call; the delegate must stay alive as long as native code may call it,
                /// which the stored field ensures.
                /// </summary>
                [DllImport(NativeDllName)]
                public static extern Int64 GPUOCRpcClientStartCallback(IntPtr clientHandle, UpdateCallback updateCallback);

                [DllImport(NativeDllName)]
                public static extern Int64 GPUOCRpcClientStopCallback(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern Int64 GetGPUOCVersion(IntPtr clientHandle, out uint version);

                [DllImport(NativeDllName)]
                public static extern Int64 GetGPUOCCapability(IntPtr clientHandle, out ulong capability);

                [DllImport(NativeDllName)]
                public static extern Int64 GetGPUOCAllSetting(IntPtr clientHandle, out uint pCapacity, out uint enabled, out uint freq);

                /// <summary>
                /// Uses the named argument form of the constructor; it binds the same library as
                /// the positional form used elsewhere.
                /// </summary>
                [DllImport(dllName: NativeDllName)]
                public static extern Int64 SetGPUOCEnabled(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetGPUOCFreq(IntPtr clientHandle, uint freq);

                [DllImport(NativeDllName)]
                public static extern Int64 GPUOCRpcClientClose(IntPtr clientHandle);

                /// <summary>
                /// Declared for pointers the native side allocates.
                /// </summary>
                [DllImport(NativeDllName)]
                public static extern void GPUOCFree(IntPtr ptr);

                // ==========================SMA============================
                [DllImport(NativeDllName)]
                public static extern Int64 SMARpcClientInitialize(out IntPtr clientHandle, IntPtr callee);

                [DllImport(NativeDllName)]
                public static extern Int64 SMARpcClientStartCallback(IntPtr clientHandle, UpdateCallback updateCallback);

                [DllImport(NativeDllName)]
                public static extern Int64 SMARpcClientStopCallback(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern Int64 GetSMAVersion(IntPtr clientHandle, out uint pVersion);

                [DllImport(NativeDllName)]
                public static extern Int64 GetSMACapability(IntPtr clientHandle, out ulong pCapability);

                /// <summary>
                /// The last parameter is a delegate, so native code can hand back the photo address
                /// string through it during the call.
                /// </summary>
                [DllImport(NativeDllName)]
                public static extern Int64 GetSMAAllSetting(IntPtr clientHandle, out uint pCapacity, out uint pEnabled, out uint pCameraAllowed, out uint pAlarmDurationInSecs, out uint pPhotoNumber, SetStringValue setPhotoAddress);

                [DllImport(NativeDllName)]
                public static extern Int64 SetSMAEnabled(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetSMACameraAllowed(IntPtr clientHandle, uint allowed);

                [DllImport(NativeDllName)]
                public static extern Int64 SetSMAAlarmDuration(IntPtr clientHandle, uint alarmDurationInSecs);

                [DllImport(NativeDllName)]
                public static extern Int64 SetSMAPhotoNumber(IntPtr clientHandle, uint photoNumber);

                /// <summary>
                /// CharSet.Unicode marshals the string as a null-terminated UTF-16 pointer; the
                /// other imports take no strings, so their CharSet does not matter.
                /// </summary>
                [DllImport(NativeDllName, CharSet = CharSet.Unicode)]
                public static extern Int64 SetSMAPhotoAddress(IntPtr clientHandle, string pszPhotoAddress);

                [DllImport(NativeDllName)]
                public static extern Int64 SMARpcClientClose(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern void SMAFree(IntPtr ptr);

                // ------------------HPD Functions------------------

                [DllImport(NativeDllName)]
                public static extern Int64 HPDRpcClientInitialize(out IntPtr clientHandle, IntPtr callee);

                [DllImport(NativeDllName)]
                public static extern Int64 HPDRpcClientStartCallback(IntPtr clientHandle, UpdateCallback updateCallback);

                [DllImport(NativeDllName)]
                public static extern Int64 HPDRpcClientStopCallback(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern Int64 GetHPDVersion(IntPtr clientHandle, out uint pVersion);

                [DllImport(NativeDllName)]
                public static extern Int64 GetHPDCapability(IntPtr clientHandle, out ulong capability);

                /// <summary>
                /// The twelve out values are written into managed locals by the marshaler after the
                /// call returns; the native side sees only pointers, in declaration order.
                /// </summary>
                [DllImport(NativeDllName)]
                public static extern Int64 GetHPDAllSetting(IntPtr clientHandle,
                    out uint pCapacity,
                    out uint pSensorType,
                    out uint pApproachEnabled,
                    out uint pApproachDistance,
                    out uint pApproachDistanceAutoAdjust,
                    out uint pPresenceLeaveEnabled,
                    out uint pPresenceLeaveWaitTime,
                    out uint pPresenceLeaveCameraAssist,
                    out uint pPresenceLeaveDistance,
                    out uint pPresenceLeaveDistanceAutoAdjust,
                    out uint pVideoAutoPauseResumeEnabled,
                    out uint pFaceIdRegistered);

                /// <summary>
                /// Adds the thirteenth pointer after the original twelve.
                /// </summary>
                [DllImport(NativeDllName)]
                public static extern Int64 GetHPDAllSettingV2(IntPtr clientHandle,
                    out uint pCapacity,
                    out uint pSensorType,
                    out uint pApproachEnabled,
                    out uint pApproachDistance,
                    out uint pApproachDistanceAutoAdjust,
                    out uint pPresenceLeaveEnabled,
                    out uint pPresenceLeaveWaitTime,
                    out uint pPresenceLeaveCameraAssist,
                    out uint pPresenceLeaveDistance,
                    out uint pPresenceLeaveDistanceAutoAdjust,
                    out uint pVideoAutoPauseResumeEnabled,
                    out uint pFaceIdRegistered,
                    out uint pEnabledYogaMode);

                [DllImport(NativeDllName)]
                public static extern Int64 ResetHPDAllSetting(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDApproachEnabled(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 HPDRpcClientClose(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDApproachDistance(IntPtr clientHandle, uint distance);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDApproachDistanceAutoAdjust(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDPresenceLeaveEnabled(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDPresenceLeaveWaitTime(IntPtr clientHandle, uint waitTime);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDPresenceLeaveCameraAssist(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDPresenceLeaveDistance(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDPresenceLeaveDistanceAutoAdjust(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDVideoAutoPauseResume(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDEnabledYogaModeV2(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 HPDRpcClientClose(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern void HPDFree(IntPtr ptr);

                /// <summary>
                /// Cdecl matches NativeResultCallback's convention. The byte array marshals as a
                /// pointer to its first element, with the length passed separately.
                /// </summary>
                [DllImport(NativeDllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
                public static extern unsafe int HandleRpcRequest(IntPtr ptr, byte[] request, int length, NativeResultCallback result);
            }

            /// <summary>
            /// One thread per feature; while its native StartCallback call is running, the thread
            /// stays alive and blocks restarts for that feature.
            /// </summary>
            private Thread _gpuOcMonitorThread;
            private Thread _hpdMonitorThread;
            private Thread _smaMonitorThread;

            // ------------------GPUOC Functions------------------
            public override void GPUOCRpcClientInitialize(out IntPtr rpcClient, Action onSettingUpdated)
            { 
                // The delegate discards the native argument and calls onSettingUpdated, so a
                // listener only learns that something changed and must read values through
                // GetGPUOCAllSetting. Storing it in the base field keeps it reachable for as long
                // as this instance lives.
                GpuocCallback = new UpdateCallback(s => { onSettingUpdated(); });
                // IntPtr.Zero is passed as the callee, so the native side receives no context
                // pointer; notification goes through the delegate registered later.
                ThrowIfError(NativeMethods.GPUOCRpcClientInitialize(out rpcClient, IntPtr.Zero));
            }
            /// <summary>
            /// Starts at most one live monitor thread. If Initialize has not run, GpuocCallback is
            /// null and the native side receives a null function pointer.
            /// </summary>
            public override void GPUOCRpcClientStartCallback(IntPtr rpcClient)
            {
                // Worked cases: with no thread yet, `?.IsAlive` is null, null != true, and a
                // thread starts; with a live thread, true != true is false, and nothing happens;
                // with a finished thread, false != true, and a new one starts.
                if (_gpuOcMonitorThread?.IsAlive != true)
                {
                    // The lambda captures rpcClient by value for this call, and it reads
                    // GpuocCallback when the thread runs rather than when the thread is created.
                    _gpuOcMonitorThread = new Thread(() =>
                    {
                        try
                        {
                            // Runs on the new thread because the native call does not return while
                            // notifications are being delivered; its status code is not checked.
                            NativeMethods.GPUOCRpcClientStartCallback(rpcClient, GpuocCallback);
                        }
                        catch (Exception)
                        {
                        }
                    })
                    {
                        // The name shows up in debuggers and thread dumps; the same name is reused
                        // when a thread is restarted.
                        Name = "GPUOCStateCallbackThread",
                        IsBackground = true
                    };
                    // Start returns at once, so the method returns before the native subscription
                    // has necessarily been registered.
                    _gpuOcMonitorThread.Start();
                }
            }
            /// <summary>
            /// The error check here applies to the stop request itself, not to the monitor thread,
            /// which ends on its own when its native call returns.
            /// </summary>
            public override void GPUOCRpcClientStopCallback(IntPtr rpcClient)
            {
                ThrowIfError(NativeMethods.GPUOCRpcClientStopCallback(rpcClient));
            }
            /// <summary>
            /// Call this after GPUOCRpcClientStopCallback, so the monitor thread is not still
            /// inside a native call that uses this handle.
            /// </summary>
            public override void GPUOCRpcClientClose(IntPtr rpcClient)
            {
                ThrowIfError(NativeMethods.GPUOCRpcClientClose(rpcClient));
            }
            /// <summary>
            /// The out value is the raw native version number; no interpretation happens here.
            /// </summary>
            public override void GetGPUOCVersion(IntPtr rpcClient, out uint version)
            {
                ThrowIfError(NativeMethods.GetGPUOCVersion(rpcClient, out version));
            }
            /// <summary>
            /// The capability is returned as the raw 64-bit value, whereas HPD's capability is
            /// converted to an enum.
            /// </summary>
            public override void GetGPUOCCapability(IntPtr rpcClient, out ulong capability)
            {
                ThrowIfError(NativeMethods.GetGPUOCCapability(rpcClient, out capability));
            }
            /// <summary>
            /// On a nonzero status the out values still hold whatever the marshaler copied back,
            /// but the exception stops callers from using them.
            /// </summary>
            public override void GetGPUOCAllSetting(IntPtr rpcClient, out uint pCapacity, out uint enabled, out uint freq)
            {
                ThrowIfError(NativeMethods.GetGPUOCAllSetting(rpcClient, out pCapacity, out enabled, out freq));
            }
            /// <summary>
            /// The native side takes a uint, so the flag is sent as 1 for true and 0 for false.
            /// </summary>
            public override void SetGPUOCEnabled(IntPtr rpcClient, bool enabled)
            {
                NativeMethods.SetGPUOCEnabled(rpcClient, enabled ? 1u : 0u);
            }
            public override void SetGPUOCFreq(IntPtr rpcClient, uint freq)
            {
                NativeMethods.SetGPUOCFreq(rpcClient, freq);
            }

            // ------------------HPD Functions------------------
            public override void HPDRpcClientInitialize(out IntPtr rpcClient, Action onSettingUpdated)
            {
                // Same pattern as the GPUOC callback, stored in HpdCallback; a second Initialize
                // replaces the stored delegate.
                HpdCallback = new UpdateCallback(s => { onSettingUpdated(); });
                NativeMethods.HPDRpcClientInitialize(out rpcClient, IntPtr.Zero);
            }
            /// <summary>
            /// Follows the same single-thread rule as GPUOC, with its own thread field, so the
            /// three features can each have one live monitor thread at the same time.
            /// </summary>
            public override void HPDRpcClientStartCallback(IntPtr rpcClient)
            {
                if (_hpdMonitorThread?.IsAlive != true)
                {
                    _hpdMonitorThread = new Thread(() =>
                            {
                                try
                                {
                                    // Reads HpdCallback when the thread runs. The catch keeps an
                                    // exception from the native call from escaping a background
                                    // thread, which would otherwise end the process.
                                    NativeMethods.HPDRpcClientStartCallback(rpcClient, HpdCallback);
                                }
                                catch (Exception)
                                {
                                }
                            })
                            {
                                // Uses a distinct name so each feature's monitor thread can be
                                // identified.
                                Name = "HPDStateCallbackThread",
                                IsBackground = true
                            };
                    _hpdMonitorThread.Start();
                }
            }
            /// <summary>
            /// The out value is written only if the native call writes it; ThrowIfError guards
            /// callers from a failed read.
            /// </summary>
            public override void GetHPDVersion(IntPtr rpcClient, out uint version)
            {
                ThrowIfError(NativeMethods.GetHPDVersion(rpcClient, out version));
            }
            /// <summary>
            /// Converts the native 64-bit bitfield into the FeatureCapabilityType enum.
            /// </summary>
            public override void GetHPDCapability(IntPtr rpcClient, out FeatureCapabilityType featureCapabilityType)
            {
                // `out var` types the local as ulong from the import's signature.
                ThrowIfError(NativeMethods.GetHPDCapability(rpcClient, out var capabilityUnsignedLong));
                // The cast goes through long, which keeps the same bit pattern in an unchecked
                // context; for example, native value 3 becomes enum value 3, whether or not 3 is a
                // named member.
                featureCapabilityType = (FeatureCapabilityType)(long)capabilityUnsignedLong;
            }
            /// <summary>
            /// Forwards all twelve out values positionally to the native import of the same shape.
            /// </summary>
            public override void GetHPDAllSetting(IntPtr clientHandle,
                out uint pCapacity,
                out uint pSensorType,
                out uint pApproachEnabled,
                out uint pApproachDistance,
                out uint pApproachDistanceAutoAdjust,
                out uint pPresenceLeaveEnabled,
                out uint pPresenceLeaveWaitTime,
                out uint pPresenceLeaveCameraAssist,
                out uint pPresenceLeaveDistance,
                out uint pPresenceLeaveDistanceAutoAdjust,
                out uint pVideoAutoPauseResumeEnabled,
                out uint pFaceIdRegistered)
            {
                // The argument order mirrors the parameter list exactly; moving any one argument
                // would silently swap two settings.
                ThrowIfError(NativeMethods.GetHPDAllSetting(clientHandle, out pCapacity, out pSensorType, out pApproachEnabled, out pApproachDistance, out pApproachDistanceAutoAdjust, out pPresenceLeaveEnabled,
                    out pPresenceLeaveWaitTime, out pPresenceLeaveCameraAssist, out pPresenceLeaveDistance, out pPresenceLeaveDistanceAutoAdjust, out pVideoAutoPauseResumeEnabled, out pFaceIdRegistered));
            }
            /// <summary>
            /// V2 adds pEnabledYogaMode as the last value.
            /// </summary>
            public override void GetHPDAllSettingV2(IntPtr clientHandle,
                out uint pCapacity,
                out uint pSensorType,
                out uint pApproachEnabled,
                out uint pApproachDistance,
                out uint pApproachDistanceAutoAdjust,
                out uint pPresenceLeaveEnabled,
                out uint pPresenceLeaveWaitTime,
                out uint pPresenceLeaveCameraAssist,
                out uint pPresenceLeaveDistance,
                out uint pPresenceLeaveDistanceAutoAdjust,
                out uint pVideoAutoPauseResumeEnabled,
                out uint pFaceIdRegistered,
                out uint pEnabledYogaMode)
            {
                // Same forwarding as GetHPDAllSetting with the extra trailing out argument.
                ThrowIfError(NativeMethods.GetHPDAllSettingV2(clientHandle,out pCapacity,out pSensorType,out pApproachEnabled,
                    out pApproachDistance,out pApproachDistanceAutoAdjust,out pPresenceLeaveEnabled,out pPresenceLeaveWaitTime,
                    out pPresenceLeaveCameraAssist,out pPresenceLeaveDistance, out pPresenceLeaveDistanceAutoAdjust, 
                    out pVideoAutoPauseResumeEnabled,out pFaceIdRegistered, out pEnabledYogaMode));
            }
            /// <summary>
            /// Sends no values; any resulting setting changes are read back through the getters.
            /// </summary>
            public override void ResetHPDAllSetting(IntPtr rpcClient)
            {
                ThrowIfError(NativeMethods.ResetHPDAllSetting(rpcClient));
            }
            /// <summary>
            /// Like the other boolean setters, this sends 1 or 0 as a uint.
            /// </summary>
            public override void SetHPDApproachEnabled(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetHPDApproachEnabled(rpcClient, enabled ? 1u : 0u));
            }
            /// <summary>
            /// Sends the enum's underlying numeric value; for example, a member whose value is 2 is
            /// sent as 2u.
            /// </summary>
            public override void SetHPDApproachDistance(IntPtr rpcClient, ApproachDistanceType distance)
            {
                ThrowIfError(NativeMethods.SetHPDApproachDistance(rpcClient, (uint)distance));
            }
            public override void SetHPDApproachDistanceAutoAdjust(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetHPDApproachDistanceAutoAdjust(rpcClient, enabled ? 1u : 0u));
            }
            public override void SetHPDPresenceLeaveEnabled(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetHPDPresenceLeaveEnabled(rpcClient, enabled ? 1u : 0u));
            }
            /// <summary>
            /// The wait time is forwarded as given; no range is checked here, so range validation,
            /// if any, happens on the native side.
            /// </summary>
            public override void SetHPDPresenceLeaveWaitTime(IntPtr rpcClient, uint waitTime)
            {
                ThrowIfError(NativeMethods.SetHPDPresenceLeaveWaitTime(rpcClient, waitTime));
            }
            public override void SetHPDPresenceLeaveCameraAssist(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetHPDPresenceLeaveCameraAssist(rpcClient, enabled ? 1u : 0u));
            }
            /// <summary>
            /// Casts the enum to uint the same way as SetHPDApproachDistance.
            /// </summary>
            public override void SetHPDPresenceLeaveDistance(IntPtr rpcClient, PresenceLeaveDistanceType distance)
            {
                ThrowIfError(NativeMethods.SetHPDPresenceLeaveDistance(rpcClient, (uint)distance));
            }
            public override void SetHPDPresenceLeaveDistanceAutoAdjust(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetHPDPresenceLeaveDistanceAutoAdjust(rpcClient, enabled ? 1u : 0u));
            }
            public override void SetHPDVideoAutoPauseResume(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetHPDVideoAutoPauseResume(rpcClient, enabled ? 1u : 0u));
            }
            /// <summary>
            /// The yoga mode enum is cast to uint, so the import's parameter, named `enabled`,
            /// actually carries the mode value, not a flag.
            /// </summary>
            public override void SetHPDEnabledYogaModeV2(IntPtr rpcClient, YogaModeType yogaMode)
            {
                ThrowIfError(NativeMethods.SetHPDEnabledYogaModeV2(rpcClient, (uint)yogaMode));
            }

            /// <summary>
            /// Returns once the native stop call does; the HPD monitor thread ends separately when
            /// its native call returns.
            /// </summary>
            public override void HPDRpcClientStopCallback(IntPtr rpcClient)
            {
                NativeMethods.HPDRpcClientStopCallback(rpcClient);
            }
            /// <summary>
            /// Releases the HPD handle; the handle must not be used afterwards.
            /// </summary>
            public override void HPDRpcClientClose(IntPtr rpcClient)
            {
                NativeMethods.HPDRpcClientClose(rpcClient);
            }

            /// <summary>
            /// Passes the whole array; request.Length provides the byte count, so an empty array
            /// sends length 0, and a null array throws NullReferenceException before the native
            /// call.
            /// </summary>
            public override unsafe void HandleNativeRequest(IntPtr rpcClient, byte[] request, NativeResultCallback result)
            {
                // The int status widens to long for ThrowIfError. The `result` delegate is kept
                // alive by the marshaler only for the duration of this call.
                ThrowIfError(NativeMethods.HandleRpcRequest(rpcClient, request, request.Length, result));
            }

            // ------------------SMA Functions------------------
            public override void SMARpcClientInitialize(out IntPtr rpcClient, Action onSettingUpdated)
            {
                // Stored in SmaCallback for the same lifetime reason as the other two features.
                SmaCallback = new UpdateCallback(s => { onSettingUpdated(); });
                ThrowIfError(NativeMethods.SMARpcClientInitialize(out rpcClient, IntPtr.Zero));
            }

            /// <summary>
            /// Same single-live-thread rule, tracked through _smaMonitorThread.
            /// </summary>
            public override void SMARpcClientStartCallback(IntPtr rpcClient)
            {
                if (_smaMonitorThread?.IsAlive != true)
                {
                    _smaMonitorThread = new Thread(() =>
                    {
                        try
                        {
                            // Passes SmaCallback as read when the thread runs; exceptions are
                            // caught so the thread ends quietly.
                            NativeMethods.SMARpcClientStartCallback(rpcClient, SmaCallback);
                        }
                        catch (Exception)
                        {
                        }
                    })
                    {
                        Name = "SMAStateCallbackThread",
                        IsBackground = true
                    };
                    _smaMonitorThread.Start();
                }
            }

            public override void GetSMAVersion(IntPtr rpcClient, out uint version)
            {
                ThrowIfError(NativeMethods.GetSMAVersion(rpcClient, out version));
            }

            public override void GetSMACapability(IntPtr rpcClient, out ulong capability)
            {
                ThrowIfError(NativeMethods.GetSMACapability(rpcClient, out capability));
            }

            /// <summary>
            /// Collects five numbers through out parameters and the photo address through a
            /// callback, then returns all of them as out values.
            /// </summary>
            public override void GetSMAAllSetting(IntPtr rpcClient, out uint capacity, out uint enabled, out uint cameraAllowed, out uint alarmDurationInSecs, out uint photoNumber, out string pszPhotoAddress)
            {
                // The default stays string.Empty if the native side never invokes the callback
                // before returning.
                string address = string.Empty;

                // The lambda writes the captured local; the marshaler keeps this temporary
                // delegate alive only until the native call returns.
                ThrowIfError(NativeMethods.GetSMAAllSetting(rpcClient, out capacity, out enabled, out cameraAllowed, out alarmDurationInSecs, out photoNumber, value => { address = value; }));

                // Read after the status check, so an error throws before pszPhotoAddress is
                // assigned.
                pszPhotoAddress = address;
            }

            /// <summary>
            /// Sends 1u or 0u, like the HPD flags.
            /// </summary>
            public override void SetSMAEnabled(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetSMAEnabled(rpcClient, enabled ? 1u : 0u));
            }

            public override void SetSMACameraAllowed(IntPtr rpcClient, bool allowed)
            {
                ThrowIfError(NativeMethods.SetSMACameraAllowed(rpcClient, allowed ? 1u : 0u));
            }

            /// <summary>
            /// The argument is a count of seconds, forwarded unchanged.
            /// </summary>
            public override void SetSMAAlarmDuration(IntPtr rpcClient, uint durationTotalSeconds)
            {
                ThrowIfError(NativeMethods.SetSMAAlarmDuration(rpcClient, durationTotalSeconds));
            }

            public override void SetSMAPhotoNumber(IntPtr rpcClient, uint photoNumber)
            {
                ThrowIfError(NativeMethods.SetSMAPhotoNumber(rpcClient, photoNumber));
            }

            /// <summary>
            /// A null address marshals as a null pointer; whether that is accepted is decided by
            /// the native side.
            /// </summary>
            public override void SetSMAPhotoAddress(IntPtr rpcClient, string address)
            {
                ThrowIfError(NativeMethods.SetSMAPhotoAddress(rpcClient, address));
            }

            /// <summary>
            /// Signals the SMA subscription to end; the SMA monitor thread finishes when its native
            /// call returns.
            /// </summary>
            public override void SMARpcClientStopCallback(IntPtr rpcClient)
            {
                NativeMethods.SMARpcClientStopCallback(rpcClient);
            }

            /// <summary>
            /// Releases the SMA handle after the subscription has been stopped.
            /// </summary>
            public override void SMARpcClientClose(IntPtr rpcClient)
            {
                NativeMethods.SMARpcClientClose(rpcClient);
            }
        }

        /// <summary>
        /// Binding for a 64-bit process on an older runtime; only the DLL path differs from
        /// RPcClient86. On x64 there is a single calling convention, so the Cdecl and default
        /// declarations behave alike.
        /// </summary>
        internal class RPcClient64 : AbstractClient
        {
            /// <summary>
            /// Mirrors the x86 import set name for name; each import's managed signature must match
            /// its export in the x64 library.
            /// </summary>
            private static class NativeMethods
            {
                /// <summary>
                /// Loaded from the x64 folder next to the application; a 32-bit copy of the library
                /// here fails to load in a 64-bit process.
                /// </summary>
                internal const string NativeDllName = @"x64\SmartSenseRpcClient.dll";

                /// <summary>
                /// Writes the new handle into clientHandle; IntPtr is 8 bytes in this process.
                /// </summary>
                [DllImport(NativeDllName)]
                public static extern Int64 GPUOCRpcClientInitialize(out IntPtr clientHandle, IntPtr callee);

                /// <summary>
                /// The delegate is marshaled to a function pointer each time this is called; the
                /// stored field keeps it alive afterwards.
                /// </summary>
                [DllImport(NativeDllName)]
                public static extern Int64 GPUOCRpcClientStartCallback(IntPtr clientHandle, UpdateCallback updateCallback);

                [DllImport(NativeDllName)]
                public static extern Int64 GPUOCRpcClientStopCallback(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern Int64 GetGPUOCVersion(IntPtr clientHandle, out uint version);

                [DllImport(NativeDllName)]
                public static extern Int64 GetGPUOCCapability(IntPtr clientHandle, out ulong capability);

                [DllImport(NativeDllName)]
                public static extern Int64 GetGPUOCAllSetting(IntPtr clientHandle, out uint pCapacity, out uint enabled, out uint freq);

                [DllImport(dllName: NativeDllName)]
                public static extern Int64 SetGPUOCEnabled(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetGPUOCFreq(IntPtr clientHandle, uint freq);

                [DllImport(NativeDllName)]
                public static extern Int64 GPUOCRpcClientClose(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern void GPUOCFree(IntPtr ptr);

                // ==========================SMA============================
                [DllImport(NativeDllName)]
                public static extern Int64 SMARpcClientInitialize(out IntPtr clientHandle, IntPtr callee);

                [DllImport(NativeDllName)]
                public static extern Int64 SMARpcClientStartCallback(IntPtr clientHandle, UpdateCallback updateCallback);

                [DllImport(NativeDllName)]
                public static extern Int64 SMARpcClientStopCallback(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern Int64 GetSMAVersion(IntPtr clientHandle, out uint pVersion);

                [DllImport(NativeDllName)]
                public static extern Int64 GetSMACapability(IntPtr clientHandle, out ulong pCapability);

                /// <summary>
                /// Returns the photo address only through the SetStringValue callback parameter.
                /// </summary>
                [DllImport(NativeDllName)]
                public static extern Int64 GetSMAAllSetting(IntPtr clientHandle, out uint pCapacity, out uint pEnabled, out uint pCameraAllowed, out uint pAlarmDurationInSecs, out uint pPhotoNumber, SetStringValue setPhotoAddress);

                [DllImport(NativeDllName)]
                public static extern Int64 SetSMAEnabled(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetSMACameraAllowed(IntPtr clientHandle, uint allowed);

                [DllImport(NativeDllName)]
                public static extern Int64 SetSMAAlarmDuration(IntPtr clientHandle, uint alarmDurationInSecs);

                [DllImport(NativeDllName)]
                public static extern Int64 SetSMAPhotoNumber(IntPtr clientHandle, uint photoNumber);

                /// <summary>
                /// UTF-16 marshaling of the address, like the x86 binding.
                /// </summary>
                [DllImport(NativeDllName, CharSet = CharSet.Unicode)]
                public static extern Int64 SetSMAPhotoAddress(IntPtr clientHandle, string pszPhotoAddress);

                [DllImport(NativeDllName)]
                public static extern Int64 SMARpcClientClose(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern void SMAFree(IntPtr ptr);

                // ------------------HPD Functions------------------

                [DllImport(NativeDllName)]
                public static extern Int64 HPDRpcClientInitialize(out IntPtr clientHandle, IntPtr callee);

                [DllImport(NativeDllName)]
                public static extern Int64 HPDRpcClientStartCallback(IntPtr clientHandle, UpdateCallback updateCallback);

                [DllImport(NativeDllName)]
                public static extern Int64 HPDRpcClientStopCallback(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern Int64 GetHPDVersion(IntPtr clientHandle, out uint pVersion);

                [DllImport(NativeDllName)]
                public static extern Int64 GetHPDCapability(IntPtr clientHandle, out ulong capability);

                [DllImport(NativeDllName)]
                public static extern Int64 GetHPDAllSetting(IntPtr clientHandle,
                    out uint pCapacity,
                    out uint pSensorType,
                    out uint pApproachEnabled,
                    out uint pApproachDistance,
                    out uint pApproachDistanceAutoAdjust,
                    out uint pPresenceLeaveEnabled,
                    out uint pPresenceLeaveWaitTime,
                    out uint pPresenceLeaveCameraAssist,
                    out uint pPresenceLeaveDistance,
                    out uint pPresenceLeaveDistanceAutoAdjust,
                    out uint pVideoAutoPauseResumeEnabled,
                    out uint pFaceIdRegistered);

                [DllImport(NativeDllName)]
                public static extern Int64 GetHPDAllSettingV2(IntPtr clientHandle,
                    out uint pCapacity,
                    out uint pSensorType,
                    out uint pApproachEnabled,
                    out uint pApproachDistance,
                    out uint pApproachDistanceAutoAdjust,
                    out uint pPresenceLeaveEnabled,
                    out uint pPresenceLeaveWaitTime,
                    out uint pPresenceLeaveCameraAssist,
                    out uint pPresenceLeaveDistance,
                    out uint pPresenceLeaveDistanceAutoAdjust,
                    out uint pVideoAutoPauseResumeEnabled,
                    out uint pFaceIdRegistered,
                    out uint pEnabledYogaMode);

                [DllImport(NativeDllName)]
                public static extern Int64 ResetHPDAllSetting(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDApproachEnabled(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 HPDRpcClientClose(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDApproachDistance(IntPtr clientHandle, uint distance);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDApproachDistanceAutoAdjust(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDPresenceLeaveEnabled(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDPresenceLeaveWaitTime(IntPtr clientHandle, uint waitTime);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDPresenceLeaveCameraAssist(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDPresenceLeaveDistance(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDPresenceLeaveDistanceAutoAdjust(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDVideoAutoPauseResume(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDEnabledYogaModeV2(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 HPDRpcClientClose(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern void HPDFree(IntPtr ptr);

                /// <summary>
                /// Declared internal here, while the x86 copy is public; both are reachable only
                /// inside their containing class.
                /// </summary>
                [DllImport(NativeDllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
                internal static extern unsafe int HandleRpcRequest(IntPtr ptr, byte[] request, int length, NativeResultCallback result);
            }

            /// <summary>
            /// Per-instance monitor threads, independent of the x86 class's fields.
            /// </summary>
            private Thread _gpuOcMonitorThread;
            private Thread _hpdMonitorThread;
            private Thread _smaMonitorThread;

            // ------------------GPUOC Functions------------------
            public override void GPUOCRpcClientInitialize(out IntPtr rpcClient, Action onSettingUpdated)
            { 
                // Wraps onSettingUpdated and ignores the native pointer argument, so listeners
                // must re-read settings to see what changed.
                GpuocCallback = new UpdateCallback(s => { onSettingUpdated(); });
                ThrowIfError(NativeMethods.GPUOCRpcClientInitialize(out rpcClient, IntPtr.Zero));
            }
            /// <summary>
            /// Starts at most one GPUOC monitor thread at a time, using the same null-or-dead test
            /// as the x86 binding.
            /// </summary>
            public override void GPUOCRpcClientStartCallback(IntPtr rpcClient)
            {
                if (_gpuOcMonitorThread?.IsAlive != true)
                {
                    _gpuOcMonitorThread = new Thread(() =>
                    {
                        try
                        {
                            // The native call blocks this thread while the subscription is active;
                            // its Int64 status is discarded.
                            NativeMethods.GPUOCRpcClientStartCallback(rpcClient, GpuocCallback);
                        }
                        catch (Exception)
                        {
                        }
                    })
                    {
                        // Thread names are identical across bindings, and only one binding is ever
                        // instantiated.
                        Name = "GPUOCStateCallbackThread",
                        IsBackground = true
                    };
                    _gpuOcMonitorThread.Start();
                }
            }
            /// <summary>
            /// Raises a Win32Exception if the native side rejects the stop request.
            /// </summary>
            public override void GPUOCRpcClientStopCallback(IntPtr rpcClient)
            {
                ThrowIfError(NativeMethods.GPUOCRpcClientStopCallback(rpcClient));
            }
            public override void GPUOCRpcClientClose(IntPtr rpcClient)
            {
                ThrowIfError(NativeMethods.GPUOCRpcClientClose(rpcClient));
            }
            public override void GetGPUOCVersion(IntPtr rpcClient, out uint version)
            {
                ThrowIfError(NativeMethods.GetGPUOCVersion(rpcClient, out version));
            }
            public override void GetGPUOCCapability(IntPtr rpcClient, out ulong capability)
            {
                ThrowIfError(NativeMethods.GetGPUOCCapability(rpcClient, out capability));
            }
            /// <summary>
            /// Writes three out values, which are valid only when no exception is thrown.
            /// </summary>
            public override void GetGPUOCAllSetting(IntPtr rpcClient, out uint pCapacity, out uint enabled, out uint freq)
            {
                ThrowIfError(NativeMethods.GetGPUOCAllSetting(rpcClient, out pCapacity, out enabled, out freq));
            }
            public override void SetGPUOCEnabled(IntPtr rpcClient, bool enabled)
            {
                NativeMethods.SetGPUOCEnabled(rpcClient, enabled ? 1u : 0u);
            }
            public override void SetGPUOCFreq(IntPtr rpcClient, uint freq)
            {
                NativeMethods.SetGPUOCFreq(rpcClient, freq);
            }

            // ------------------HPD Functions------------------
            public override void HPDRpcClientInitialize(out IntPtr rpcClient, Action onSettingUpdated)
            {
                // Keeps the HPD callback reachable through the protected base field.
                HpdCallback = new UpdateCallback(s => { onSettingUpdated(); });
                NativeMethods.HPDRpcClientInitialize(out rpcClient, IntPtr.Zero);
            }
            /// <summary>
            /// A second call while the HPD thread is still alive returns without starting anything.
            /// </summary>
            public override void HPDRpcClientStartCallback(IntPtr rpcClient)
            {
                if (_hpdMonitorThread?.IsAlive != true)
                {
                    _hpdMonitorThread = new Thread(() =>
                            {
                                try
                                {
                                    // Exceptions from this call are caught so they end only this
                                    // background thread.
                                    NativeMethods.HPDRpcClientStartCallback(rpcClient, HpdCallback);
                                }
                                catch (Exception)
                                {
                                }
                            })
                            {
                                Name = "HPDStateCallbackThread",
                                IsBackground = true
                            };
                    _hpdMonitorThread.Start();
                }
            }
            public override void GetHPDVersion(IntPtr rpcClient, out uint version)
            {
                ThrowIfError(NativeMethods.GetHPDVersion(rpcClient, out version));
            }
            /// <summary>
            /// Same ulong to long to enum conversion as the x86 binding; for example, native 0
            /// becomes the enum's zero value.
            /// </summary>
            public override void GetHPDCapability(IntPtr rpcClient, out FeatureCapabilityType featureCapabilityType)
            {
                ThrowIfError(NativeMethods.GetHPDCapability(rpcClient, out var capabilityUnsignedLong));
                featureCapabilityType = (FeatureCapabilityType)(long)capabilityUnsignedLong;
            }
            public override void GetHPDAllSetting(IntPtr clientHandle,
                out uint pCapacity,
                out uint pSensorType,
                out uint pApproachEnabled,
                out uint pApproachDistance,
                out uint pApproachDistanceAutoAdjust,
                out uint pPresenceLeaveEnabled,
                out uint pPresenceLeaveWaitTime,
                out uint pPresenceLeaveCameraAssist,
                out uint pPresenceLeaveDistance,
                out uint pPresenceLeaveDistanceAutoAdjust,
                out uint pVideoAutoPauseResumeEnabled,
                out uint pFaceIdRegistered)
            {
                // The twelve outs are forwarded in declaration order; the marshaler copies each
                // back after the call.
                ThrowIfError(NativeMethods.GetHPDAllSetting(clientHandle, out pCapacity, out pSensorType, out pApproachEnabled, out pApproachDistance, out pApproachDistanceAutoAdjust, out pPresenceLeaveEnabled,
                    out pPresenceLeaveWaitTime, out pPresenceLeaveCameraAssist, out pPresenceLeaveDistance, out pPresenceLeaveDistanceAutoAdjust, out pVideoAutoPauseResumeEnabled, out pFaceIdRegistered));
            }
            public override void GetHPDAllSettingV2(IntPtr clientHandle,
                out uint pCapacity,
                out uint pSensorType,
                out uint pApproachEnabled,
                out uint pApproachDistance,
                out uint pApproachDistanceAutoAdjust,
                out uint pPresenceLeaveEnabled,
                out uint pPresenceLeaveWaitTime,
                out uint pPresenceLeaveCameraAssist,
                out uint pPresenceLeaveDistance,
                out uint pPresenceLeaveDistanceAutoAdjust,
                out uint pVideoAutoPauseResumeEnabled,
                out uint pFaceIdRegistered,
                out uint pEnabledYogaMode)
            {
                // Returns the V2 set, whose thirteenth value is the yoga mode.
                ThrowIfError(NativeMethods.GetHPDAllSettingV2(clientHandle,out pCapacity,out pSensorType,out pApproachEnabled,
                    out pApproachDistance,out pApproachDistanceAutoAdjust,out pPresenceLeaveEnabled,out pPresenceLeaveWaitTime,
                    out pPresenceLeaveCameraAssist,out pPresenceLeaveDistance, out pPresenceLeaveDistanceAutoAdjust, 
                    out pVideoAutoPauseResumeEnabled,out pFaceIdRegistered, out pEnabledYogaMode));
            }
            public override void ResetHPDAllSetting(IntPtr rpcClient)
            {
                ThrowIfError(NativeMethods.ResetHPDAllSetting(rpcClient));
            }
            public override void SetHPDApproachEnabled(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetHPDApproachEnabled(rpcClient, enabled ? 1u : 0u));
            }
            public override void SetHPDApproachDistance(IntPtr rpcClient, ApproachDistanceType distance)
            {
                // (uint) of an enum keeps its numeric value; negative underlying values would wrap
                // to large uints.
                ThrowIfError(NativeMethods.SetHPDApproachDistance(rpcClient, (uint)distance));
            }
            public override void SetHPDApproachDistanceAutoAdjust(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetHPDApproachDistanceAutoAdjust(rpcClient, enabled ? 1u : 0u));
            }
            public override void SetHPDPresenceLeaveEnabled(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetHPDPresenceLeaveEnabled(rpcClient, enabled ? 1u : 0u));
            }
            public override void SetHPDPresenceLeaveWaitTime(IntPtr rpcClient, uint waitTime)
            {
                ThrowIfError(NativeMethods.SetHPDPresenceLeaveWaitTime(rpcClient, waitTime));
            }
            public override void SetHPDPresenceLeaveCameraAssist(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetHPDPresenceLeaveCameraAssist(rpcClient, enabled ? 1u : 0u));
            }
            public override void SetHPDPresenceLeaveDistance(IntPtr rpcClient, PresenceLeaveDistanceType distance)
            {
                ThrowIfError(NativeMethods.SetHPDPresenceLeaveDistance(rpcClient, (uint)distance));
            }
            public override void SetHPDPresenceLeaveDistanceAutoAdjust(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetHPDPresenceLeaveDistanceAutoAdjust(rpcClient, enabled ? 1u : 0u));
            }
            public override void SetHPDVideoAutoPauseResume(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetHPDVideoAutoPauseResume(rpcClient, enabled ? 1u : 0u));
            }
            public override void SetHPDEnabledYogaModeV2(IntPtr rpcClient, YogaModeType yogaMode)
            {
                // The mode travels as its numeric enum value.
                ThrowIfError(NativeMethods.SetHPDEnabledYogaModeV2(rpcClient, (uint)yogaMode));
            }
            public override void HPDRpcClientStopCallback(IntPtr rpcClient)
            {
                NativeMethods.HPDRpcClientStopCallback(rpcClient);
            }
            public override void HPDRpcClientClose(IntPtr rpcClient)
            {
                NativeMethods.HPDRpcClientClose(rpcClient);
            }

            /// <summary>
            /// The request bytes and their count go to the Cdecl import; the reply arrives through
            /// `result` during the call.
            /// </summary>
            public override unsafe void HandleNativeRequest(IntPtr rpcClient, byte[] request, NativeResultCallback result)
            {
                ThrowIfError(NativeMethods.HandleRpcRequest(rpcClient, request, request.Length, result));
            }

            // ------------------SMA Functions------------------
            public override void SMARpcClientInitialize(out IntPtr rpcClient, Action onSettingUpdated)
            {
                // Replaces any earlier SMA callback delegate with one bound to the new
                // onSettingUpdated.
                SmaCallback = new UpdateCallback(s => { onSettingUpdated(); });
                ThrowIfError(NativeMethods.SMARpcClientInitialize(out rpcClient, IntPtr.Zero));
            }

            /// <summary>
            /// Starts the SMA subscription on its own background thread if none is live.
            /// </summary>
            public override void SMARpcClientStartCallback(IntPtr rpcClient)
            {
                if (_smaMonitorThread?.IsAlive != true)
                {
                    _smaMonitorThread = new Thread(() =>
                    {
                        try
                        {
                            NativeMethods.SMARpcClientStartCallback(rpcClient, SmaCallback);
                        }
                        catch (Exception)
                        {
                        }
                    })
                    {
                        Name = "SMAStateCallbackThread",
                        IsBackground = true
                    };
                    _smaMonitorThread.Start();
                }
            }

            public override void GetSMAVersion(IntPtr rpcClient, out uint version)
            {
                ThrowIfError(NativeMethods.GetSMAVersion(rpcClient, out version));
            }

            public override void GetSMACapability(IntPtr rpcClient, out ulong capability)
            {
                ThrowIfError(NativeMethods.GetSMACapability(rpcClient, out capability));
            }

            /// <summary>
            /// The local `address` is the only place the callback can write to, and it is copied to
            /// the out parameter at the end.
            /// </summary>
            public override void GetSMAAllSetting(IntPtr rpcClient, out uint capacity, out uint enabled, out uint cameraAllowed, out uint alarmDurationInSecs, out uint photoNumber, out string pszPhotoAddress)
            {
                string address = string.Empty;

                // If the native side calls the callback more than once, the last string it passes
                // wins.
                ThrowIfError(NativeMethods.GetSMAAllSetting(rpcClient, out capacity, out enabled, out cameraAllowed, out alarmDurationInSecs, out photoNumber, value => { address = value; }));

                pszPhotoAddress = address;
            }

            public override void SetSMAEnabled(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetSMAEnabled(rpcClient, enabled ? 1u : 0u));
            }

            public override void SetSMACameraAllowed(IntPtr rpcClient, bool allowed)
            {
                ThrowIfError(NativeMethods.SetSMACameraAllowed(rpcClient, allowed ? 1u : 0u));
            }

            public override void SetSMAAlarmDuration(IntPtr rpcClient, uint durationTotalSeconds)
            {
                ThrowIfError(NativeMethods.SetSMAAlarmDuration(rpcClient, durationTotalSeconds));
            }

            public override void SetSMAPhotoNumber(IntPtr rpcClient, uint photoNumber)
            {
                ThrowIfError(NativeMethods.SetSMAPhotoNumber(rpcClient, photoNumber));
            }

            public override void SetSMAPhotoAddress(IntPtr rpcClient, string address)
            {
                ThrowIfError(NativeMethods.SetSMAPhotoAddress(rpcClient, address));
            }

            public override void SMARpcClientStopCallback(IntPtr rpcClient)
            {
                NativeMethods.SMARpcClientStopCallback(rpcClient);
            }

            public override void SMARpcClientClose(IntPtr rpcClient)
            {
                NativeMethods.SMARpcClientClose(rpcClient);
            }
        }

        /// <summary>
        /// Binding used when the runtime reports major version 6 or higher, whatever the bitness;
        /// the loader must find a library whose bitness matches the process. Its wrappers match the
        /// other two bindings, and its HandleRpcRequest import binds to a different export name.
        /// </summary>
        internal class RPcClientNet6 : AbstractClient
        {
            /// <summary>
            /// Same import set as the other bindings, except for the EntryPoint on
            /// HandleRpcRequest.
            /// </summary>
            private static class NativeMethods
            {
                /// <summary>
                /// No folder prefix, so the DLL must be found by the default search, typically in
                /// the application directory.
                /// </summary>
                internal const string NativeDllName = "SmartSenseRpcClient.dll";

                /// <summary>
                /// Yields the GPUOC handle used by every later GPUOC call in this binding.
                /// </summary>
                [DllImport(NativeDllName)]
                public static extern Int64 GPUOCRpcClientInitialize(out IntPtr clientHandle, IntPtr callee);

                [DllImport(NativeDllName)]
                public static extern Int64 GPUOCRpcClientStartCallback(IntPtr clientHandle, UpdateCallback updateCallback);

                [DllImport(NativeDllName)]
                public static extern Int64 GPUOCRpcClientStopCallback(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern Int64 GetGPUOCVersion(IntPtr clientHandle, out uint version);

                [DllImport(NativeDllName)]
                public static extern Int64 GetGPUOCCapability(IntPtr clientHandle, out ulong capability);

                [DllImport(NativeDllName)]
                public static extern Int64 GetGPUOCAllSetting(IntPtr clientHandle, out uint pCapacity, out uint enabled, out uint freq);

                [DllImport(dllName: NativeDllName)]
                public static extern Int64 SetGPUOCEnabled(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetGPUOCFreq(IntPtr clientHandle, uint freq);

                [DllImport(NativeDllName)]
                public static extern Int64 GPUOCRpcClientClose(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern void GPUOCFree(IntPtr ptr);

                // ==========================SMA============================
                [DllImport(NativeDllName)]
                public static extern Int64 SMARpcClientInitialize(out IntPtr clientHandle, IntPtr callee);

                [DllImport(NativeDllName)]
                public static extern Int64 SMARpcClientStartCallback(IntPtr clientHandle, UpdateCallback updateCallback);

                [DllImport(NativeDllName)]
                public static extern Int64 SMARpcClientStopCallback(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern Int64 GetSMAVersion(IntPtr clientHandle, out uint pVersion);

                [DllImport(NativeDllName)]
                public static extern Int64 GetSMACapability(IntPtr clientHandle, out ulong pCapability);

                /// <summary>
                /// Takes the SetStringValue delegate last, matching the other two bindings.
                /// </summary>
                [DllImport(NativeDllName)]
                public static extern Int64 GetSMAAllSetting(IntPtr clientHandle, out uint pCapacity, out uint pEnabled, out uint pCameraAllowed, out uint pAlarmDurationInSecs, out uint pPhotoNumber, SetStringValue setPhotoAddress);

                [DllImport(NativeDllName)]
                public static extern Int64 SetSMAEnabled(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetSMACameraAllowed(IntPtr clientHandle, uint allowed);

                [DllImport(NativeDllName)]
                public static extern Int64 SetSMAAlarmDuration(IntPtr clientHandle, uint alarmDurationInSecs);

                [DllImport(NativeDllName)]
                public static extern Int64 SetSMAPhotoNumber(IntPtr clientHandle, uint photoNumber);

                [DllImport(NativeDllName, CharSet = CharSet.Unicode)]
                public static extern Int64 SetSMAPhotoAddress(IntPtr clientHandle, string pszPhotoAddress);

                [DllImport(NativeDllName)]
                public static extern Int64 SMARpcClientClose(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern void SMAFree(IntPtr ptr);

                // ------------------HPD Functions------------------

                [DllImport(NativeDllName)]
                public static extern Int64 HPDRpcClientInitialize(out IntPtr clientHandle, IntPtr callee);

                [DllImport(NativeDllName)]
                public static extern Int64 HPDRpcClientStartCallback(IntPtr clientHandle, UpdateCallback updateCallback);

                [DllImport(NativeDllName)]
                public static extern Int64 HPDRpcClientStopCallback(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern Int64 GetHPDVersion(IntPtr clientHandle, out uint pVersion);

                [DllImport(NativeDllName)]
                public static extern Int64 GetHPDCapability(IntPtr clientHandle, out ulong capability);

                [DllImport(NativeDllName)]
                public static extern Int64 GetHPDAllSetting(IntPtr clientHandle,
                    out uint pCapacity,
                    out uint pSensorType,
                    out uint pApproachEnabled,
                    out uint pApproachDistance,
                    out uint pApproachDistanceAutoAdjust,
                    out uint pPresenceLeaveEnabled,
                    out uint pPresenceLeaveWaitTime,
                    out uint pPresenceLeaveCameraAssist,
                    out uint pPresenceLeaveDistance,
                    out uint pPresenceLeaveDistanceAutoAdjust,
                    out uint pVideoAutoPauseResumeEnabled,
                    out uint pFaceIdRegistered);

                [DllImport(NativeDllName)]
                public static extern Int64 GetHPDAllSettingV2(IntPtr clientHandle,
                    out uint pCapacity,
                    out uint pSensorType,
                    out uint pApproachEnabled,
                    out uint pApproachDistance,
                    out uint pApproachDistanceAutoAdjust,
                    out uint pPresenceLeaveEnabled,
                    out uint pPresenceLeaveWaitTime,
                    out uint pPresenceLeaveCameraAssist,
                    out uint pPresenceLeaveDistance,
                    out uint pPresenceLeaveDistanceAutoAdjust,
                    out uint pVideoAutoPauseResumeEnabled,
                    out uint pFaceIdRegistered,
                    out uint pEnabledYogaMode);

                [DllImport(NativeDllName)]
                public static extern Int64 ResetHPDAllSetting(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDApproachEnabled(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 HPDRpcClientClose(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDApproachDistance(IntPtr clientHandle, uint distance);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDApproachDistanceAutoAdjust(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDPresenceLeaveEnabled(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDPresenceLeaveWaitTime(IntPtr clientHandle, uint waitTime);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDPresenceLeaveCameraAssist(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDPresenceLeaveDistance(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDPresenceLeaveDistanceAutoAdjust(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDVideoAutoPauseResume(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 SetHPDEnabledYogaModeV2(IntPtr clientHandle, uint enabled);

                [DllImport(NativeDllName)]
                public static extern Int64 HPDRpcClientClose(IntPtr clientHandle);

                [DllImport(NativeDllName)]
                public static extern void HPDFree(IntPtr ptr);

                /// <summary>
                /// EntryPoint binds the managed name HandleRpcRequest to the export
                /// "HandleRequest", so HandleNativeRequest below keeps the same body as in the
                /// other bindings.
                /// </summary>
                [DllImport(NativeDllName, EntryPoint = "HandleRequest", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
                internal static extern unsafe int HandleRpcRequest(IntPtr clientHandle, byte[] request, int length, NativeResultCallback result);
            }

            /// <summary>
            /// These thread fields persist for the process lifetime, because this instance lives in
            /// the static readonly ActualClient.
            /// </summary>
            private Thread _gpuOcMonitorThread;
            private Thread _hpdMonitorThread;
            private Thread _smaMonitorThread;

            // ------------------GPUOC Functions------------------
            public override void GPUOCRpcClientInitialize(out IntPtr rpcClient, Action onSettingUpdated)
            { 
                // The callback wraps onSettingUpdated and drops the native argument; the field
                // keeps the delegate alive while native code holds its pointer.
                GpuocCallback = new UpdateCallback(s => { onSettingUpdated(); });
                ThrowIfError(NativeMethods.GPUOCRpcClientInitialize(out rpcClient, IntPtr.Zero));
            }
            /// <summary>
            /// Starts the GPUOC subscription if no live thread exists; otherwise it is a no-op.
            /// </summary>
            public override void GPUOCRpcClientStartCallback(IntPtr rpcClient)
            {
                if (_gpuOcMonitorThread?.IsAlive != true)
                {
                    _gpuOcMonitorThread = new Thread(() =>
                    {
                        try
                        {
                            // Blocks the background thread inside native code until the
                            // subscription ends.
                            NativeMethods.GPUOCRpcClientStartCallback(rpcClient, GpuocCallback);
                        }
                        catch (Exception)
                        {
                        }
                    })
                    {
                        Name = "GPUOCStateCallbackThread",
                        IsBackground = true
                    };
                    _gpuOcMonitorThread.Start();
                }
            }
            /// <summary>
            /// Checked like the other GPUOC calls, so a rejected stop throws a Win32Exception.
            /// </summary>
            public override void GPUOCRpcClientStopCallback(IntPtr rpcClient)
            {
                ThrowIfError(NativeMethods.GPUOCRpcClientStopCallback(rpcClient));
            }
            public override void GPUOCRpcClientClose(IntPtr rpcClient)
            {
                ThrowIfError(NativeMethods.GPUOCRpcClientClose(rpcClient));
            }
            public override void GetGPUOCVersion(IntPtr rpcClient, out uint version)
            {
                ThrowIfError(NativeMethods.GetGPUOCVersion(rpcClient, out version));
            }
            public override void GetGPUOCCapability(IntPtr rpcClient, out ulong capability)
            {
                ThrowIfError(NativeMethods.GetGPUOCCapability(rpcClient, out capability));
            }
            /// <summary>
            /// Returns the raw native uints; callers interpret the enabled value as nonzero or
            /// zero.
            /// </summary>
            public override void GetGPUOCAllSetting(IntPtr rpcClient, out uint pCapacity, out uint enabled, out uint freq)
            {
                ThrowIfError(NativeMethods.GetGPUOCAllSetting(rpcClient, out pCapacity, out enabled, out freq));
            }
            public override void SetGPUOCEnabled(IntPtr rpcClient, bool enabled)
            {
                NativeMethods.SetGPUOCEnabled(rpcClient, enabled ? 1u : 0u);
            }
            public override void SetGPUOCFreq(IntPtr rpcClient, uint freq)
            {
                NativeMethods.SetGPUOCFreq(rpcClient, freq);
            }

            // ------------------HPD Functions------------------
            public override void HPDRpcClientInitialize(out IntPtr rpcClient, Action onSettingUpdated)
            {
                // The HPD callback is stored before the native initialize runs, so it is in place
                // for HPDRpcClientStartCallback.
                HpdCallback = new UpdateCallback(s => { onSettingUpdated(); });
                NativeMethods.HPDRpcClientInitialize(out rpcClient, IntPtr.Zero);
            }
            /// <summary>
            /// Needs HPDRpcClientInitialize first; otherwise HpdCallback is null when the thread
            /// reads it.
            /// </summary>
            public override void HPDRpcClientStartCallback(IntPtr rpcClient)
            {
                if (_hpdMonitorThread?.IsAlive != true)
                {
                    _hpdMonitorThread = new Thread(() =>
                            {
                                try
                                {
                                    NativeMethods.HPDRpcClientStartCallback(rpcClient, HpdCallback);
                                }
                                catch (Exception)
                                {
                                }
                            })
                            {
                                Name = "HPDStateCallbackThread",
                                IsBackground = true
                            };
                    _hpdMonitorThread.Start();
                }
            }
            public override void GetHPDVersion(IntPtr rpcClient, out uint version)
            {
                ThrowIfError(NativeMethods.GetHPDVersion(rpcClient, out version));
            }
            /// <summary>
            /// Converts the 64-bit native value to FeatureCapabilityType by way of long.
            /// </summary>
            public override void GetHPDCapability(IntPtr rpcClient, out FeatureCapabilityType featureCapabilityType)
            {
                ThrowIfError(NativeMethods.GetHPDCapability(rpcClient, out var capabilityUnsignedLong));
                featureCapabilityType = (FeatureCapabilityType)(long)capabilityUnsignedLong;
            }
            public override void GetHPDAllSetting(IntPtr clientHandle,
                out uint pCapacity,
                out uint pSensorType,
                out uint pApproachEnabled,
                out uint pApproachDistance,
                out uint pApproachDistanceAutoAdjust,
                out uint pPresenceLeaveEnabled,
                out uint pPresenceLeaveWaitTime,
                out uint pPresenceLeaveCameraAssist,
                out uint pPresenceLeaveDistance,
                out uint pPresenceLeaveDistanceAutoAdjust,
                out uint pVideoAutoPauseResumeEnabled,
                out uint pFaceIdRegistered)
            {
                ThrowIfError(NativeMethods.GetHPDAllSetting(clientHandle, out pCapacity, out pSensorType, out pApproachEnabled, out pApproachDistance, out pApproachDistanceAutoAdjust, out pPresenceLeaveEnabled,
                    out pPresenceLeaveWaitTime, out pPresenceLeaveCameraAssist, out pPresenceLeaveDistance, out pPresenceLeaveDistanceAutoAdjust, out pVideoAutoPauseResumeEnabled, out pFaceIdRegistered));
            }
            /// <summary>
            /// V2 getter; the thirteenth out value sits after pFaceIdRegistered.
            /// </summary>
            public override void GetHPDAllSettingV2(IntPtr clientHandle,
                out uint pCapacity,
                out uint pSensorType,
                out uint pApproachEnabled,
                out uint pApproachDistance,
                out uint pApproachDistanceAutoAdjust,
                out uint pPresenceLeaveEnabled,
                out uint pPresenceLeaveWaitTime,
                out uint pPresenceLeaveCameraAssist,
                out uint pPresenceLeaveDistance,
                out uint pPresenceLeaveDistanceAutoAdjust,
                out uint pVideoAutoPauseResumeEnabled,
                out uint pFaceIdRegistered,
                out uint pEnabledYogaMode)
            {
                ThrowIfError(NativeMethods.GetHPDAllSettingV2(clientHandle,out pCapacity,out pSensorType,out pApproachEnabled,
                    out pApproachDistance,out pApproachDistanceAutoAdjust,out pPresenceLeaveEnabled,out pPresenceLeaveWaitTime,
                    out pPresenceLeaveCameraAssist,out pPresenceLeaveDistance, out pPresenceLeaveDistanceAutoAdjust, 
                    out pVideoAutoPauseResumeEnabled,out pFaceIdRegistered, out pEnabledYogaMode));
            }
            public override void ResetHPDAllSetting(IntPtr rpcClient)
            {
                ThrowIfError(NativeMethods.ResetHPDAllSetting(rpcClient));
            }
            public override void SetHPDApproachEnabled(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetHPDApproachEnabled(rpcClient, enabled ? 1u : 0u));
            }
            public override void SetHPDApproachDistance(IntPtr rpcClient, ApproachDistanceType distance)
            {
                ThrowIfError(NativeMethods.SetHPDApproachDistance(rpcClient, (uint)distance));
            }
            public override void SetHPDApproachDistanceAutoAdjust(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetHPDApproachDistanceAutoAdjust(rpcClient, enabled ? 1u : 0u));
            }
            public override void SetHPDPresenceLeaveEnabled(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetHPDPresenceLeaveEnabled(rpcClient, enabled ? 1u : 0u));
            }
            public override void SetHPDPresenceLeaveWaitTime(IntPtr rpcClient, uint waitTime)
            {
                ThrowIfError(NativeMethods.SetHPDPresenceLeaveWaitTime(rpcClient, waitTime));
            }
            public override void SetHPDPresenceLeaveCameraAssist(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetHPDPresenceLeaveCameraAssist(rpcClient, enabled ? 1u : 0u));
            }
            public override void SetHPDPresenceLeaveDistance(IntPtr rpcClient, PresenceLeaveDistanceType distance)
            {
                ThrowIfError(NativeMethods.SetHPDPresenceLeaveDistance(rpcClient, (uint)distance));
            }
            public override void SetHPDPresenceLeaveDistanceAutoAdjust(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetHPDPresenceLeaveDistanceAutoAdjust(rpcClient, enabled ? 1u : 0u));
            }
            public override void SetHPDVideoAutoPauseResume(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetHPDVideoAutoPauseResume(rpcClient, enabled ? 1u : 0u));
            }
            /// <summary>
            /// The yoga mode's numeric value is passed as uint to the export that takes it.
            /// </summary>
            public override void SetHPDEnabledYogaModeV2(IntPtr rpcClient, YogaModeType yogaMode)
            {
                ThrowIfError(NativeMethods.SetHPDEnabledYogaModeV2(rpcClient, (uint)yogaMode));
            }
            public override void HPDRpcClientStopCallback(IntPtr rpcClient)
            {
                NativeMethods.HPDRpcClientStopCallback(rpcClient);
            }
            public override void HPDRpcClientClose(IntPtr rpcClient)
            {
                NativeMethods.HPDRpcClientClose(rpcClient);
            }

            /// <summary>
            /// Calls the native "HandleRequest" export through the renamed import; a nonzero int
            /// status throws a Win32Exception.
            /// </summary>
            public override unsafe void HandleNativeRequest(IntPtr rpcClient, byte[] request, NativeResultCallback result)
            {
                ThrowIfError(NativeMethods.HandleRpcRequest(rpcClient, request, request.Length, result));
            }

            // ------------------SMA Functions------------------
            public override void SMARpcClientInitialize(out IntPtr rpcClient, Action onSettingUpdated)
            {
                // Stores the SMA callback for the same lifetime reason as the others.
                SmaCallback = new UpdateCallback(s => { onSettingUpdated(); });
                ThrowIfError(NativeMethods.SMARpcClientInitialize(out rpcClient, IntPtr.Zero));
            }

            /// <summary>
            /// Same single-live-thread guard for SMA.
            /// </summary>
            public override void SMARpcClientStartCallback(IntPtr rpcClient)
            {
                if (_smaMonitorThread?.IsAlive != true)
                {
                    _smaMonitorThread = new Thread(() =>
                    {
                        try
                        {
                            NativeMethods.SMARpcClientStartCallback(rpcClient, SmaCallback);
                        }
                        catch (Exception)
                        {
                        }
                    })
                    {
                        Name = "SMAStateCallbackThread",
                        IsBackground = true
                    };
                    _smaMonitorThread.Start();
                }
            }

            public override void GetSMAVersion(IntPtr rpcClient, out uint version)
            {
                ThrowIfError(NativeMethods.GetSMAVersion(rpcClient, out version));
            }

            public override void GetSMACapability(IntPtr rpcClient, out ulong capability)
            {
                ThrowIfError(NativeMethods.GetSMACapability(rpcClient, out capability));
            }

            /// <summary>
            /// The photo address comes back through a callback into a local, which is then copied
            /// to the out parameter once the status check passes.
            /// </summary>
            public override void GetSMAAllSetting(IntPtr rpcClient, out uint capacity, out uint enabled, out uint cameraAllowed, out uint alarmDurationInSecs, out uint photoNumber, out string pszPhotoAddress)
            {
                string address = string.Empty;

                // Any nonzero status throws before the collected address is returned.
                ThrowIfError(NativeMethods.GetSMAAllSetting(rpcClient, out capacity, out enabled, out cameraAllowed, out alarmDurationInSecs, out photoNumber, value => { address = value; }));

                pszPhotoAddress = address;
            }

            public override void SetSMAEnabled(IntPtr rpcClient, bool enabled)
            {
                ThrowIfError(NativeMethods.SetSMAEnabled(rpcClient, enabled ? 1u : 0u));
            }

            public override void SetSMACameraAllowed(IntPtr rpcClient, bool allowed)
            {
                ThrowIfError(NativeMethods.SetSMACameraAllowed(rpcClient, allowed ? 1u : 0u));
            }

            public override void SetSMAAlarmDuration(IntPtr rpcClient, uint durationTotalSeconds)
            {
                ThrowIfError(NativeMethods.SetSMAAlarmDuration(rpcClient, durationTotalSeconds));
            }

            public override void SetSMAPhotoNumber(IntPtr rpcClient, uint photoNumber)
            {
                ThrowIfError(NativeMethods.SetSMAPhotoNumber(rpcClient, photoNumber));
            }

            /// <summary>
            /// Marshals the address as UTF-16 for the native setter.
            /// </summary>
            public override void SetSMAPhotoAddress(IntPtr rpcClient, string address)
            {
                ThrowIfError(NativeMethods.SetSMAPhotoAddress(rpcClient, address));
            }

            public override void SMARpcClientStopCallback(IntPtr rpcClient)
            {
                NativeMethods.SMARpcClientStopCallback(rpcClient);
            }

            /// <summary>
            /// Releases the SMA handle; stop the callback first so the monitor thread is not still
            /// using the handle.
            /// </summary>
            public override void SMARpcClientClose(IntPtr rpcClient)
            {
                NativeMethods.SMARpcClientClose(rpcClient);
            }
        }
    }
}
