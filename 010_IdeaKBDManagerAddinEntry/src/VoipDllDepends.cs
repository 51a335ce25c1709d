/*
 * Binds delegates at runtime to functions in UtilityVoipInterface.dll, located in the folder of
 * the executing assembly. Each public delegate field is built by passing that path and a matching
 * MethodTemplate extern to RuntimeFullPathDllImport.CreatePInvokeMethod, and callers invoke the
 * fields like ordinary methods. MethodTemplate supplies only the declarations, whose names and
 * signatures pair one-to-one with the delegates; its externs are passed as method groups and are
 * not called here.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using MultimediaAddin.ContractHandlers;
using System.Reflection;

namespace IdeaKBDManagerAddin.Entry
{
    internal static class VoipDllDepends
    {
        /// <summary>
        /// Static field initializers run in textual order, so this path is set before the delegate
        /// fields below read it; moving it after them would leave them a null path.
        /// </summary>
        private static string utilityInterfacePath = (Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\UtilityVoipInterface.dll");


        public delegate uint GetKeyboardVersionDelegate();
        /// <summary>
        /// Created when the class is first initialized; if CreatePInvokeMethod throws, the first
        /// use of any member of this class fails with TypeInitializationException.
        /// </summary>
        public static GetKeyboardVersionDelegate GetKeyboardVersion = RuntimeFullPathDllImport<GetKeyboardVersionDelegate>.CreatePInvokeMethod(
                                                                                                                                utilityInterfacePath,
                                                                                                                                MethodTemplate.UT_IF_GetKeyboardVersion);


        public delegate uint GetSupportedAppCountDelegate();
        public static GetSupportedAppCountDelegate GetSupportedAppCount = RuntimeFullPathDllImport<GetSupportedAppCountDelegate>.CreatePInvokeMethod(
                                                                                                                                utilityInterfacePath,
                                                                                                                                MethodTemplate.UT_IF_GetSupportedAppCount);




        /// <summary>
        /// The default value lets callers invoke the delegate without the flag, which then passes
        /// false.
        /// </summary>
        public delegate uint GetUserSelectedAppDelegate(bool isSysPermission = false);
        public static GetUserSelectedAppDelegate GetUserSelectedApp = RuntimeFullPathDllImport<GetUserSelectedAppDelegate>.CreatePInvokeMethod(
                                                                                                                                utilityInterfacePath,
                                                                                                                                MethodTemplate.UT_IF_GetUserSelectedApp);




        public delegate bool SetUserSelectedAppDelegate(uint index, bool isSysPermission = false);
        public static SetUserSelectedAppDelegate SetUserSelectedApp = RuntimeFullPathDllImport<SetUserSelectedAppDelegate>.CreatePInvokeMethod(
                                                                                                                                utilityInterfacePath,
                                                                                                                                MethodTemplate.UT_IF_SetUserSelectedApp);

    }


    /// <summary>
    /// Extern declarations whose names and signatures pair with the delegates above; each
    /// delegate's parameter list must keep matching its template, including the optional flag.
    /// </summary>
    internal class MethodTemplate
    {
        /// <summary>
        /// DefaultDllImportSearchPaths limits the lookup of the named library to the assembly's own
        /// directory if one of these is called directly.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("JustTemplate.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory)]
        public static extern uint UT_IF_GetSupportedAppCount();

        [System.Runtime.InteropServices.DllImport("JustTemplate.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory)]
        public static extern uint UT_IF_GetKeyboardVersion();

        [System.Runtime.InteropServices.DllImport("JustTemplate.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory)]
        public static extern IntPtr UT_IF_GetSupportedAppList();

        [System.Runtime.InteropServices.DllImport("JustTemplate.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory)]
        public static extern uint UT_IF_GetUserSelectedApp(bool isSysPermission = false);

        [System.Runtime.InteropServices.DllImport("JustTemplate.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory)]
        public static extern bool UT_IF_SetUserSelectedApp(uint index, bool isSysPermission = false);


        [System.Runtime.InteropServices.DllImport("JustTemplate.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory)]
        public static extern IntPtr UT_IF_GetFuncReturnValues();
    }
}
