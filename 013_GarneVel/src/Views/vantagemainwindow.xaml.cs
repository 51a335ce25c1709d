/*
 * Base main window that routes the app between its pages, manages its lifetime and trims memory
 * use. Navigation methods create the install, certificate, WebView2 error and home pages on first
 * use, keep them for reuse and show them through the virtual OnNavigate. A hook on the window's
 * message loop, together with the state, activation and deactivation events, frees memory and
 * re-applies the theme, while a background thread frees memory every 30 seconds. Closing may first
 * offer the pin-to-taskbar promotion, then hides the window, sends exit metrics when they are
 * enabled and ends the process after three seconds.
 */
using Features.Metrics.Helper;
using GarneVel.Applicable;
using GarneVel.Features.Metrics.MetricEventCreator;
using GarneVel.Features.Metrics.Services;
using GarneVel.InjectionObject;
using GarneVel.Utilities;
using GarneVel.Views.Dependency;
using GarneVel.Views.Dialog;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.EventHub;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace GarneVel.Views;

public partial class VantageMainWindow : Window
{
    /// <summary>
    /// Milliseconds the window has been active, summed over each activation and deactivation; the
    /// exit metrics in the Closing handler read it.
    /// </summary>
    public double AdjustedDurationtime;
    private DateTime _startTime = DateTime.Now;
    /// <summary>
    /// Time of the latest activation in Unix milliseconds; it starts at construction, so a
    /// deactivation with no earlier Activated event counts from then.
    /// </summary>
    private long _lastActivetime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
    /// <summary>
    /// The lParam value of the monitor power command that means the display is turning off.
    /// </summary>
    private const int MonitorShutOff = 2;
    /// <summary>
    /// Win32 codes matched in WndProc: WM_SYSCOMMAND with SC_MONITORPOWER, and WM_SETTINGCHANGE
    /// below.
    /// </summary>
    private const int WmSysCommand = 0x0112;
    private const int ScMonitorPower = 0xF170;
    private const int WmSettingChange = 0x001A;
    /// <summary>
    /// Pages created on their first navigation and reused afterwards.
    /// </summary>
    private InstallDependencyPage _installDependencyPage;
    private WebView2ExceptionPage _webView2RuntimeExceptionPage;
    private InstallRootCertPage _installCertRootPage;
    private Thread _memoryUsageMonitorThread;
    private Stopwatch _stopwatch = new();

    public VantageMainWindow()
    {
        // Starts the periodic memory thread before the window event handlers are attached.
        MonitorMemoryUsage();
        Closing += VantageMainWindow_Closing;
        StateChanged += VantageMainWindow_StateChanged;
        Deactivated += VantageMainWindow_Deactivated;
        Activated += VantageMainWindow_Activated;
    }

    public virtual void NavigateToHighPriorityAppInstalledPage(MultiClientCoExistDetector.HighPriorityAppInstalledEventArgs args)
    {
        // The base window lets the launch go on; a derived window can override this to handle it.
        args.Continue = true;
    }

    /// <summary>
    /// The page that hosts the web app; the program's window gives its own.
    /// </summary>
    public virtual VantageHomePage CreateHomePageInstance()
    {
        return new VantageHomePage();
    }

    /// <summary>
    /// Shows a page in the window; the program's window puts it in its frame.
    /// </summary>
    public virtual bool OnNavigate(object content)
    {
        Content = content;
        return true;
    }

    /// <summary>
    /// Takes away the splash shown until the first page is ready.
    /// </summary>
    public virtual void HideSplashAnimation()
    {
    }

    /// <summary>
    /// The app does not apply to this device: it tells so and closes.
    /// </summary>
    public virtual void NavigateToNotApplicablePage()
    {
        LogUtil.Logger.Info("NavigateToNotApplicablePage");
        VantageMessageBox.Show(GarneVel.Resources.Resources.NotApplicable_Content, AppIdentify.GetProductName(), MessageBoxButton.OK, MessageBoxImage.None);
        Application.Current.Shutdown();
    }

    public void NavigateToInstallPage(string url)
    {
        LogUtil.Logger.Info($"NavigateToInstallPage: Url: {url}");
        ThemeManager.Instance.ApplyTheme(AppConfiguration.Instance.MainWindow);

        // Created once and reused, so later calls only navigate the same page again.
        _installDependencyPage ??= new InstallDependencyPage();
        _installDependencyPage.NavigateTo(url);
        this.OnNavigate(_installDependencyPage);

        HideSplashAnimation();
    }
    public void NavigateToWebView2ExceptionPage(string parameter)
    {
        LogUtil.Logger.Info($"NavigateToWebView2ExceptionPage: parameter: {parameter}");
        _webView2RuntimeExceptionPage ??= new WebView2ExceptionPage();
        _webView2RuntimeExceptionPage.NavigateTo(parameter);
        this.OnNavigate(_webView2RuntimeExceptionPage);
    }

