/*
 * Starts a server executable as a child process, either elevated through the shell "runas" verb or
 * directly without the shell. It first hands the executable path to FileSecurityUtils, and a
 * SecurityException from that check is reported as an unsigned file. The three arguments are a
 * mode flag, the executable path and Base64-encoded server arguments. The launcher's parent
 * process ID is added to those arguments. The exit code is the new process ID on success and a
 * negative value on any failure.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security;
using Evritra.LdeApi.Core.Utils;
using Evritra.VantageService.Utilities;

namespace Evritra.LdeApi.Launcher
{
    public class LdeApiLauncher
    {
        private const int _numberOfArguments = 3;

        private static void ValidateLdeApiServer(string ldeApiServerPath)
        {
            var fileSecurityUtils = new FileSecurityUtils(null);
            fileSecurityUtils.ThrowIfNotSignedByEvritra(ldeApiServerPath);
        }

        public static int Main(string[] args)
        {
            try
            {
                LogUtil.Logger.Info("LdeApi.Launcher ags: " + string.Join(",", args));

                if (args.Length != _numberOfArguments)
                {
                    throw new ArgumentException($"{nameof(args)} must have exactly {_numberOfArguments} arguments!");
                }

                // Any first argument other than exactly "-a" selects a non-elevated start.
                var launchElevated = args[0] == "-a";
                var ldeApiServerPath = args[1];
                ValidateLdeApiServer(ldeApiServerPath);

                var ldeApiServerArgs = args[2].FromBase64String();
                // The parent PID goes last, so a decoded "--port 5000" with parent 4321 becomes
                // "--port 5000 4321".
                var ldeApiLauncherPid = ProcessUtils.GetParentProcessPID();
                ldeApiServerArgs = $"{ldeApiServerArgs} {ldeApiLauncherPid}";

                LogUtil.Logger.Info("Will call LdeApi.Server with the following args: " + ldeApiServerArgs);

                LogUtil.Logger.Info($"Launching {Path.GetFileName(ldeApiServerPath)} " + (launchElevated ? "elevated" : "de-elevated"));
                // The runas verb only works with UseShellExecute true; otherwise Verb is null and
                // the process is created directly.
                var ldeapiServerProcess = Process.Start(new ProcessStartInfo(ldeApiServerPath, ldeApiServerArgs)
                {
                    Verb = launchElevated ? "runas" : null,
                    UseShellExecute = launchElevated
                });

                if (ldeapiServerProcess == null)
                {
                    throw new Exception("Process.Start returned null");
                }

                LogUtil.Logger.Info($"Successfully launched! PID: {ldeapiServerProcess.Id}");
                return ldeapiServerProcess.Id;
            }
            catch (Win32Exception e) when (e.NativeErrorCode == 1223)
            {
                // Win32 error 1223 is the user cancelling the UAC prompt, returned negated.
                LogUtil.Logger.Error("UAC denied! Message: " + e.Message);
                return -1223;
            }
            catch (SecurityException e)
            {
                LogUtil.Logger.Error("File not signed! Message: " + e.Message);
                return -2;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Message: " + e.Message);
                // Negating the absolute HResult keeps every failure code negative, apart from any
                // PID.
                return -Math.Abs(e.HResult);
            }
            finally
            {
                LogUtil.Logger.Info("LdeApi.Launcher is going down!");
            }
        }
    }
}
