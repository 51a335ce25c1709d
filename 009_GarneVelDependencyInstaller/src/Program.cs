/*
 * Sets up logging and then handles the command-line arguments in order. Each known argument runs
 * its mapped handler, and unknown arguments are only logged. The process exit code is 0 when the
 * last handler run reported success and -3 otherwise.
 */
using System;
using System.Collections.Generic;
using Logger = Evritra.VantageService.Utilities.LogUtil.Logger;

namespace GarneVel.DependencyInstaller
{
    public static class Program
    {
        private const string InstallRootCertArg = "-InstallRootCert";

        /// <summary>
        /// Keys use the default case-sensitive ordinal comparer, so "-installrootcert" would not
        /// match.
        /// </summary>
        private static readonly Dictionary<string, Func<bool>> CommandMap = new Dictionary<string, Func<bool>>
        {
            { InstallRootCertArg, CertInstaller.InstallRootCert },
        };

        static void Main(string[] args)
        {
            bool result = false;
            try
            {
                Logger.Setup("GarneVel.DependencyInstaller");
                Logger.SetLevel(Logger.Level.Info);
                // With no arguments the loop does not run, result stays false and the exit code is
                // -3.
                if (args.Length < 1)
                {
                    Logger.Warn("DependencyInstaller no args");
                }

                // Process commands sequentially
                foreach (var arg in args)
                {
                    Logger.Trace(arg);

                    if (CommandMap.ContainsKey(arg))
                    {
                        // A false result stops all remaining arguments; unknown arguments leave
                        // result unchanged, so "-InstallRootCert foo" exits 0 while "foo" alone
                        // exits -3.
                        result = CommandMap[arg]();
                        if (result)
                        {
                            continue;
                        }
                        break;
                    }
                    
                    Logger.Warn("DependencyInstaller Unknown Param: " + arg);
                }
            }
            catch (Exception e)
            {
                Logger.Error("DependencyInstaller Exception: " + e.Message);
            }

            Environment.ExitCode = result ? 0 : -3;
        }
    }
}
