/*
 * Binds the native monitor functions from ProcessMonitor.dll in the running assembly's folder.
 * MethodTemplate declares each signature and calling convention; DependDll passes the full path
 * and the matching template to RuntimeFullPathDllImport<T>.CreatePInvokeMethod and exposes the
 * resulting delegates as static fields. AppScenarioAgent registers both callbacks, then runs each
 * monitor on its own thread, and calls the two stop functions when the listener stops.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using System.Security.Principal;


namespace MultimediaAddin.ContractHandlers.AppScenario
{
    /// <summary>
    /// Signature templates only; the library name in their attributes is not the file the delegates
    /// are built for.
    /// </summary>
    class MethodTemplate
    {
        [DllImport("JustTemplate.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void  RunWinEventMonitor(IntPtr hwnd, IntPtr hinstance, string lpszCmdLine, int nCmdShow);

        [DllImport("JustTemplate.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void  StopWinEventMonitor();

        [DllImport("JustTemplate.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void WinEventCallbackRegistry(WinEventCallbackDelegate callback);

        [DllImport("JustTemplate.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void WinEventManuallyTrigger();

        [DllImport("JustTemplate.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void AudioSessionCallbackRegistry(AudioSessionCallbackDelegate callback);

        /// <summary>
        /// Declared with CharSet.Unicode, so its string is marshalled as UTF-16, while
        /// RunWinEventMonitor's declaration uses the DllImport default.
        /// </summary>
        [DllImport("JustTemplate.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void RunAudioSessionMonitor(IntPtr hWnd, IntPtr hInstance, string list);

        [DllImport("JustTemplate.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void StopAudioSessionMonitor();
    }

    /// <summary>
    /// All seven fields are static initializers, so they are built together on the first access to
    /// DependDll; an exception there surfaces as a TypeInitializationException on that and every
    /// later access.
    /// </summary>
    public class DependDll
    {
        public delegate void RunWinEventMonitorDelegate(IntPtr hwnd, IntPtr hinstance, string lpszCmdLine, int nCmdShow);
        /// <summary>
        /// The path is the directory of the executing assembly plus "\ProcessMonitor.dll"; an
        /// assembly in folder D gives D\ProcessMonitor.dll.
        /// </summary>
        public static RunWinEventMonitorDelegate RunWinEventMonitor = RuntimeFullPathDllImport<RunWinEventMonitorDelegate>
            .CreatePInvokeMethod(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly()
            ?.Location)+ "\\ProcessMonitor.dll", MethodTemplate.RunWinEventMonitor);

        public delegate void StopWinEventMonitorDelegate();
        public static StopWinEventMonitorDelegate StopWinEventMonitor = RuntimeFullPathDllImport<StopWinEventMonitorDelegate>
            .CreatePInvokeMethod(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly()
            ?.Location)+ "\\ProcessMonitor.dll", MethodTemplate.StopWinEventMonitor);

        public delegate void WinEventCallbackRegistryDelegate(WinEventCallbackDelegate callback);
        public static WinEventCallbackRegistryDelegate WinEventCallbackRegistry = RuntimeFullPathDllImport<WinEventCallbackRegistryDelegate>
            .CreatePInvokeMethod(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly()
            ?.Location)+ "\\ProcessMonitor.dll", MethodTemplate.WinEventCallbackRegistry);

        public delegate void WinEventManuallyTriggerDelegate();
        public static WinEventManuallyTriggerDelegate WinEventManuallyTrigger = RuntimeFullPathDllImport<WinEventManuallyTriggerDelegate>
            .CreatePInvokeMethod(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly()
            ?.Location)+ "\\ProcessMonitor.dll", MethodTemplate.WinEventManuallyTrigger);

        public delegate void AudioSessionCallbackRegistryDelegate(AudioSessionCallbackDelegate callback);
        public static AudioSessionCallbackRegistryDelegate AudioSessionCallbackRegistry = RuntimeFullPathDllImport<AudioSessionCallbackRegistryDelegate>
            .CreatePInvokeMethod(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly()
                ?.Location)+ "\\ProcessMonitor.dll", MethodTemplate.AudioSessionCallbackRegistry);

        public delegate void RunAudioSessionMonitorDelegate(IntPtr hwnd, IntPtr hinstance, string list);
        public static RunAudioSessionMonitorDelegate RunAudioSessionMonitor = RuntimeFullPathDllImport<RunAudioSessionMonitorDelegate>
            .CreatePInvokeMethod(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly()
                ?.Location)+ "\\ProcessMonitor.dll", MethodTemplate.RunAudioSessionMonitor);

        public delegate void StopAudioSessionMonitorDelegate();
        public static StopAudioSessionMonitorDelegate StopAudioSessionMonitor = RuntimeFullPathDllImport<StopAudioSessionMonitorDelegate>
            .CreatePInvokeMethod(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly()
                ?.Location)+ "\\ProcessMonitor.dll", MethodTemplate.StopAudioSessionMonitor);
    }
}
