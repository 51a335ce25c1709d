/*
 * Starts the add-in host from five arguments: endpoint, add-in path, event name, mutex name and
 * idle timeout. A worker thread opens the named global mutex and event, checks the parent process,
 * starts the RPC server and loads the add-in. It then blocks on the mutex, and when that wait ends
 * or an open fails it stops the server and kills the process. The main thread only sits in a
 * message wait. Unhandled exceptions are sent through telemetry with an RSA-encrypted stack trace,
 * then the process is killed unless CvHelper.IsInternalHost returns true.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;
using GarneVel.AddinHost;
using GarneVel.Utilities.CVHelper;
using GenericMessagingAddin.Utilities;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.CryptographyUtil;
using Evritra.VantageService.Utilities.ExceptionUtil;
using Evritra.VantageService.Utilities.TelemetryClient;
using Microsoft.Win32;
using Vanara.PInvoke;

namespace GarneVel.AddinHost
{
    internal static class Program
    {
        /// <summary>
        /// Public key used only to encrypt stack traces before they are sent; reading them needs
        /// the matching private key.
        /// </summary>
        private const string StackTracePublicKey = "<RSAKeyValue>\r\n  <Exponent>AQAB</Exponent>\r\n  <Modulus>sF2mGWvEgu4eTDi0Aj8XdJceJnSuKN2XiU7qwx2Pvq2nzCi4leNFKqJWv4l5KVjKSPvbBjFA4BgdOpzSRmPdvQAGuDL5uLw53vKpBo7rLs82ObFcb5F+LZZ3ZIaDsjDFcE7med+Hdd/a7yJ0STrpEMxEeFmnZs81hF5meTFHlV0bZmcMb7SCHONZT7VqACR4AerIt+iWnTkksWz43odBcvU1lUfsAzWrHQJLH5MhBka2YSvy9QGb/SilgZZDFxLgYaHvEyk4oQ3pGKDCYiRKEjVby19C6TSBNyGequK5n32PZuMyvfggTwC0QKmmqgy6sCr0WHhWiUy+HrcJF6pRchIcAmpMmsWc4SzB6h2NvvErTUNX00Ej+AvJYYD8wMp074+pJ/BszQ6E7LtVtLDCW8lHXL2dLSgLgYpwZ1CIb3vjeVSq/HuU2Q4SoKjEyBQ4zZo8mA1k5E9KzfXgYZk7wKkkgGiizvNQIGuz1lNsKPAyEezqbLCZBOufnVE1AeqV</Modulus>\r\n</RSAKeyValue>";
        /// <summary>
        /// Filled by the worker thread and read by the unhandled-exception handler, which sends
        /// empty strings if it runs first.
        /// </summary>
        private static string _productionName = string.Empty;
        private static string _productionVersion = string.Empty;

        /// <summary>
        /// Runs before Main, so the load index starts before anything else loads and its resolve
        /// handler is registered ahead of the one LoadAddin adds.
        /// </summary>
        static Program()
        {
            AssemblyLocator.Init();
            TelemetryLogger = new TelemetryLogger("GarneVelAddinHost", GetVantageSvcVersion(), "TELEMETRY_APP_ID_PLACEHOLDER");
        }

        private static TelemetryLogger TelemetryLogger { get; }

        static void Main(string[] args)
        {
            // Fewer than five arguments exits without logging, since logging is set up only later
            // from the endpoint.
            if (args.Length < 5)
            {
                return;
            }
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            
            new Thread(() =>
            {
                var endpoint = args[0];
                var addinPath = args[1];
                var eventname = args[2];
                var rpcMutex = args[3];
                var idleTimeout = args[4];
                RpcServer rpcServer = null;
                GCHandle? gcSessionHandle = null;
                try
                {
                    // Only Synchronize rights on the mutex and Modify on the event are asked for,
                    // enough to wait on one and set the other. A missing name throws
                    // WaitHandleCannotBeOpenedException.
                    using (var serviceMutex = Mutex.OpenExisting("Global\\" + rpcMutex, MutexRights.Synchronize))
                    using (var notifyEvent = EventWaitHandle.OpenExisting("Global\\VantageAddin" + eventname, EventWaitHandleRights.Modify))
                    {
                        if (serviceMutex != null)
                        {
                            // Tries to take the mutex without blocking; the result is ignored.
                            serviceMutex.WaitOne(0);
                        }
                        _productionName = endpoint;
                        _productionVersion = GetProductionVersion(addinPath);
                        LogUtil.Logger.Setup(endpoint);
                        LogUtil.Logger.Trace($"Commandline: {endpoint}, {addinPath}, {eventname}, {rpcMutex} {idleTimeout}");

                        CvHelper.SetBypassCv(CvHelper.ShouldBypassCv());
                        if (!Process.GetCurrentProcess().IsParentProcessTrusted())
                        {
                            LogUtil.Logger.Trace("Parent process is not trusted, AddinHost will exit right now.");
                            // The notify event is set on this exit path too, not only after the
                            // server starts.
                            notifyEvent?.Set();
                            return;
                        }

                        var trustPid = Process.GetCurrentProcess().ParentProcessId();
                        // The server starts before the add-in loads, and
                        // MessageDispatcher.HandleRequest holds incoming requests on its activate
                        // event until Activate runs below.
                        rpcServer = new RpcServer(eventname);
                        MessageDispatcher.TrustPid = trustPid;
                        rpcServer.Start(MessageDispatcher.HandleRequest);
                        notifyEvent?.Set();

                        // A non-numeric timeout makes int.Parse throw FormatException, which
                        // neither catch below handles.
                        Evritra.VantageService.Utilities.Addin.IdleTimer.Init(int.Parse(idleTimeout));

                        AddinInstance.Instance.LoadAddin(addinPath);
                        MessageDispatcher.Activate();

                        LogUtil.Logger.Info($"rpc server running, endpoint: {eventname}");
                        // Pins the server object so it stays reachable while this thread waits on
                        // the mutex.
                        gcSessionHandle = GCHandle.Alloc(rpcServer);
                        if (serviceMutex != null)
                        {
                            // Blocks until the mutex can be acquired. If the owning process ends
                            // without releasing it, the AbandonedMutexException is caught below.
                            serviceMutex.WaitOne();
                        }
                    }
                }
                catch (AbandonedMutexException ex)
                {
                    LogUtil.Logger.Fatal("Service process exited: " + ex.Message);
                }
                catch (WaitHandleCannotBeOpenedException ex)
                {
                    LogUtil.Logger.Fatal("Service process exited: " + ex.Message);
                }
                // Gives Stop at most 3000 ms, then kills the process whether or not Stop finished.
                System.Threading.Tasks.Task
                    .Run(() => rpcServer?.Stop())
                    .Wait(3000);
                GC.KeepAlive(gcSessionHandle);
                gcSessionHandle?.Free();
                Process.GetCurrentProcess().Kill();
            })
            { Name = "Main Worker Thread" }.Start();

            // Blocks the main thread in a message wait so Main does not return while the worker
            // runs.
            User32.GetMessage(out _, HWND.HWND_TOPMOST, 0, 0);
        }

        private static string GetProductionVersion(string path)
        {
            try
            {
                var versonPatten = @"\\(?<version>\d+.\d+.\d+.\d+)\\";
                MatchCollection matchCollection = Regex.Matches(path, versonPatten);
                if (matchCollection.Count > 0)
                {
                    var groups = matchCollection[0].Groups;
                    if (groups.Count > 0)
                    {
                        return groups["version"].Value;
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn("Get addin version error: " + e.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// Blocks on the telemetry task's Result and activates uploading only when the event is
        /// accepted. A non-Exception object skips telemetry but still reaches the kill check.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception ex && TelemetryLogger.LogEvent(
                    "UnhandledException",
                    new
                    {
                        ExceptionType = ex.GetType().FullName,
                        ExceptionMessage = ex.GetTranslatedExceptionMessage(),
                        ExceptionStacktrace = RsaHelper.Encrypt(ex.GetStackTrace(), StackTracePublicKey),
                        ServiceName = _productionName,
                        ServiceVersion = _productionVersion,
                    }).Result)
            {
                TelemetryLogger?.ActivateUploading();
            }

            if (!CvHelper.IsInternalHost())
            {
                Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// Uses this executable's file version when the file carries an Authenticode signature.
        /// CreateFromSignedFile throws for an unsigned file, which falls back first to a folder
        /// name holding a four-part version and then to an uninstall entry's DisplayVersion in the
        /// 32-bit registry view.
        /// </summary>
        private static string GetVantageSvcVersion()
        {
            var versionNumber = string.Empty;
            var path = typeof(Program).Assembly.Location;
            try
            {
                using (var myCert = X509Certificate.CreateFromSignedFile(path))
                {
                    return FileVersionInfo.GetVersionInfo(path).FileVersion;
                }
            }
            catch (Exception)
            {
                try
                {
                    var fi = new FileInfo(path);
                    // IsMatch accepts any folder name that contains a four-part version, and the
                    // whole name is returned.
                    if (fi.Directory?.Name != null && Regex.IsMatch(fi.Directory.Name, @"\d+\.\d+\.\d+\.\d+"))
                    {
                        return fi.Directory?.Name;
                    }

                    using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (var key = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\VantageSRV_is1"))
                    {
                        // A missing key makes the null-conditional chain yield null rather than an
                        // empty string, while a key without the value gives an empty string.
                        versionNumber = key?.GetValue("DisplayVersion", string.Empty).ToString();
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Logger.Info()?.Invoke($"Exception while GetVantageSvcVersion. Msg: {ex.Message}");
                }
            }

            return versionNumber;
        }
    }
}