    public virtual void NavigateToInstallCertRootPage(string url)
    {
        LogUtil.Logger.Info($"NavigateToInstallCertRootPage: url: {url}");
        ThemeManager.Instance.ApplyTheme(AppConfiguration.Instance.MainWindow);

        _installCertRootPage ??= new InstallRootCertPage();
        _installCertRootPage.NavigateTo(url);
        this.OnNavigate(_installCertRootPage);

        HideSplashAnimation();
    }

    public void NavigateToHomePage(string url)
    {
        LogUtil.Logger.Info($"NavigateToHomePage: Url: {url}");
        // A set ForceReCreateWebView flag replaces the cached home page with a new instance once
        // and is then cleared, so the next call reuses that instance.
        if (VantageAPI.Instance.Shell.ForceReCreateWebView)
        {
            AppConfiguration.Instance.HomePage = this.CreateHomePageInstance();
            VantageAPI.Instance.Shell.ForceReCreateWebView = false;
        }

        // Creates the home page on first navigation, when nothing is cached yet.
        AppConfiguration.Instance.HomePage ??= this.CreateHomePageInstance();
        AppConfiguration.Instance.HomePage.OnNavigate(url);
        this.OnNavigate(AppConfiguration.Instance.HomePage);
    }

    public void RestoreMainWindow(WindowState state)
    {
        // if Vantage is running after launching by special parameters such as TaskDef/Shortcut, WindowState will be initialized as Minimized
        // in this case, Vantage should not be restored before launching the target page per the requirement - 2022/12/13
        if (state == WindowState.Minimized)
        {
            LogUtil.Logger.Info("auto launch minmized main window");
            this.WindowState = WindowState.Minimized;
        }
        else
        {
            if (this is VantageMainWindow vantageMainWindow)
            {
                if (vantageMainWindow.WindowState == WindowState.Minimized)
                {
                    this.WindowState = WindowState.Normal;
                }
            }

            // Windows limits which window may take the foreground, so besides Activate the native
            // handle is passed to WindowUtil.BringWindowToTop.
            this.Activate();
            WindowUtil.BringWindowToTop(new System.Windows.Interop.WindowInteropHelper(this).Handle);
        }
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        if (PresentationSource.FromVisual(this) is System.Windows.Interop.HwndSource hwndSource)
        {
            // The hook lets WndProc see raw Win32 messages; the HwndSource it needs is available
            // from this override on.
            hwndSource.AddHook(WndProc);

            ThemeManager.Instance.ApplyTheme(this);
        }

        // Restarted here and stopped on deactivation.
        _stopwatch.Restart();
    }

    private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        // https://learn.microsoft.com/en-us/windows/win32/gdi/wm-syscommand
        if (msg == WmSysCommand && (int)wParam == ScMonitorPower && (int)lParam == MonitorShutOff)
        {
            // Reached for a monitor power command whose lParam is 2, the display turning off;
            // memory is freed on a pool thread so the message loop is not held up.
            LogUtil.Logger.Info("ShellPerformanceLog: FreeMemory due to monitor shut off");

            ThreadPool.QueueUserWorkItem(_ =>
            {
                MemoryUsageHelper.FreeVantageMemory();
            });
        }
        else if (msg == WmSettingChange && lParam != IntPtr.Zero && "ImmersiveColorSet".Equals(Marshal.PtrToStringAuto(lParam), StringComparison.InvariantCultureIgnoreCase))
        {
            // WM_SETTINGCHANGE carries the changed setting's name as a string in lParam;
            // "ImmersiveColorSet", compared ignoring case, marks a change of the system colour
            // theme, so the theme is applied again.
            ThemeManager.Instance.ApplyTheme(this);
        }

