/*
 * Routes app activations to the right page of the main window and runs the one-time startup steps
 * around them. HandleOnActivated checks applicability and high-priority apps before passing launch
 * or protocol activations on, then restores the window. NavigateToHomePage keeps a single client
 * running, asks the CtaTagDetector consent once, sends the shell-ready metric once and then
 * navigates. The static constructor makes OnNavigatePage the DependencyAgent.NavigatePage handler,
 * so dependency flows reach the install pages through it. Page changes are posted through
 * VantageUiDispatcher and do nothing unless Application.Current.MainWindow is a VantageMainWindow.
 */
using GarneVel.Applicable;
using GarneVel.Dependency;
using Features.Metrics.Helper;
using GarneVel.Features.Metrics.MetricEventCreator;
using Evritra.VantageService.Utilities.LogUtil;
using GarneVel.Protocol.Launch;
using GarneVel.Protocol.Protocol;
using Evritra.VantageService.Utilities.WinRTHelper;
using GarneVel.Views;
using GarneVel.Views.Dialog;
using System;
using System.Threading.Tasks;
using System.Windows;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.System.Profile;
using static GarneVel.Dependency.DependencyAgent;
using static GarneVel.Applicable.MultiClientCoExistDetector;

namespace GarneVel.Utilities
{
    public static class StartupHelper
    {
        private static readonly ProtocolManager ProtocolManager;
        /// <summary>
        /// Cleared only when the consent dialog is actually shown. If the CTA tag is off, it stays
        /// true, and a later call with the tag on still shows the dialog once.
        /// </summary>
        private static bool _firstLaunch = true;
        /// <summary>
        /// Makes the shell-ready metric go out at most once per process.
        /// </summary>
        private static bool _shellReadyEventSent = false;
        /// <summary>
        /// Runs before the first use of any static member, so DependencyAgent.NavigatePage is set
        /// only once this class has been touched.
        /// </summary>
        static StartupHelper()
        {
            DependencyAgent.NavigatePage = OnNavigatePage;
            ProtocolManager = ProtocolManager.GetInstance();
        }

        public static async Task HandleOnActivated(VantageActivationArgs args)
        {
            LogUtil.Logger.Info($"HandleOnActivated: {args.Arguments}");

            if (!await AppConfiguration.Instance.AppApplicableDetector.IsApplicableAsync())
            {
                NavigateToNotApplicablePage();
                return;
            }

            // Item1 is the detection flag and Item2 the page arguments. The page is shown only
            // when both are set, and activation goes on past it only when Continue is true.
            var highPriorityAppStatus = CheckHighPriorityApp();
            if (highPriorityAppStatus.Item1 && highPriorityAppStatus.Item2 != null)
            {
                NavigateToHighPriorityAppInstalledPage(highPriorityAppStatus.Item2);
                if (highPriorityAppStatus.Item2?.Continue != true)
                {
                    return;
                }
            }

            // Other kinds are only logged; the window is still activated below.
            switch (args.Kind)
            {
                case ActivationKind.Launch:
                    await LaunchManager.HandleLaunchAsync(args);
                    break;

                case ActivationKind.Protocol:
                    await ProtocolManager.HandleProtocolAsync(args);
                    break;

                default:
                    LogUtil.Logger.Info($"HandleOnActivated: Invalid launch Kind: {args.Kind}");
                    break;
            }

            //start mimimized
            if (args != null && args.Kind == ActivationKind.Protocol && args.Uri != null && args.Uri.ToString().Contains("launchMode=AutoLaunch") && RetailInfo.IsDemoModeEnabled)
            {
                LogUtil.Logger.Info("Protocal start vantage minmize!");
                // Minimized only for a protocol activation whose URI contains
                // launchMode=AutoLaunch while RetailInfo.IsDemoModeEnabled; every other activation
                // restores to Normal.
                ActivatedMainWindow(WindowState.Minimized);
            }
            else
            {
                ActivatedMainWindow();
            }
        }

