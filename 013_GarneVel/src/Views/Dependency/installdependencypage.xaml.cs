/*
 * Code-behind for a page shown while the program's dependencies (the service, the WebView2 runtime
 * and a root certificate) are installing, upgrading or have failed to install. NavigateTo picks
 * one of three layouts from substrings of its parameter. In the failed layout a timer polls
 * DependencyAgent every 15 seconds; once all three dependencies are ready it stops, notifies the
 * agent and navigates to the home page on the UI dispatcher. Progress strings reported by
 * DependencyAgent move the progress bar forward only. Buttons retry the install or open the setup
 * download in the browser, and every bound property raises PropertyChanged.
 */
using GarneVel.Config;
using GarneVel.Dependency;
using GarneVel.Features.Metrics.MetricEventCreator;
using GarneVel.InjectionObject;
using GarneVel.Resources;
using GarneVel.Utilities;
using Features.Metrics.Helper;
using Evritra.VantageService.Utilities;
using System.ComponentModel;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarneVel.Views.Dependency
{
    /// <summary>
    /// Interaction logic for InstallDependencyPage.xaml
    /// </summary>
    public partial class InstallDependencyPage : Page, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Created stopped; only the failed layout starts it, and the other layouts and a
        /// successful status check stop it.
        /// </summary>
        private readonly Timer _timer;
        private double _progressValue = 0.0;
        /// <summary>
        /// Defaults shown until NavigateTo sets the localized labels.
        /// </summary>
        private string _tryAgainText = "Try Again";
        private string _downloadText = "download";
        private string _msgText = string.Empty;
        private string _progressText = string.Empty;
        private bool _isDisposed;

        public InstallDependencyPage()
        {
            InitializeComponent();
            // Progress arrives as a string through DependencyAgent's event and is handled in
            // OnDependencyProgressReported.
            DependencyAgent.DependencyProgressReported += OnDependencyProgressReported;
            // Timeout.Infinite for both due time and period creates the timer without starting it.
            _timer = new Timer(CheckVantageSvcStatus, null, Timeout.Infinite, Timeout.Infinite);
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public string TryAgainText
        {
            // The getter upper-cases, but the setter compares the stored text, so a change in case
            // alone still raises PropertyChanged.
            get => _tryAgainText.ToUpperInvariant();
            set
            {
                if (_tryAgainText == value)
                {
                    return;
                }

                _tryAgainText = value;
                OnPropertyChanged(nameof(TryAgainText));
            }
        }

        public string DownloadText
        {
            get => _downloadText.ToUpperInvariant();
            set
            {
                if (_downloadText == value)
                {
                    return;
                }

                _downloadText = value;
                OnPropertyChanged(nameof(DownloadText));
            }
        }

        public string MsgText
        {
            get => _msgText;
            set
            {
                if (_msgText == value)
                {
                    return;
                }

                _msgText = value;
                OnPropertyChanged(nameof(MsgText));
            }
        }

        public double ProgressValue
        {
            get => _progressValue;
            set
            {
                // Exact comparison means only a real change notifies the binding.
                if (_progressValue == value)
                {
                    return;
                }

                _progressValue = value;
                OnPropertyChanged(nameof(ProgressValue));
            }
        }

        public string ProgressText
        {
            get => _progressText;
            set
            {
                if (_progressText == value)
                {
                    return;
                }

                _progressText = value;
                OnPropertyChanged(nameof(ProgressText));
            }
        }

        /// <summary>
        /// Parameter substrings are matched case-insensitively; "failed=true" wins over
        /// "upgrade=true" when both appear, and anything else means a fresh install.
        /// </summary>
        public async Task NavigateTo(string param)
        {
            if (param.Contains("failed=true", StringComparison.OrdinalIgnoreCase))
            {
                // Show dependency install failed ready UI
                this.pbGroup.Visibility = Visibility.Hidden;
                this.btnGroup.Visibility = Visibility.Visible;
                TryAgainText = GarneVel.Resources.Resources.InstallDependencyPage_TryAgainBtnTxt;
                DownloadText = GarneVel.Resources.Resources.InstallDependencyPage_DownLoadBtnTxt;
                this.tryAgainBtn.Visibility = Visibility.Visible;
                Keyboard.Focus(tryAgainBtn);
                string viewContext = "VantageServiceInstallFailedPage";
                var dependencyStatus = await DependencyAgent.IsDependencyReady();
                // The download button is offered only when the WebView2 runtime is ready;
                // otherwise the message and the metrics context switch to the runtime failure.
                if (!dependencyStatus.IsWebView2RuntimeReady)
                {
                    this.downloadBtn.Visibility = Visibility.Hidden;
                    MsgText = GarneVel.Resources.Resources.InstallDependencyPage_InstallWv2RuntimeFailedMsg;
                    viewContext = "WebView2RuntimeInstallFailedPage";
                }
                else
                {
                    this.downloadBtn.Visibility = Visibility.Visible;
                    MsgText = GarneVel.Resources.Resources.InstallDependencyPage_FailedMsg;
                }

                // The page-view metric is sent on a pool thread so it doesn't wait on the UI.
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    DeliveryHelper.SendWithShell(VantageShellMetricsCreator.CreateDependencyFailedPageViewMetrics(viewContext));
                });

                // auto-checking periodically
                _timer.Change(0, 15000);
            }
            else if (param.Contains("upgrade=true", StringComparison.OrdinalIgnoreCase))
            {
                // The upgrade layout shows the progress group but keeps the current progress value
                // and text.
                this._timer.Change(Timeout.Infinite, Timeout.Infinite);

                // Show upgrade in pregress UI
                this.pbGroup.Visibility = Visibility.Visible;
                this.btnGroup.Visibility = Visibility.Hidden;
                MsgText = GarneVel.Resources.Resources.InstallDependencyPage_UpgradeMsg;
            }
            else
            {
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
                // Resetting to 0 lets the forward-only progress handler accept new values from the
                // start; the install message gets the product name in place of the literal
                // "GarneVel".
                ProgressValue = 0.0;
                ProgressText = $"0%";
                this.pbGroup.Visibility = Visibility.Visible;
                this.btnGroup.Visibility = Visibility.Hidden;
                MsgText = GarneVel.Resources.Resources.InstallDependencyPage_InstallMsg.Replace("GarneVel", AppIdentify.GetProductName());
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Guarded by _isDisposed, so repeated calls do nothing; only the timer is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                _timer.Dispose();
            }

            _isDisposed = true;
        }

        /// <summary>
        /// Runs on the thread pool: picks the metric context from the WebView2 status, sends the
        /// click metric, then forces a manual install with skipAllowInstall false.
        /// </summary>
        private void OnManualInstallDependencies(object sender, RoutedEventArgs e)
        {
            Task.Run(async () =>
            {
                string context = "DependencyFailedPage.TryAgain";
                var dependencyStatus = await DependencyAgent.IsDependencyReady();
                if (!dependencyStatus.IsWebView2RuntimeReady)
                {
                    context = "DependencyFailedPage.WebView2RuntimeTryAgain";
                }

                DeliveryHelper.SendWithShell(VantageShellMetricsCreator.CreateDependencyTryAgainFeatureClickMetrics(context));

                await DependencyAgent.ForceManualInstallDependencies(skipAllowInstall: false).AsAsyncAction();
            });
        }

        private void OnDownloadDependencies(object sender, RoutedEventArgs e)
        {
            // Any of the three ARM64 architecture values selects the ARM installer; every other
            // value gets the default installer.
            var isArm = VantageAPI.Instance.Shell.CpuArchitecture == ProcessorArchitecture.ARM64
                || VantageAPI.Instance.Shell.CpuArchitecture == ProcessorArchitecture.ARM64_X86
                || VantageAPI.Instance.Shell.CpuArchitecture == ProcessorArchitecture.ARM64_AMD64;
            LogUtil.Logger.Info($"{nameof(OnDownloadDependencies)}: {nameof(isArm)} : {isArm}");
            // UseShellExecute true makes the shell open the address in the default browser instead
            // of starting it as an executable.
            Process.Start(new ProcessStartInfo
            {
                FileName = isArm
                    ? @"https://filedownload.example/enm/vantage30/service/arm/GarneVelServiceSetup.exe"
                    : @"https://filedownload.example/enm/vantage30/service/GarneVelServiceSetup.exe",
                UseShellExecute = true
            });

            DependencyAgent.NotifyDependenciesDownloadClicked();
        }

        private void OnDependencyProgressReported(object sender, string e)
        {
            // The event text must be an integer percentage.
            int progress = int.Parse(e);
            // Forward-only: after 40, a report of 35 is ignored and 55 moves the bar to 55 with
            // the text "55%".
            if (progress > ProgressValue)
            {
                // UI pregress transition: P1 -> P2
                ProgressValue = progress;
                ProgressText = $"{progress}%";
            }            
        }

        /// <summary>
        /// Timer callback on a pool thread; the page leaves only when the service, the WebView2
        /// runtime and the root certificate are all ready.
        /// </summary>
        private async void CheckVantageSvcStatus(object state)
        {
            var dependencyStatus = await DependencyAgent.IsDependencyReady();
            if (dependencyStatus.IsVantageSvcReady && dependencyStatus.IsWebView2RuntimeReady && dependencyStatus.IsRootCertReady)
            {
                // stop to recious
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
                DependencyAgent.NotifyDeployAssistExitAsync();
                // Dismissing dialogs and navigating are handed to the UI dispatcher because this
                // code runs off the UI thread.
                VantageUiDispatcher.Run(() =>
                {
                    ConsentDialogHelper.DismissAllConsentDialogs();
                    StartupHelper.NavigateToHomePage(ConfigAgent.RouteRoot);
                });
            }
        }
    }
}