        // handled stays false and zero is returned, so every message still goes on to the window's
        // normal processing.
        return IntPtr.Zero;
    }

    private async void VantageMainWindow_Closing(object sender, CancelEventArgs e)
    {
        LogUtil.Logger.Info("VantageMainWindow: start closing");
        // Cancel is set first because this async void handler returns to WPF at the first await
        // that does not complete at once; WPF then reads Cancel as true, and the window is hidden
        // and the process ended by the code below rather than by a normal close.
        e.Cancel = true;
        if (await TaskbarManagerHelper.IsPinPromotionApplicable())
        {
            LogUtil.Logger.Info("VantageMainWindow pin promotion applicable");
            // The time and count of this promotion are stored before the dialog is shown.
            TaskbarManagerHelper.UpdatePreviousPinToTaskbarPromotionTime();
            TaskbarManagerHelper.IncreasePinToTaskbarPromotionTimes();


            _ = ThreadPool.QueueUserWorkItem(_ =>
            {
                DeliveryHelper.SendWithShell(VantageShellMetricsCreator.CreatePinToTaskbarPromotionItemViewMetrics());
            });
            // Blocks until the user answers; Primary pins the app, Secondary and Close each send
            // their own click metric, and any other result sends none.
            var result = PinVantageToTaskbarConfirmationDialog.Show(GarneVel.Resources.Resources.PinToTaskbarPromotionDialog_Title, GarneVel.Resources.Resources.PinToTaskbarPromotionDialog_Content, GarneVel.Resources.Resources.SureBtnTxt, GarneVel.Resources.Resources.LaterBtnTxt);
            if (result == ContentDialogResult.Primary)
            {
                _ = ThreadPool.QueueUserWorkItem(_ =>
                {
                    DeliveryHelper.SendWithShell(VantageShellMetricsCreator.CreatePinToTaskbarPromotionSureFeatureClickMetrics());
                });
                await TaskbarManagerHelper.PinVantage();
            }
            else if (result == ContentDialogResult.Secondary)
            {
                _ = ThreadPool.QueueUserWorkItem(_ =>
                {
                    DeliveryHelper.SendWithShell(VantageShellMetricsCreator.CreatePinToTaskbarPromotionLaterFeatureClickMetrics());
                });
            }
            else if (result == ContentDialogResult.Close)
            {
                _ = ThreadPool.QueueUserWorkItem(_ =>
                {
                    DeliveryHelper.SendWithShell(VantageShellMetricsCreator.CreatePinToTaskbarPromotionCloseFeatureClickMetrics());
                });
            }
        }

        // This takes effect only if no await above was pending; Hide makes the window disappear in
        // either case.
        e.Cancel = false;
        Hide();

        LogUtil.Logger.Info("VantageMainWindow: Release singleton mutex and increase term id");
        MultiClientCoExistDetector.ReleaseSingletonMutex();
        TermIdHelper.IncreaseTermId();

        if (AppConfiguration.Instance.MetricsSupported && MetricsDeliveryService.Instance.MetricsEnabled)
        {
            LogUtil.Logger.Info("VantageMainWindow: send metrics");
            // Divides the usage by 1024 twice; an integer value of 209715200 gives "200".
            string memoryUsage = $"{MemoryUsageHelper.GetVantageShellMemoryUsage() / 1024 / 1024}";
            if (AppConfiguration.Instance.MainWindow != null)
            {
                DeliveryHelper.SendWithGTA(AppLaunchMetricsCreator.CreateShellExitEvent(AppConfiguration.Instance.WebAppContainer?.NavigationUrl, memoryUsage, AppConfiguration.Instance.MainWindow.AdjustedDurationtime));
            }
        }

        ThreadPool.QueueUserWorkItem(_ =>
        {
            LogUtil.Logger.Info("VantageMainWindow: try to kill process");
            // The wait gives the work queued above, such as the metric deliveries, three seconds
            // to run; Kill then ends the process without further cleanup.
            Thread.Sleep(TimeSpan.FromSeconds(3));
            Process.GetCurrentProcess().Kill();
        });
        LogUtil.Logger.Info("VantageMainWindow: end closing");
    }

    private void VantageMainWindow_StateChanged(object sender, EventArgs e)
    {
        if (this is VantageMainWindow vantageMainWindow)
        {
            if (vantageMainWindow.WindowState == WindowState.Minimized)
            {
                LogUtil.Logger.Info("ShellPerformanceLog: FreeMemory due to Vantage minimized");

                // Minimizing frees memory on a pool thread; other state changes do nothing.
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    MemoryUsageHelper.FreeVantageMemory();
                });
            }
        }
    }

    private void VantageMainWindow_Deactivated(object sender, EventArgs e)
    {
        LogUtil.Logger.Info($"ShellPerformanceLog: FreeMemory due to Vantage deactivated");

        ThreadPool.QueueUserWorkItem(_ =>
        {
            MemoryUsageHelper.FreeVantageMemory();
        });

        _stopwatch.Stop();
        // Adds the milliseconds since the last activation; an activation at 1,000,000 and a
        // deactivation at 1,045,000 add 45,000.
        var currentActiveTime = (DateTimeOffset.Now.ToUnixTimeMilliseconds() - _lastActivetime);
        AdjustedDurationtime += currentActiveTime;
        LogUtil.Logger.Info($"VantageMainWindow_Deactivated: Vantage active time is {AdjustedDurationtime}");
    }

    private void MonitorMemoryUsage()
    {
        _memoryUsageMonitorThread = new Thread(MemoryUsageMonitorThread)
        {
            IsBackground = true,
            Name = "MemoryUsageMonitorThread"
        };
        _memoryUsageMonitorThread.Start();
    }

    private void MemoryUsageMonitorThread()
    {
        // Nothing sets this local event, so every Wait times out after 30 seconds and the loop
        // frees memory at that interval until the process ends; as a background thread it does not
        // keep the process alive.
        using var exitEvent = new ManualResetEventSlim(false);
        while (!exitEvent.Wait(TimeSpan.FromSeconds(30)))
        {
            LogUtil.Logger.Info("MemoryUsageMonitorThread: start to free memory.");

            MemoryUsageHelper.FreeVantageMemory();
        }
    }

    private void VantageMainWindow_Activated(object sender, EventArgs e)
    {
        _lastActivetime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        // Starts a new active period for the next deactivation to measure, then raises a custom
        // event for other listeners.
        EventHelper.FireCustomEvent(new Event { Name = "VantageShell.Activated" });
    }

}
