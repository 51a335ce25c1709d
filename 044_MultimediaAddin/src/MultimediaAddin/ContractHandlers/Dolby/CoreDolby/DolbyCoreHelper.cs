/*
 * Runs Dolby and audio operations out of process and reads their results back from the registry.
 * ExecAudioCmdlineAtomic looks up a command-line tool path in the local-machine hive and starts it
 * hidden through ProcessExec. The other methods each launch a 64-bit PowerShell that loads three
 * assemblies from the amd64 folder beside this assembly and calls one static entry point. They
 * wait for that child to exit and then read one or more values under Constants.LmsKeyBase in the
 * current-user hive. Nothing from the child's output is read, so the registry read must come after
 * the child's exit.
 */
using System;
using System.Management.Automation;

namespace MultimediaAddin.ContractHandlers.Dolby.CoreDolby
{
    public sealed class DolbyCoreHelper
    {
        /// <summary>
        /// Created on first access to Instance; Lazy's default mode makes that creation
        /// thread-safe, so concurrent callers share one helper.
        /// </summary>
        private static readonly Lazy<DolbyCoreHelper> lazy =new Lazy<DolbyCoreHelper>(()=>{return new DolbyCoreHelper();});

        public static DolbyCoreHelper Instance
        {
            get
            {
                // A failure while creating the helper is logged and turned into null, so callers
                // get null instead of an exception.
                try
                {
                    return lazy.Value;
                }
                catch
                {
                    Evritra.VantageService.Utilities.LogUtil.Logger.Error("DolbyCoreHelper  GetInstance null");
                    return null;
                }
            }
        }

        private DolbyCoreHelper()
        {
        }

        /// <summary>
        /// Returns the tool's exit code when wait is true and 0 when it is false. It returns -1
        /// when the CmdUtil value is absent or the process fails to start. On a 64-bit OS the
        /// 64-bit registry view is chosen, so a 32-bit process reads the same key a 64-bit one
        /// would instead of its redirected copy.
        /// </summary>
        public int ExecAudioCmdlineAtomic(string param, bool wait)
        {
            string exe = RegistryAccess.GetString(Microsoft.Win32.RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Default, Constants.AudioCmd, "CmdUtil");

            if (exe != null)
            {
                return ProcessExec.HiddenExecuteSync(exe, param, wait);
            }
            return -1;
        }

        public bool IsDolbyDS1Supported64()
        {
            bool support = false;
            using (PowerShell powerShellInstance = PowerShell.Create())
            {
                // Start-Process with -Wait blocks until the child PowerShell exits, which is why
                // the registry read below sees the child's result. The sysnative path lets a
                // 32-bit host reach the 64-bit PowerShell, so the amd64 assemblies can load.
                powerShellInstance.AddScript("start-process " + Environment.GetEnvironmentVariable("windir") + @"\sysnative\WindowsPowerShell\v1.0\powershell -arg ""& { [Reflection.Assembly]::LoadFile('" + DolbyRuntimeDefs.AssemblyDir + @"\amd64\Evritra.Multimedia.Native.Dispatch.dll'); [Reflection.Assembly]::LoadFile('" + DolbyRuntimeDefs.AssemblyDir + @"\amd64\Evritra.Multimedia.Core.dll'); [Reflection.Assembly]::LoadFile('" + DolbyRuntimeDefs.AssemblyDir + @"\amd64\Evritra.Multimedia.ConsoleDispatch.dll'); [Evritra.Multimedia.ConsoleDispatch.InternalEntry]::CheckDS164(); }"" -windowstyle hidden -wait");
                powerShellInstance.Invoke();//this will trigger powershell stops running script until exit

                int value = RegistryAccess.GetInt(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Default, Constants.LmsKeyBase, "DolbyDS164Support");
                // Only a stored value of 1 counts as supported; a missing value reads as -1 and
                // gives false.
                if (value == 1)
                {
                    support = true;
                }
            }
            return support;
        }

        /// <summary>
        /// After CheckRealtekAndConexantSupport64 has run in the child, each out parameter is set
        /// true only when its own registry value is exactly 1.
        /// </summary>
        public void IsRealtekAndConexantSupported64(ref bool realtek, ref bool conexant)
        {
            using (PowerShell powerShellInstance = PowerShell.Create())
            {
                powerShellInstance.AddScript("start-process " + Environment.GetEnvironmentVariable("windir") + @"\sysnative\WindowsPowerShell\v1.0\powershell -arg ""& { [Reflection.Assembly]::LoadFile('" + DolbyRuntimeDefs.AssemblyDir + @"\amd64\Evritra.Multimedia.Native.Dispatch.dll'); [Reflection.Assembly]::LoadFile('" + DolbyRuntimeDefs.AssemblyDir + @"\amd64\Evritra.Multimedia.Core.dll'); [Reflection.Assembly]::LoadFile('" + DolbyRuntimeDefs.AssemblyDir + @"\amd64\Evritra.Multimedia.ConsoleDispatch.dll'); [Evritra.Multimedia.ConsoleDispatch.InternalEntry]::CheckRealtekAndConexantSupport64(); }"" -windowstyle hidden -wait");
                powerShellInstance.Invoke();

                int realtk = RegistryAccess.GetInt(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Default, Constants.LmsKeyBase, "Dolby64Realtek");
                realtek = realtk == 1;

                int conexan = RegistryAccess.GetInt(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Default, Constants.LmsKeyBase, "Dolby64Conexant");
                conexant = conexan == 1;
            }
        }