        public static void NavigateToHomePage(string url)
        {
            //检测自己是不是singleton
            if (!MultiClientCoExistDetector.CheckSingleton(out var currentApp, out var detectedOtherApp))
            {
                LogUtil.Logger.Info("An existing instance was founded.");
                // CheckSingleton returned false, so another instance exists. The same AppId counts
                // as this app and startup goes on. A different AppId shows a message naming that
                // app and shuts this one down.
                if (currentApp.AppId == detectedOtherApp?.AppId)
                {
                    LogUtil.Logger.Info("Current app is running.");
                }
                else
                {
                    var tipText = string.Format(Resources.Resources.MultiClientCoExist_Msg, detectedOtherApp?.AppName);
                    var title = currentApp.AppName ?? currentApp.AppId;
                    VantageMessageBox.Show(tipText, title, MessageBoxButton.OK, MessageBoxImage.None);
                    Application.Current.Shutdown();
                    return;
                }
            }
            AppConfiguration.Instance.MainWindow?.Show();
            if(_firstLaunch && CtaTagDetector.IsCtaTagEnabled)
            {
                _firstLaunch = false;
                // Consent is true only when the Primary button closes the dialog.
                CtaTagDetector.UserAgreeInternet = ConsentDialogHelper.ShowCtaConsentDialog() == Views.Dialog.ContentDialogResult.Primary;                
            }
            if (!_shellReadyEventSent)
            {
                _shellReadyEventSent = true;
                SendShellReadyMetricEvent();
            }
            VantageUiDispatcher.Run(() =>
            {
                if (Application.Current.MainWindow is VantageMainWindow mainWindow)
                {
                    mainWindow.NavigateToHomePage(url);
                }
            });
        }

        public static void NavigateToInstallingPage(string url)
        {
            VantageUiDispatcher.Run(() =>
            {
                if (Application.Current.MainWindow is VantageMainWindow mainWindow)
                {
                    mainWindow.NavigateToInstallPage(url);
                }
            });
        }

        public static void NavigateToWebView2ExceptionPage(string parameter = null)
        {
            VantageUiDispatcher.Run(() =>
            {
                if (Application.Current.MainWindow is VantageMainWindow mainWindow)
                {
                    mainWindow.NavigateToWebView2ExceptionPage(parameter);
                }
            });
        }

        public static void NavigateToInstallRootCertPage(string url)
        {
            VantageUiDispatcher.Run(() =>
            {
                if (Application.Current.MainWindow is VantageMainWindow mainWindow)
                {
                    mainWindow.NavigateToInstallCertRootPage(url);
                }
            });
        }

        public static void NavigateToNotApplicablePage()
        {
            VantageUiDispatcher.Run(() =>
            {
                if (Application.Current.MainWindow is VantageMainWindow mainWindow)
                {
                    mainWindow.NavigateToNotApplicablePage();
                }
            });
        }

        public static void NavigateToHighPriorityAppInstalledPage(HighPriorityAppInstalledEventArgs args)
        {
            VantageUiDispatcher.Run(() =>
            {
                if (Application.Current.MainWindow is VantageMainWindow mainWindow)
                {
                    mainWindow.NavigateToHighPriorityAppInstalledPage(args);
                }
            });
        }

        /// <summary>
        /// The callback gets true only for Primary and is invoked inside the dispatched action
        /// after the dialog closes.
        /// </summary>
        public static void ShowConsentDialogForReportError(Action<bool> callback)
        {
            try
            {
                VantageUiDispatcher.RunAsync(() =>
                {
                    var userConsent = ConsentDialogHelper.ShowAskForReportErrorConsentDialog() == Views.Dialog.ContentDialogResult.Primary;
                    callback.Invoke(userConsent);
                });
            }
            catch (Exception e)
            {
                Logger.Info($"Exception while InstallationEvents_AskForReportError. Message: {e.Message}");
            }
        }

