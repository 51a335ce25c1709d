/*
 * Entry point that starts logging, sets the certificate-pinning flag, then builds the application
 * and passes it with the arguments to Run.
 */
namespace GarneVel
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Threading;
    using Evritra.VantageService.Utilities.LogUtil;

    public class Program : VantageProgram
    {
        /// <summary>
        /// WPF needs its UI thread in a single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            Setup();

            App app = new App();

            Run(args, app);
        }

        private static void Setup()
        {
            // Logging starts on a pool thread, so Main does not wait for it.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Logger.Setup("GarneVel");
                // Always follows Setup on that thread.
                Logger.Info("ShellPerformanceLog: AppLaunch");
            });

            AppConfiguration.Instance.DisableCertPinSupported = false;
        }
    }
}
