/*
 * Builds callable delegates for four native functions from the full path of EventMonitor.dll in
 * the assembly directory. MethodTemplate supplies each signature through a DllImport declaration.
 * AutoOptimization passes each declaration as a delegate, together with that path, to
 * RuntimeFullPathDllImport.CreatePInvokeMethod and keeps the result in a public static field that
 * callers invoke.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using MultimediaAddin.ContractHandlers.Dolby.CoreDolby;

namespace MultimediaAddin.ContractHandlers.Dolby.DolbyAudio
{
    class MethodTemplate
    {
        /// <summary>
        /// CharSet.Unicode marshals both string arguments as UTF-16; the other declarations use the
        /// default character set.
        /// </summary>
        [DllImport(@"JustTemplate.dll", CharSet = CharSet.Unicode)]
        public static extern void RunCustomMonitor(IntPtr hwnd, IntPtr hinstance, string cwAudPath, string cwRegPath);

        [DllImport(@"JustTemplate.dll")]
        public static extern void CallbackRegistry(CallbackDelegateOptimization callback, CallbackDelegateDeviceChange callback2);

        /// <summary>
        /// The native side writes into the StringBuilder, so the caller's capacity sets the size of
        /// the buffer passed.
        /// </summary>
        [DllImport(@"JustTemplate.dll")]
        public static extern void GetEndpoint(StringBuilder endpoint);

        [DllImport(@"JustTemplate.dll")]
        public static extern int LaunchUWP(int sku);
    }

    class AutoOptimization
    {
        /// <summary>
        /// Static field initialisers run in declaration order, so this path must stay above the
        /// delegate fields that read it; placed below them, those fields would read null.
        /// </summary>
        static string monitorEventPath = MonitorEventPath();
        static string MonitorEventPath()
        {
            return DolbyRuntimeDefs.AssemblyDir + "\\EventMonitor.dll";
        }

        public delegate void RunCustomMonitorDelegate(IntPtr hwnd, IntPtr hinstance, string cwAudPath, string cwRegPath);
        public static RunCustomMonitorDelegate RunCustomMonitor =
            RuntimeFullPathDllImport<RunCustomMonitorDelegate>.CreatePInvokeMethod(monitorEventPath, new RunCustomMonitorDelegate(MethodTemplate.RunCustomMonitor));

        public delegate void CallbackRegistryDelegate(CallbackDelegateOptimization callback, CallbackDelegateDeviceChange callback2);
        public static CallbackRegistryDelegate CallbackRegistry =
            RuntimeFullPathDllImport<CallbackRegistryDelegate>.CreatePInvokeMethod(monitorEventPath, new CallbackRegistryDelegate(MethodTemplate.CallbackRegistry));

        public delegate void GetEndpointDelegate(StringBuilder endpoint);

        public static GetEndpointDelegate GetEndpoint =
            RuntimeFullPathDllImport<GetEndpointDelegate>.CreatePInvokeMethod(monitorEventPath, new GetEndpointDelegate(MethodTemplate.GetEndpoint));

        public delegate int LaunchUWPDelegate(int sku);
        public static LaunchUWPDelegate LaunchUWP =
            RuntimeFullPathDllImport<LaunchUWPDelegate>.CreatePInvokeMethod(monitorEventPath, new LaunchUWPDelegate(MethodTemplate.LaunchUWP));


    }
}
