using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace AgentInstallerShim
{
    class Program
    {
        [DllImport("kernel32.dll")]
        public static extern bool FreeConsole();
        static int Main(string[] args)
        {
            FreeConsole();
            int Result = Int32.MinValue;

            try
            {
                if (args.Length >= 1)
                {
                    string MsiPath = (args[0] ?? string.Empty).Replace("\"", string.Empty);
                    
                    string FileName = Path.Combine(Environment.SystemDirectory, "msiexec.exe");
                    string Arguments = " /package \"" + MsiPath + "\" /quiet";
                    
                    Process Proc = new Process() { StartInfo = { FileName = FileName, Arguments = Arguments, UseShellExecute = false, CreateNoWindow = true} };
                    Proc.Start();
                    Proc.WaitForExit();
                    Result = Proc.ExitCode;
                }
            }
            catch (Exception)
            {
            }
            return Result;
        }
    }
}