        /// <summary>
        /// Returns the raw Dolby64Pcee3sMode value, or -1 when it is missing or not stored as a
        /// 32-bit integer.
        /// </summary>
        public int GetPcee3sCurrentMode64()
        {
            using (PowerShell powerShellInstance = PowerShell.Create())
            {
                powerShellInstance.AddScript("start-process " + Environment.GetEnvironmentVariable("windir") + @"\sysnative\WindowsPowerShell\v1.0\powershell -arg ""& { [Reflection.Assembly]::LoadFile('" + DolbyRuntimeDefs.AssemblyDir + @"\amd64\Evritra.Multimedia.Native.Dispatch.dll'); [Reflection.Assembly]::LoadFile('" + DolbyRuntimeDefs.AssemblyDir + @"\amd64\Evritra.Multimedia.Core.dll'); [Reflection.Assembly]::LoadFile('" + DolbyRuntimeDefs.AssemblyDir + @"\amd64\Evritra.Multimedia.ConsoleDispatch.dll'); [Evritra.Multimedia.ConsoleDispatch.InternalEntry]::GetPcee3sMode64(); }"" -windowstyle hidden -wait");
                powerShellInstance.Invoke();

                int pcee3sMode64 = RegistryAccess.GetInt(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Default, Constants.LmsKeyBase, "Dolby64Pcee3sMode");
                return pcee3sMode64;
            }
        }

        /// <summary>
        /// Differs from GetPcee3sCurrentMode64 only in the child entry point it calls; both read
        /// the same Dolby64Pcee3sMode value.
        /// </summary>
        public int GetPcee3sCurrentModeApartment64()
        {
            using (PowerShell powerShellInstance = PowerShell.Create())
            {
                powerShellInstance.AddScript("start-process " + Environment.GetEnvironmentVariable("windir") + @"\sysnative\WindowsPowerShell\v1.0\powershell -arg ""& { [Reflection.Assembly]::LoadFile('" + DolbyRuntimeDefs.AssemblyDir + @"\amd64\Evritra.Multimedia.Native.Dispatch.dll'); [Reflection.Assembly]::LoadFile('" + DolbyRuntimeDefs.AssemblyDir + @"\amd64\Evritra.Multimedia.Core.dll'); [Reflection.Assembly]::LoadFile('" + DolbyRuntimeDefs.AssemblyDir + @"\amd64\Evritra.Multimedia.ConsoleDispatch.dll'); [Evritra.Multimedia.ConsoleDispatch.InternalEntry]::GetPcee3sModeApartment64(); }"" -windowstyle hidden -wait");
                powerShellInstance.Invoke();

                int pcee3sMode64 = RegistryAccess.GetInt(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Default, Constants.LmsKeyBase, "Dolby64Pcee3sMode");
                return pcee3sMode64;
            }
        }

        /// <summary>
        /// The mode is spliced into the script as decimal text, so mode 3 becomes
        /// SetPcee3sMode64(3). The return is whatever Dolby64Pcee3sMode holds after the child
        /// exits, not the requested mode, so a caller can compare the two.
        /// </summary>
        public int SetPcee3sCurrentMode64(int mode)
        {
            using (PowerShell powerShellInstance = PowerShell.Create())
            {
                powerShellInstance.AddScript("start-process " + Environment.GetEnvironmentVariable("windir") + @"\sysnative\WindowsPowerShell\v1.0\powershell -arg ""& { [Reflection.Assembly]::LoadFile('" + DolbyRuntimeDefs.AssemblyDir + @"\amd64\Evritra.Multimedia.Native.Dispatch.dll'); [Reflection.Assembly]::LoadFile('" + DolbyRuntimeDefs.AssemblyDir + @"\amd64\Evritra.Multimedia.Core.dll'); [Reflection.Assembly]::LoadFile('" + DolbyRuntimeDefs.AssemblyDir + @"\amd64\Evritra.Multimedia.ConsoleDispatch.dll'); [Evritra.Multimedia.ConsoleDispatch.InternalEntry]::SetPcee3sMode64(" + mode.ToString() + "); }" + @""" -windowstyle hidden -wait");
                powerShellInstance.Invoke();

                int pcee3sMode64 = RegistryAccess.GetInt(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Default, Constants.LmsKeyBase, "Dolby64Pcee3sMode");
                return pcee3sMode64;
            }
        }

        /// <summary>
        /// Follows the same flow as SetPcee3sCurrentMode64 but calls the apartment entry point, and
        /// returns the same registry value read back afterwards.
        /// </summary>
        public int SetPcee3sCurrentModeApartment64(int mode)
        {
            using (PowerShell powerShellInstance = PowerShell.Create())
            {
                powerShellInstance.AddScript("start-process " + Environment.GetEnvironmentVariable("windir") + @"\sysnative\WindowsPowerShell\v1.0\powershell -arg ""& { [Reflection.Assembly]::LoadFile('" + DolbyRuntimeDefs.AssemblyDir + @"\amd64\Evritra.Multimedia.Native.Dispatch.dll'); [Reflection.Assembly]::LoadFile('" + DolbyRuntimeDefs.AssemblyDir + @"\amd64\Evritra.Multimedia.Core.dll'); [Reflection.Assembly]::LoadFile('" + DolbyRuntimeDefs.AssemblyDir + @"\amd64\Evritra.Multimedia.ConsoleDispatch.dll'); [Evritra.Multimedia.ConsoleDispatch.InternalEntry]::SetPcee3sModeApartment64(" + mode.ToString() + "); }" + @""" -windowstyle hidden -wait");
                powerShellInstance.Invoke();

                int pcee3sMode64 = RegistryAccess.GetInt(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Default, Constants.LmsKeyBase, "Dolby64Pcee3sMode");
                return pcee3sMode64;
            }
        }
    }
}