        /// <summary>
        /// Wraps the task as a WinRT IAsyncOperation&lt;bool&gt; for callers that expect the WinRT
        /// async type.
        /// </summary>
        public static IAsyncOperation<bool> AllowInstallingDependency(DependencyStatus status)
        {
            return TryAllowInstallingDependency(status).AsAsyncOperation();
        }

        private static void ActivatedMainWindow(WindowState state = WindowState.Normal)
        {
            VantageUiDispatcher.Run(() =>
            {
                if (Application.Current.MainWindow is VantageMainWindow mainWindow)
                {
                    mainWindow.RestoreMainWindow(state);
                }
            });
        }

        /// <summary>
        /// Runs on the thread pool so the hypothesis lookup and delivery do not block startup. A
        /// blank control key skips the event.
        /// </summary>
        private static void SendShellReadyMetricEvent()
        {
            Task.Run(() =>
            {
                var ctrlKey = HypothesisHelper.GetAppLaunchShellControlKey();
                if (string.IsNullOrWhiteSpace(ctrlKey))
                {
                    Logger.Info("Skip applaunchshell metric since hypothesis disables it");
                    return;
                }
                DeliveryHelper.SendWithGTA(AppLaunchMetricsCreator.CreateShellReadyEvent(ctrlKey));
            });
        }

        /// <summary>
        /// Prefixes match ignoring case, so /views/dependency/installdependencypage.xaml?x=1 still
        /// opens the installing page. Any other url, including null or empty, goes to
        /// NavigateToHomePage.
        /// </summary>
        private static void OnNavigatePage(string url)
        {
            if (!string.IsNullOrEmpty(url) && url.StartsWith("/Views/Dependency/InstallDependencyPage.xaml", StringComparison.OrdinalIgnoreCase))
            {
                AppConfiguration.Instance.MainWindow?.Show();
                NavigateToInstallingPage(url); return;
            }
            if (!string.IsNullOrEmpty(url) && url.StartsWith("/Views/Dependency/InstallRootCertPage.xaml", StringComparison.OrdinalIgnoreCase))
            {
                AppConfiguration.Instance.MainWindow?.Show();
                NavigateToInstallRootCertPage(url); return;
            }
            NavigateToHomePage(url);
        }

        /// <summary>
        /// Dispatcher.Invoke blocks until the dialog code finishes, so the completion source is
        /// already set when awaited. An exception from the dialog is stored in the task and
        /// rethrown to the awaiting caller. The result is true only for Primary.
        /// </summary>
        private static async Task<bool> TryAllowInstallingDependency(DependencyStatus status)
        {
            TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    // The view metric and the click metrics are queued to the thread pool so that
                    // sending them never holds up the dialog.
                    _ = System.Threading.ThreadPool.QueueUserWorkItem(_ => DeliveryHelper.SendWithShell(VantageShellMetricsCreator.CreateAllowInstallingDependencyItemViewMetrics(status.GetString())));

                    var result = ConsentDialogHelper.ShowInstallingDependencyConsentDialog(status);
                    if (result == ContentDialogResult.Primary)
                    {
                        _ = System.Threading.ThreadPool.QueueUserWorkItem(_ => DeliveryHelper.SendWithShell(VantageShellMetricsCreator.CreateAllowInstallingDependencyOkayFeatureClickMetrics()));
                    }
                    else
                    {
                        _ = System.Threading.ThreadPool.QueueUserWorkItem(_ => DeliveryHelper.SendWithShell(VantageShellMetricsCreator.CreateAllowInstallingDependencyNoThanksFeatureClickMetrics()));
                    }
                    taskCompletionSource.SetResult(result == ContentDialogResult.Primary);
                }
                catch(Exception ex)
                {
                    taskCompletionSource.SetException(ex);
                }
            });
            return await taskCompletionSource.Task;
        }
    }
}
