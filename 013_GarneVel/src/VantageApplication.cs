/*
 * WPF application class. On startup it initializes the theme on the calling thread and then, on a
 * pool thread, initializes micro front ends and metrics delivery and sends an app-launch event.
 * When pinning is supported, it also sends a PinToTaskbar status event. The constructor hooks exit
 * handling, which marks IsShuttingDown and stops audio monitoring, and logging of unhandled
 * exceptions. Activations that arrive later go to StartupHelper.HandleOnActivated.
 */
using Features.Metrics.Helper;
using GarneVel.Features.Metrics;
using GarneVel.Features.Metrics.Services;
using GarneVel.InjectionObject;
using GarneVel.Utilities;
using Evritra.VantageService.Utilities;
using System;
using System.Threading;
using System.Windows;

using MetricEventCreator = GarneVel.Features.Metrics.MetricEventCreator;
namespace GarneVel
{
    public class VantageApplication : Application
    {
        public static bool IsShuttingDown { get; private set; }

        public VantageApplication()
        {
            // Hooked in the constructor, so both handlers exist before Run starts.
            Exit += VantageApplication_Exit;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        /// <summary>
        /// This method is invoked by RPC to active vantage app. 
        /// </summary>
        public async void Activate(VantageActivationArgs args)
        {
            // Activate is async void, so VantageProgram.OnActivated gets control back at the first
            // await, and no exception from HandleOnActivated reaches its try/catch.
            await Utilities.StartupHelper.HandleOnActivated(args);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            //initialize theme mode
            ThemeManager.Instance.Initialize();

            // Only theme setup stays on the startup thread; metrics setup and the taskbar query
            // run on the pool, so they do not delay the first window. The async lambda here is
            // async void, so its exceptions are not observed by OnStartup.
            ThreadPool.QueueUserWorkItem(async _ =>
            {
                MicroFrontEndsHelper.GetInstance().Initialize();

                //start metric delivery service
                MetricsDeliveryService.Instance.Init();
                var appLaunchEvent = MetricEventCreator.AppLaunchMetricsCreator.CreateAppLaunchEvent();
                //invoke launch event
                appLaunchEvent.SendWithShell();

                //Is it pinned into Taskbar?
                if (AppConfiguration.Instance.PinToTaskbarSupported)
                {
                    // The awaited result maps to "Pinned" or "NotPin" in the feature-status event.
                    var isPinned = await TaskbarManagerHelper.IsVantageAlreadyPinnedAsync();
                    var isPinnedMetricEvent = MetricEventCreator.FeatureStatusMetricsCreator.CreateFeatureStatusEvent("PinToTaskbar", isPinned ? "Pinned" : "NotPin");
                    isPinnedMetricEvent.SendWithShell();
                }
            });
        }

        private void VantageApplication_Exit(object sender, ExitEventArgs e)
        {
            try
            {
                // Set before StopMonitor so the flag is already true if that call throws; such an
                // exception is logged as a warning.
                IsShuttingDown = true;
                VantageAPI.Instance.AudioClient.StopMonitor();
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn(ex.Message);
            }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject can be a non-Exception object, and in that case nothing is logged.
            var ex = e.ExceptionObject as Exception;

            if (ex != null)
            {
                LogUtil.Logger.Error($"CurrentDomain_UnhandledException: " +
                                     $"ErrMsg: {ex.Message}, ExceptionType:{ex.GetType().FullName}, " +
                                     $"InnerErrMsg: {ex.InnerException?.Message}, InnerExceptionType: {ex.InnerException?.GetType()?.FullName}");
            }
        }
    }
}
