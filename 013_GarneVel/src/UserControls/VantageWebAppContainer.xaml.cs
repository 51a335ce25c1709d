/*
 * Hosts the main WebView2 browser control and two popup WebView2 controls, loads the web app in
 * the main one, and switches to an offline copy when loading fails. The constructor starts the
 * async InitWebView, which sets _webViewInitializedEvent once the core is ready. Setting
 * NavigationUrl queues Navigate on a pool thread: it waits for that event, decides offline mode
 * from network state and the certificate pin check, then calls NavigateUrl on the UI dispatcher.
 * The navigation, response and timeout handlers share the WebView2RequestInterceptor flags
 * IsInOfflineMode and UntrustedNetwork, and any of them can call ForceNavigateOffline.
 */
using Features.Metrics.Helper;
using Features.Metrics.Models;
using GarneVel.Config;
using GarneVel.Dependency;
using GarneVel.Features.Metrics;
using GarneVel.Features.Network;
using GarneVel.InjectionObject;
using GarneVel.InjectionObject.Components;
using GarneVel.InjectionObject.Components.HotkeyWrapper;
using GarneVel.InjectionObject.Components.RpcClients;
using GarneVel.Resources;
using GarneVel.Utilities;
using GarneVel.Views;
using GarneVel.Views.Dialog;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.RegistryUtil;
using Evritra.VantageService.Utilities.SerializeUtil;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Vanara.PInvoke;
using Windows.System;
using Windows.Web.Http;
using WpfAnimatedGif;
using IOPath = System.IO.Path;
using MetricEventCreator = GarneVel.Features.Metrics.MetricEventCreator;

namespace GarneVel.UserControls
{
    public partial class VantageWebAppContainer : UserControl, IDisposable
    {
        /// <summary>
        /// Backing store for NavigationUrl, with an empty-string default. Only the CLR setter below
        /// copies the value into _url and starts navigation; a value written straight through
        /// SetValue, as a WPF binding does, changes the property without navigating.
        /// </summary>
        public static readonly DependencyProperty NavigationUrlProperty =
            DependencyProperty.Register(
                nameof(NavigationUrl),
                typeof(string),
                typeof(VantageWebAppContainer),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// The XAML element webView, assigned once in the constructor so other code can reach the
        /// main browser control.
        /// </summary>
        public Microsoft.Web.WebView2.Wpf.WebView2 WebView2
        {
            get;
        }

        /// <summary>
        /// The XAML element webViewPopup; its core is created in InitWebView and it is handed to
        /// WebviewPopup.CreateInstance.
        /// </summary>
        public Microsoft.Web.WebView2.Wpf.WebView2 LidPopup
        {
            get;
        }

        /// <summary>
        /// The XAML element webViewPopupHeader; it is initialized before webViewPopup and is the
        /// other control passed to WebviewPopup.CreateInstance.
        /// </summary>
        public Microsoft.Web.WebView2.Wpf.WebView2 LidPopupHeader
        {
            get;
        }

        public string NavigationUrl
        {
            get => (string)GetValue(NavigationUrlProperty);
            set
            {
                // The value is also copied into _url because Navigate reads the URL later from a
                // pool thread, where GetValue on this DependencyObject can't be called. A null or
                // empty value is stored but doesn't navigate. Every non-empty assignment starts a
                // new Navigate task, even when the URL hasn't changed.
                SetValue(NavigationUrlProperty, value);
                _url = value;
                if (!string.IsNullOrEmpty(_url))
                {
                    Navigate();
                }
            }
        }

        public event EventHandler<VantageKeyEventArgs> WebView2HotKeyDown;
        public event EventHandler<CoreWebView2BasicAuthenticationRequestedEventArgs> WebView2BasicAuthenticationRequested;
        /// <summary>
        /// Exit code compared with CoreWebView2ProcessFailedEventArgs.ExitCode to route a renderer
        /// failure to HandleWv2CodeIntegrityError. unchecked is needed because the hex literal is
        /// larger than int.MaxValue and has to wrap to a negative int.
        /// </summary>
        private const int STATUS_INVALID_IMAGE_HASH = unchecked((int)0xC0000428);
        /// <summary>
        /// Chromium command-line switches. The constants that start with a space can be appended
        /// directly to AdditionalBrowserArguments.
        /// </summary>
        private const string Wv2DisableFeatures = " --disable-features=msWebOOUI,msPdfOOUI";
        /// <summary>
        /// Same --disable-features list with RendererCodeIntegrity added. InitWebView picks this
        /// one when NeedDisableCodeIntegrity returns true.
        /// </summary>
        private const string Wv2DisableFeaturesWithCodeIntegrity = Wv2DisableFeatures + ",RendererCodeIntegrity";
        private const string Wv2EnableRemoteDebuggingPort = " --remote-debugging-port=9222";
        private const string WvDisableGPUAcceleration = " --disable-gpu";
        private const string WvDisableElasticOverscroll = "--disable-features=ElasticOverscroll,OverscrollHistoryNavigation";
        /// <summary>
        /// Static, so refresh requests from every container instance are serialized. The
        /// RefreshRequest callback holds it while it flips the interceptor flags, sends the metric,
        /// starts the timer and reloads.
        /// </summary>
        private static readonly object _refreshRequestLock = new object();
        /// <summary>
        /// Manual-reset event that starts unset. InitWebView sets it once the main control's core
        /// and user-agent override are in place, and Navigate blocks on it from a pool thread. A
        /// URL assigned before initialization finishes therefore waits instead of navigating an
        /// uninitialized control.
        /// </summary>
        private readonly EventWaitHandle _webViewInitializedEvent = new ManualResetEvent(false);
        /// <summary>
        /// Navigation gate that starts signaled so the first WebView2Navigate can go at once. Each
        /// WebView2Navigate waits on it and resets it. Only CoreWebView2_NavigationCompleted sets
        /// it again, so calls through WebView2Navigate wait for the previous navigation to
        /// complete.
        /// </summary>
        private readonly EventWaitHandle _webViewCanNavigate = new ManualResetEvent(true);
        private readonly ManualResetEventSlim _sleeper = new ManualResetEventSlim(false);

        /// <summary>
        /// Patterns are matched with Regex.IsMatch, not as file globs, against the app-relative
        /// path from GetAppNameAndPathFromUrl. The match is unanchored, so "main.*.js" matches
        /// "main.4f2a.js" and also a path that only contains such text. A response of 400 or more
        /// for a matching entry-app resource forces offline mode.
        /// </summary>
        private readonly List<string> _criticalResources = new List<string>
        {
            "index.html",
            "styles.*.css",
            "main.*.js",
            "runtime.*.js",
            "polyfills.*.js",
            "scripts.*.js",
            "AnimatedSplashScreen.webm",
            "AnimatedSplashScreen.gif"
        };

        /// <summary>
        /// Context-menu item Name values that survive CoreWebView2_ContextMenuRequested, compared
        /// case-insensitively. Every other item is removed.
        /// </summary>
        private readonly List<string> _allowedWv2ContextMenuItems = new List<string>
        {
            "copy",
            "paste"
        };

        /// <summary>
        /// Schemes that WebView_NewWindowRequested passes to the launcher even when the OS reports
        /// no handler for them.
        /// </summary>
        private readonly List<string> _allowedList = new List<string>
        {
            Uri.UriSchemeHttps,
            Uri.UriSchemeMailto
        };

        /// <summary>
        /// Schemes refused for new windows even when the OS has a handler. This list wins over the
        /// launcher check, but a scheme in _allowedList would still be launched.
        /// </summary>
        private readonly List<string> _disallowList = new List<string>
        {
            Uri.UriSchemeFtp,
            "sftp",
            "ftps",
            Uri.UriSchemeGopher,
            Uri.UriSchemeHttp,
            "ws",
            "wss",
            Uri.UriSchemeNews,
            Uri.UriSchemeNntp,
            "ssh",
            "telnet",
            Uri.UriSchemeNetTcp,
            Uri.UriSchemeNetPipe
        };

        /// <summary>
        /// Null when the configured NavigationTimeOut is not positive. StartLoadingTimeOutTimer and
        /// StopLoadingTimeOutTimer both check for that.
        /// </summary>
        private DispatcherTimer _loadingTimeoutTimer;
        /// <summary>
        /// Holds the last network state seen, as "available" or "unavailable", starting from the
        /// monitor's current value. Instance_NetworkChanged compares against it to detect a change
        /// to available, and updates it at the end of every call.
        /// </summary>
        private string _networkPreState = NetworkMonitorService.Instance.LastNetworkAvailable ? "available" : "unavailable";
        /// <summary>
        /// Set only in CoreWebView2_DOMContentLoaded and never cleared in this class. After the
        /// first DOM load, the timeout tick no longer forces offline mode.
        /// </summary>
        private bool _isDomContentLoaded;
        private string _url = string.Empty;
        /// <summary>
        /// Reason reported in the navigation-start metric. Navigate sets it on network or pin
        /// failure, and ForceNavigateOffline sets it to its argument.
        /// </summary>
        private string _offlineReason = string.Empty;
        private bool _isDisposed = false;

        /// <summary>
        /// Built in InitWebView before the environment is created. Only readable from outside.
        /// </summary>
        public string AdditionalBrowserArguments { get; private set; } = string.Empty;

        /// <summary>
        /// Folder named "UDF" under the shell root folder, passed to
        /// CoreWebView2Environment.CreateAsync as the browser profile location.
        /// </summary>
        public string UserDataFolder { get; private set; } = string.Empty;

        public VantageWebAppContainer()
        {
            // InitializeComponent must run first so that webView, webViewPopup, webViewPopupHeader
            // and RootGrid exist before they are exposed or used.
            InitializeComponent();

            WebView2 = webView;
            LidPopup = webViewPopup;
            LidPopupHeader = webViewPopupHeader;

            AppConfiguration.Instance.WebAppContainer = this;

            // InitWebView is async void. It runs synchronously up to its first await, then returns
            // here, and the rest continues later on this thread. The timer is created right after
            // and doesn't depend on initialization having finished.
            InitWebView();
            InitializeLoadingTimeOutTimer();

            Unloaded += VantageWebAppContainer_Unloaded;
            Loaded += VantageWebAppContainer_Loaded;
            // Subscribes to the singleton network monitor for the lifetime of the object. Neither
            // Unloaded nor Dispose removes this handler.
            NetworkMonitorService.Instance.NetworkChanged += Instance_NetworkChanged;
        }

        public void Reload()
        {
            try
            {
                // Any exception from the control's Reload is logged and swallowed, so callers such
                // as the RefreshRequest callback don't fail.
                this.webView.Reload();
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Reload failed. ErrMsg: " + ex.Message);
            }
        }

        public void Dispose()
        {
            // Standard dispose pattern. GC.SuppressFinalize skips finalization because the managed
            // cleanup has already run here.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
 
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls are no-ops. Only the three wait handles are released; the WebView2
            // controls, the timer and the event subscriptions are left as they are.
            if (_isDisposed) return;
            if (disposing)
            {
                _sleeper.Dispose();
                _webViewCanNavigate.Dispose();
                _webViewInitializedEvent.Dispose();
            }

            _isDisposed = true;
        }
        
        private void VantageWebAppContainer_Loaded(object sender, RoutedEventArgs e)
        {
            LogUtil.Logger.Trace("Page Loaded, Registering");

            // The control is made visible before the MainWindow check, so it shows even when there
            // is no main window yet to subscribe to.
            this.webView.Visibility = Visibility.Visible;

            if (Application.Current.MainWindow == null) // when open the page via URL, the MainWindow may not be initial
            {
                return;
            }

            ThemeManager.Instance.SetWebViewPopupBackgroundColor();
            // These two subscriptions pair with the removals in VantageWebAppContainer_Unloaded.
            // When MainWindow was null at load, nothing was added, and the later -= is harmless.
            Application.Current.MainWindow.StateChanged += MainWindow_StateChanged;
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
        }

        private void VantageWebAppContainer_Unloaded(object sender, RoutedEventArgs e)
        {
            LogUtil.Logger.Trace("Page Unloaded, UnRegistering");

            if (Application.Current?.MainWindow == null)  // when open the page via URL, the MainWindow may not be initial
            {
                return;
            }

            // Detaches the same handlers Loaded attached, so an unloaded container no longer
            // reacts to window-state or display changes.
            Application.Current.MainWindow.StateChanged -= MainWindow_StateChanged;
            SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
        }

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            if (sender is Window window)
            {
                // Hidden rather than Collapsed, so the control keeps its layout size while the
                // window is minimized and becomes visible again without a re-layout.
                webView.Visibility = window.WindowState == WindowState.Minimized
                    ? Visibility.Hidden
                    : Visibility.Visible;
            }
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            LogUtil.Logger.Info("SystemEvents_DisplaySettingsChanged, try to focus WebView2 Control");

            VantageMainWindow window = Application.Current.MainWindow as VantageMainWindow;
            if (window != null)
            {
                try
                {
                    // Skipped while a modal dialog is open so the browser control doesn't take
                    // focus away from the dialog.
                    if (WindowHelper.AlreadyOpenedModelDialog())
                    {
                        LogUtil.Logger.Info("SystemEvents_DisplaySettingsChanged, skip to focus WebView2 Control because of opened dialog");
                        return;
                    }

                    // Shrinking and then restoring the width by one unit causes two size changes
                    // that leave the final width unchanged. This makes the window lay out its
                    // content again for the new display settings before the control takes focus.
                    window.Width -= 1;
                    window.Width += 1;
                    webView.Focus();
                }
                catch (Exception ex)
                {
                    LogUtil.Logger.Error($"SystemEvents_DisplaySettingsChanged: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Runs once the main control's core exists, or initialization failed. Failure goes to the
        /// restart dialog. On success, it hooks accelerator keys through the controller and
        /// subscribes the navigation and resource handlers. It then exposes the host objects,
        /// injects the startup script and installs the shell's RefreshRequest callback. Any
        /// exception in this setup also leads to HandleWv2CommonError.
        /// </summary>
        private void WebView_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            LogUtil.Logger.Info($"WebView_CoreWebView2InitializationCompleted, IsSuccess: {e.IsSuccess}");

            if (!e.IsSuccess)
            {
                LogUtil.Logger.Error("WebView_CoreWebView2InitializationCompleted failed. ErrMsg: " + (e.InitializationException?.Message));
                HandleWv2CommonError();
                return;
            }
            else
            {
                try
                {
                    // The controller is only reachable by reflection. When GetWebView2Controller
                    // returns null, Alt hotkeys, Space and Ctrl+Shift+F12 are simply not handled.
                    CoreWebView2Controller webView2Controller = GetWebView2Controller();
                    if (webView2Controller != null)
                    {
                        webView2Controller.AcceleratorKeyPressed += Controller_AcceleratorKeyPressed;
                    }

                    if (webView.CoreWebView2 != null && webView.CoreWebView2.Settings != null)
                    {
                        // With the built-in error page off, a failed navigation shows nothing from
                        // the browser. CoreWebView2_NavigationCompleted's offline fallback is then
                        // what the user sees.
                        webView.CoreWebView2.Settings.IsBuiltInErrorPageEnabled = false;

                        webView.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
                        webView.CoreWebView2.NavigationStarting += CoreWebView2_NavigationStarting;
                        webView.CoreWebView2.FrameNavigationStarting += CoreWebView2_FrameNavigationStarting;
                        webView.CoreWebView2.DOMContentLoaded += CoreWebView2_DOMContentLoaded;
                        // The "*" filter with every context and source kind sends every request,
                        // from any frame or worker, to CoreWebView2_WebResourceRequested and so to
                        // the interceptor.
                        webView.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All, CoreWebView2WebResourceRequestSourceKinds.All);
                        webView.CoreWebView2.WebResourceRequested += CoreWebView2_WebResourceRequested;
                        webView.CoreWebView2.WebResourceResponseReceived += CoreWebView2_WebResourceResponseReceived;
                        webView.CoreWebView2.ContextMenuRequested += CoreWebView2_ContextMenuRequested;
                        webView.CoreWebView2.FrameCreated += CoreWebView2_FrameCreated;

                        ThemeManager.Instance.ApplyTheme(Application.Current.MainWindow);

                        // Host objects for the top-level document. Frames get their own copies in
                        // CoreWebView2_FrameCreated, limited to the route root's origin.
                        webView.CoreWebView2.AddHostObjectToScript("vantageAPI", VantageAPI.Instance);
                        webView.CoreWebView2.AddHostObjectToScript("vantageRpcClient", new VantageRpcClientWrapper());
                        // Extra host objects registered elsewhere in
                        // AppConfiguration.HostObjectDic are added under their dictionary keys. A
                        // key that repeats an earlier name replaces that object in script.
                        foreach (var hosObject in AppConfiguration.Instance.HostObjectDic)
                        {
                            webView.CoreWebView2.AddHostObjectToScript(hosObject.Key, hosObject.Value);
                        }

                        // With browser accelerator keys off, browser shortcuts do nothing by
                        // themselves. The keys still arrive at Controller_AcceleratorKeyPressed,
                        // which decides what to do with them.
                        webView.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
                        webView.CoreWebView2.Settings.IsStatusBarEnabled = false;

                        webView.CoreWebView2.ProcessFailed += CoreWebView2_ProcessFailed;
                    }

                    // LoadScript needs CoreWebView2 to exist, so it can only run here, after a
                    // successful initialization.
                    LoadScript();

                    /// if Refresh is called during downloading, the offline page may hasn't been removed from localPath.
                    /// It will throw an NullReference exception after offline page is called again.
                    /// Thus we must use a lock to sync.

                    VantageAPI.Instance.Shell.RefreshRequest = (param) =>
                    {
                        // "buildin" sets both interceptor flags so the reload is served from the
                        // offline content. "apply-latest-webapp" reloads the interceptor's content
                        // list first. Any other value, including null, reloads with an empty
                        // reason. The timer is started before Reload, and its tick only forces
                        // offline while _isDomContentLoaded is still false.
                        lock (_refreshRequestLock)
                        {
                            LogUtil.Logger.Info("Refresh requested, param: " + param + ". Shell is going to reloads the current page.");
                            var reason = string.Empty;
                            if (!string.IsNullOrWhiteSpace(param) && param.Equals("buildin", StringComparison.OrdinalIgnoreCase))
                            {
                                reason = "reload(web-request)";
                                WebView2RequestInterceptor.GetInstance().IsInOfflineMode = true;
                                WebView2RequestInterceptor.GetInstance().UntrustedNetwork = true;
                            }
                            else if (!string.IsNullOrWhiteSpace(param) && param.Equals("apply-latest-webapp", StringComparison.OrdinalIgnoreCase))
                            {
                                reason = "reload(reload(web-request-apply-latest-webapp))";
                                WebView2RequestInterceptor.GetInstance().InitializeContentList();
                            }
                            DeliveryHelper.SendWithShell(MetricEventCreator.AppLaunchMetricsCreator.CreatePageReloadEvent(NavigationUrl, reason));
                            StartLoadingTimeOutTimer();
                            Reload();
                        }
                    };
                }
                catch (Exception ex)
                {
                    LogUtil.Logger.Error("Exception while WebView_CoreWebView2InitializationCompleted. ErrMsg: " + ex.Message);
                    HandleWv2CommonError();
                }
            }

            // Reached after both a successful setup and a caught exception. The early return on
            // failed initialization skips it.
            VantageAPI.Instance.StartUpInfo.NavigationStartingTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        }

        private async void WebView_NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            try
            {
                // The args have to be changed before the first await because no deferral is taken.
                // Setting Handled stops WebView2 from opening its own window, so every request is
                // either handed to the launcher or only logged.
                e.Handled = true;

                Uri newWindowUriRequested = new Uri(e.Uri);
  
                LaunchQuerySupportStatus launchQuerySupportStatus = await Launcher.QueryUriSupportAsync(newWindowUriRequested, Windows.System.LaunchQuerySupportType.Uri);
                bool validScheme = launchQuerySupportStatus == LaunchQuerySupportStatus.Available;

                // we want to deny stuff like ftp and smb:
                if (newWindowUriRequested.IsUnc || (_disallowList.Contains(newWindowUriRequested.Scheme)))
                {
                    validScheme = false;
                }
                if (validScheme || _allowedList.Contains(newWindowUriRequested.Scheme))
                {
                    VantageAPI.Instance.Launcher.LaunchUriAsync(e.Uri);
                }
                else
                {
                    LogUtil.Logger.Warn($"insecure new window requested! url: {newWindowUriRequested}");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn(ex.Message);
            }
        }

        private void WebView_PermissionRequested(object sender, CoreWebView2PermissionRequestedEventArgs e)
        {
            try
            {
                // Deny is set first, so every early return and every exception below leaves the
                // permission denied.
                e.State = CoreWebView2PermissionState.Deny;

                if (string.IsNullOrEmpty(ConfigAgent.RouteRoot)) { LogUtil.Logger.Error("ConfigAgent.RouteRoot is null or empty."); return; }
                
                Uri routeRoot = null;
                try
                {
                    routeRoot = new Uri(ConfigAgent.RouteRoot);
                }
                catch (Exception ex)
                {
                    LogUtil.Logger.Error($"Invalid ConfigAgent.RouteRoot: {ConfigAgent.RouteRoot}, {ex.Message}");
                    return;
                }
                if (new Uri(e.Uri).Host.Equals(routeRoot.Host, StringComparison.InvariantCultureIgnoreCase))
                {
                    e.State = CoreWebView2PermissionState.Allow;
                }
                else if (new Uri(e.Uri).Host.EndsWith("support.vendor.example", StringComparison.InvariantCultureIgnoreCase) &&
                         e.PermissionKind == CoreWebView2PermissionKind.Geolocation)
                {
                    e.State = CoreWebView2PermissionState.Allow;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn(ex.Message);
            }
            
        }

        private void WebView_BasicAuthenticationRequested(object sender, CoreWebView2BasicAuthenticationRequestedEventArgs args)
        {
            // The args are passed on unchanged, so a subscriber can set credentials or cancel on
            // them. With no subscriber, nothing is done here.
            WebView2BasicAuthenticationRequested?.Invoke(this, args);
        }

        private void CoreWebView2_WebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs args)
        {
            // Fires for every request because of the "*" filter, so this Info line is written once
            // per request.
            LogUtil.Logger.Info("CoreWebView2_WebResourceRequested");
            if (webView.CoreWebView2 != null)
            {
                // The null check covers events that arrive while the core is being torn down. Only
                // a live CoreWebView2 is handed to the interceptor.
                WebView2RequestInterceptor.GetInstance().OnWebResourceRequested(webView.CoreWebView2, args);
            }
        }

        private void CoreWebView2_DOMContentLoaded(object sender, CoreWebView2DOMContentLoadedEventArgs e)
        {
            // This flag stops the loading-timeout tick from forcing offline mode for the rest of
            // this instance's life.
            _isDomContentLoaded = true;
            LogUtil.Logger.Info($"ShellPerformanceLog: CoreWebView2_DOMContentLoaded");

            VantageAPI.Instance.StartUpInfo.DomloadedTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            
            // Shows the browser, removes any connect animation left by Instance_NetworkChanged,
            // and then hides the main window's splash.
            ShowWebView();

            if (Application.Current?.MainWindow is VantageMainWindow window)
            {
                window.HideSplashAnimation();
            }
        }

        private void CoreWebView2_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            LogUtil.Logger.Info("ShellPerformanceLog: CoreWebView2_NavigationStarting: " + e.Uri);

            // Only trusted domains may load in the top-level frame; anything else is cancelled.
            // The start time is overwritten on each trusted navigation, so it records the latest
            // one.
            if (!ConfigAgent.IsTrustedDomain(new Uri(e.Uri)))
            {
                e.Cancel = true;
            }
            else
            {
                VantageAPI.Instance.StartUpInfo.NavigationStartingTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            }
        }
        
        private void CoreWebView2_FrameNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            LogUtil.Logger.Info("CoreWebView2_FrameNavigationStarting: " + e.Uri);

            if (ConfigAgent.IsTrustedDomain(new Uri(e.Uri)))
            {
                return;
            }

            if (new Uri(e.Uri).Scheme != Uri.UriSchemeHttps)
            {
                LogUtil.Logger.Info("CoreWebView2_FrameNavigationStarting: cancel navigation since URL is not https");
                e.Cancel = true;
            }
        }

        private void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            LogUtil.Logger.Info($"ShellPerformanceLog: CoreWebView2_NavigationCompleted, IsSuccess: {e.IsSuccess}, HttpStatusCode: {e.HttpStatusCode}, WebErrorStatus:{e.WebErrorStatus}");

            // Reopened on success and on failure, so the next WebView2Navigate call can go ahead
            // either way.
            _webViewCanNavigate.Set();

            VantageAPI.Instance.StartUpInfo.CompleteNaviTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

            // A pool-thread item runs after every completed navigation, including reloads and
            // offline fallbacks, and trims memory 10 seconds later. Several items can be waiting
            // at once when navigations complete close together.
            ThreadPool.QueueUserWorkItem(async _ =>
            {
                await Task.Delay(10000); // try to trim process memory 10 seconds afer navigation completed

                // 1. initialize memory usage helper
                MemoryUsageHelper.Initialize();

                // 2. turn on eco mode for vantage
                MemoryUsageHelper.SetVantageShellProcessPowerThrottling(true);

                // 3. empty vantage shell WS
                MemoryUsageHelper.FreeVantageMemory();

                return;
            });

            // Offline fallback only applies when online mode is supported. The check on the
            // interceptor flags below keeps a failed offline load from calling
            // ForceNavigateOffline over and over.
            if (!e.IsSuccess && AppConfiguration.Instance.OnlineSupported)
            {
                if (WebView2RequestInterceptor.GetInstance().IsInOfflineMode || WebView2RequestInterceptor.GetInstance().UntrustedNetwork)
                {
                    LogUtil.Logger.Info("CoreWebView2_NavigationCompleted failed. Do not try to navigate offline since it is already offline");
                    return;
                }

                LogUtil.Logger.Info("CoreWebView2_NavigationCompleted failed, try to navigate offline.");
                this.ForceNavigateOffline("NavigationCompletedWithError");
            }
        }

        private void CoreWebView2_WebResourceResponseReceived(object sender, CoreWebView2WebResourceResponseReceivedEventArgs e)
        {
            // Events without a request or response are logged and dropped before the interceptor
            // is consulted.
            if (e.Request == null || e.Response == null)
            {
                LogUtil.Logger.Warn("CoreWebView2_WebResourceResponseReceived: e.Request || e.Response is null.");
                return;
            }

            LogUtil.Logger.Info($"CoreWebView2_WebResourceResponseReceived: Resource: {e.Request.Uri}, StatusCode: {e.Response.StatusCode}");

            // Once offline, response errors no longer matter, because the content comes from the
            // local copy.
            if (WebView2RequestInterceptor.GetInstance().IsInOfflineMode
                || WebView2RequestInterceptor.GetInstance().UntrustedNetwork)
            {
                LogUtil.Logger.Info("CoreWebView2_WebResourceResponseReceived: Ignore it since already in offline mode.");
                return;
            }

            // Item1 is the app name and Item2 the path inside that app. Both checks below apply
            // only when Item1 is the configured entry app.
            var appInfo = WebView2RequestInterceptor.GetInstance().GetAppNameAndPathFromUrl(e.Request.Uri);
            if (appInfo == null)
            {
                // Most likely it is a third request url such as app insight, just skip it
                return;
            }

            if (e.Response != null)
            {
                if (appInfo.Item1 == ConfigAgent.EntryApp && appInfo.Item2 == "index.html")
                {
                    // S3 may not contain the desired app, since it will return a 200 error response.
                    // In that case, WebNavigationCompleted will not be triggered, resulting in a timeout wait for Wv2.
                    // Thus we need to force check here.
                    if (e.Response.Headers.Any(x => x.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)
                                                    && (x.Value.Equals("application/xml", StringComparison.OrdinalIgnoreCase)
                                                        || x.Value.Equals("text/xml", StringComparison.OrdinalIgnoreCase))))
                    {
                        LogUtil.Logger.Error($"Failed to load home page {e.Request.Uri} since S3 returns error response, try to navigate offline");
                        StopNavigation();
                        ForceNavigateOffline("FailedToLoadHomePage");
                    }
                }

                // Example: appInfo ("entry", "main.ab12.js") with status 404 and online supported
                // matches "main.*.js", so navigation stops and the offline copy loads. A 404 on an
                // image not in _criticalResources is ignored.
                if (e.Response.StatusCode >= 400
                    && AppConfiguration.Instance.OnlineSupported
                    && appInfo.Item1 == ConfigAgent.EntryApp
                    && _criticalResources.Any(x => Regex.IsMatch(appInfo.Item2, x)))
                {
                    LogUtil.Logger.Error($"Failed to load critical resource {e.Request.Uri}, try to navigate offline");
                    StopNavigation();
                    ForceNavigateOffline("FailedToLoadCriticalResource");
                }
            }
        }

        private void CoreWebView2_ProcessFailed(object sender, CoreWebView2ProcessFailedEventArgs e)
        {
            // Metrics are sent for every failure kind, including the helper-process exits that are
            // then ignored.
            SendWebView2ProcessFailedMetrics(e);

            // Exits of the GPU, plugin, broker, sandbox-helper and utility processes return here
            // without any recovery. Every other kind, such as a renderer or browser exit, goes on
            // to the error handling below.
            if (e.ProcessFailedKind == CoreWebView2ProcessFailedKind.GpuProcessExited
                || e.ProcessFailedKind == CoreWebView2ProcessFailedKind.PpapiBrokerProcessExited
                || e.ProcessFailedKind == CoreWebView2ProcessFailedKind.PpapiPluginProcessExited
                || e.ProcessFailedKind == CoreWebView2ProcessFailedKind.SandboxHelperProcessExited
                || e.ProcessFailedKind == CoreWebView2ProcessFailedKind.UtilityProcessExited)
            {
                return;
            }

            StopNavigation(); // Ensure content web navigation is stopped, or webview will cause high usage of GPU.
            // The exit code alone picks the path. STATUS_INVALID_IMAGE_HASH leads to the
            // renderer-code-integrity flow, and every other code leads to the common restart
            // dialog.
            if (e.ExitCode == STATUS_INVALID_IMAGE_HASH)
            {
                HandleWv2CodeIntegrityError();
            }
            else
            {
                HandleWv2CommonError();
            }
        }

        private void CoreWebView2_ContextMenuRequested(object sender, CoreWebView2ContextMenuRequestedEventArgs args)
        {
            try
            {
                if (args.MenuItems == null || args.MenuItems.Count == 0)
                {
                    return;
                }

                // ToList is required: it copies the kept items before Clear. A lazy Where over
                // MenuItems would be enumerated after the list was emptied and yield nothing. For
                // example, a menu with copy, paste and inspect keeps only copy and paste.
                IEnumerable<CoreWebView2ContextMenuItem> renderProcessMenuItems =
                args.MenuItems.Where(x => _allowedWv2ContextMenuItems.Any(k => k.Equals(x.Name, StringComparison.InvariantCultureIgnoreCase))).ToList();
                args.MenuItems.Clear();
                foreach (CoreWebView2ContextMenuItem cmi in renderProcessMenuItems)
                {
                    args.MenuItems.Add(cmi);
                }

                // When no allowed item was present, Handled suppresses the menu entirely instead
                // of showing an empty one.
                if ((args.MenuItems == null) || (args.MenuItems.Count == 0))
                {
                    args.Handled = true;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Exception while CoreWebView2_ContextMenuRequested. ErrMsg: " + ex.Message);
            }
        }

        private void CoreWebView2_FrameCreated(object sender, CoreWebView2FrameCreatedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(ConfigAgent.RouteRoot))
                {
                    LogUtil.Logger.Error("ConfigAgent.RouteRoot is null or empty.");
                    return;
                }

                Uri routeRoot = null;
                try
                {
                    routeRoot = new Uri(ConfigAgent.RouteRoot);
                }
                catch (Exception ex)
                {
                    LogUtil.Logger.Error($"Invalid ConfigAgent.RouteRoot: {ConfigAgent.RouteRoot}, {ex.Message}");
                    return;
                }

                var allowedOrigins = new string[] { routeRoot.Scheme + "://" + routeRoot.Authority };
                if (e.Frame != null)
                {
                    e.Frame.AddHostObjectToScript("vantageAPI", VantageAPI.Instance, allowedOrigins);
                    e.Frame.AddHostObjectToScript("vantageRpcClient", new VantageRpcClientWrapper(), allowedOrigins);
                }
                else
                {
                    LogUtil.Logger.Error("CoreWebView2FrameCreated: e.Frame is null.");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Error in frameCreated: " + ConfigAgent.RouteRoot + " \n " + ex.Message);
                // Any failure here, including a failed AddHostObjectToScript, leads to the full
                // restart dialog.
                HandleWv2CommonError();
            }
        }

        private void Controller_AcceleratorKeyPressed(object sender, CoreWebView2AcceleratorKeyPressedEventArgs e)
        {
            try
            {
                // e.Handled is never set, so every key also goes on to its default handling after
                // this switch.
                switch (e.VirtualKey)
                {
                    case 0x20:  // VK_SPACE
                        if (AppConfiguration.Instance.MainWindow == null)
                            return;

                        // The menu is placed at the window's client origin, converted to screen
                        // coordinates.
                        var windowHandle = new WindowInteropHelper(AppConfiguration.Instance.MainWindow).Handle;
                        var hSysMenu = User32.GetSystemMenu(windowHandle, false);
                        var pt = new Vanara.PInvoke.POINT(0, 0);
                        User32.ClientToScreen(windowHandle, ref pt);

                        const User32.TrackPopupMenuFlags TPM_FLAGS = User32.TrackPopupMenuFlags.TPM_RETURNCMD | User32.TrackPopupMenuFlags.TPM_RIGHTBUTTON;
                        // TPM_RETURNCMD makes TrackPopupMenuEx return the chosen command id
                        // instead of posting it, with 0 when the menu is dismissed. The id is then
                        // sent as WM_SYSCOMMAND so the window itself carries out the command.
                        uint cmd = User32.TrackPopupMenuEx(hSysMenu, TPM_FLAGS, pt.x, pt.y, windowHandle, null);
                        if (cmd != 0)
                        {
                            User32.SendMessage(windowHandle, (int)User32.WindowMessage.WM_SYSCOMMAND, (nint)cmd, IntPtr.Zero);
                        }

                        break;

                    case 0x7B:  // VK_F12
                        if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control &&
                            (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                        {
                            // Ctrl+Shift+F12 is the only way to open DevTools; plain F12 does
                            // nothing.
                            webView.CoreWebView2?.OpenDevToolsWindow();
                        }
                        break;

                    default:
                        // Any other key is reported only when Alt is held. The key name is the
                        // lowercase VirtualKey enum name, so Alt+A gives "a" and Alt+F4 gives
                        // "f4". A code with no enum name gives its number as text.
                        if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
                        {
                            WebView2HotKeyDown?.Invoke(this, new VantageKeyEventArgs()
                            {
                                AltKey = true,
                                Key = ((VirtualKey)e.VirtualKey).ToString().ToLowerInvariant()
                            });
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Exception while Controller_AcceleratorKeyPressed. ErrMsg: " + ex.Message);
            }
        }
        
        private async void InitWebView()
        {
            try
            {
                LogUtil.Logger.Info($"ShellPerformanceLog: Start WV2 Init");
                VantageAPI.Instance.StartUpInfo.StartWv2InitTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                // Subscribed before EnsureCoreWebView2Async so the completion event can't be
                // missed.
                webView.CoreWebView2InitializationCompleted += WebView_CoreWebView2InitializationCompleted;

                UserDataFolder = IOPath.Combine(VantageAPI.Instance.Shell.RootFolder, "UDF");

                // Arguments are built in a fixed order: base switches, then the optional debugging
                // port, the optional GPU switch, one of the two feature-disable lists, and finally
                // the overscroll list.
                AdditionalBrowserArguments = $"--autoplay-policy=no-user-gesture-required --touch-events --site-per-process";
                if (IsRemoteDebuggingPortEnabled())
                {
                    AdditionalBrowserArguments += Wv2EnableRemoteDebuggingPort;
                }
                // GPU acceleration is turned off only when the shell setting reports it off and
                // the experiment flag is on. Either condition alone leaves it on.
                if (!IsGpuAccelerationEnable() && HypothesisHelper.IsGpuAccelerationFeatureEnabled())
                {
                    AdditionalBrowserArguments += WvDisableGPUAcceleration;
                }
                AdditionalBrowserArguments += NeedDisableCodeIntegrity() ? Wv2DisableFeaturesWithCodeIntegrity : Wv2DisableFeatures;
                AdditionalBrowserArguments += WvDisableElasticOverscroll;
                // The browser language is the first Windows user-profile language, or the current
                // UI culture's name when that list is empty.
                var options = new CoreWebView2EnvironmentOptions(AdditionalBrowserArguments,
                    Windows.System.UserProfile.GlobalizationPreferences.Languages.FirstOrDefault() ?? CultureInfo.CurrentUICulture.Name);

                // The null browser folder uses the installed runtime. This single environment is
                // shared by all three controls, which is why the popups can be initialized with
                // the same options and profile.
                var webView2Environment = await CoreWebView2Environment.CreateAsync(null, UserDataFolder, options);

                await webView.EnsureCoreWebView2Async(webView2Environment);
                // The user-agent override is applied before the initialized event is set, so
                // Navigate never starts before it is in place.
                await OverrideUserAgentDataAsync();
                LogUtil.Logger.Info($"ShellPerformanceLog: End WV2 Init");
                VantageAPI.Instance.StartUpInfo.EndWv2InitTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

                // Navigate may proceed from here on, while the popups are still initializing
                // below.
                _webViewInitializedEvent.Set();

                if (webView.CoreWebView2 != null && webView.CoreWebView2.Settings != null)
                {
                    webView.CoreWebView2.Settings.IsGeneralAutofillEnabled = false;
                    webView.CoreWebView2.Settings.IsZoomControlEnabled = false;
                    webView.CoreWebView2.Settings.IsPinchZoomEnabled = false;
                    webView.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = false;
                    // Web messages are off for the main control, which talks to the host through
                    // the host objects instead. Both popups turn web messages on.
                    webView.CoreWebView2.Settings.IsWebMessageEnabled = false;
                    webView.CoreWebView2.Settings.IsStatusBarEnabled = false;
                    webView.CoreWebView2.Settings.IsSwipeNavigationEnabled = false;
                    webView.CoreWebView2.PermissionRequested += WebView_PermissionRequested;
                    webView.CoreWebView2.NewWindowRequested += WebView_NewWindowRequested;
                    webView.CoreWebView2.BasicAuthenticationRequested += WebView_BasicAuthenticationRequested;
                }

                // In order to speed up the startup of vantage shell, webviewPopup and webviewPopupHeader needs to be initialized when construct, but will not be used immediately.
                await webViewPopupHeader.EnsureCoreWebView2Async(webView2Environment);
                if (webViewPopupHeader.CoreWebView2 != null && webViewPopupHeader.CoreWebView2.Settings != null)
                {
                    webViewPopupHeader.CoreWebView2.Settings.IsWebMessageEnabled = true;
                    webViewPopupHeader.CoreWebView2.Settings.IsStatusBarEnabled = false;
                }

                await webViewPopup.EnsureCoreWebView2Async(webView2Environment);
                // The popup wrapper is created only after both popup cores exist. Raising
                // VisibilityChanged with false right away runs WebViewPopupVisibilityChanged,
                // which takes PopupGrid out of the tree so the popup starts hidden.
                VantageAPI.Instance.WebviewPopup = WebviewPopup.CreateInstance(webViewPopupHeader, webViewPopup);
                VantageAPI.Instance.WebviewPopup.VisibilityChanged += WebViewPopupVisibilityChanged;
                VantageAPI.Instance.WebviewPopup.VisibilityChanged?.Invoke(VantageAPI.Instance.WebviewPopup, false);

                if (webViewPopup.CoreWebView2 != null && webViewPopup.CoreWebView2.Settings != null)
                {
                    webViewPopup.CoreWebView2.Settings.IsWebMessageEnabled = true;
                    webViewPopup.CoreWebView2.Settings.IsStatusBarEnabled = false;
                    webViewPopup.CoreWebView2.NewWindowRequested += WebView_NewWindowRequested;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Exception while InitWebView. ErrMsg: " + ex.Message);
                // Any failure, including environment creation or the popups, leaves
                // _webViewInitializedEvent unset if it had not been reached yet, and shows the
                // restart dialog.
                HandleWv2CommonError();
            }
        }

        private void WebViewPopupVisibilityChanged(object sender, bool visible)
        {
            // Hiding removes PopupGrid from RootGrid entirely and gives focus back to the main
            // browser. Showing inserts it at index 0, the first child and lowest in drawing order,
            // and only when it isn't already present.
            if (!visible)
            {
                RootGrid.Children.Remove(PopupGrid);
                webView.Focus();
                return;
            }

            if(!RootGrid.Children.Contains(PopupGrid))
            {
                RootGrid.Children.Insert(0, PopupGrid);
            }
        }
        
        private void LoadScript()
        {
            // The script path is relative to the application base directory. A missing or empty
            // file is skipped without logging.
            string script = IOPath.Combine(AppDomain.CurrentDomain.BaseDirectory, "assets", "script", "main.js");
            if (!File.Exists(script))
            {
                return;
            }
            
            string scriptContent = File.ReadAllText(script);
            if (string.IsNullOrEmpty(scriptContent))
            {
                return;
            }

            if (webView.CoreWebView2 != null)
            {
                // The returned task is discarded, so a failed registration isn't observed. Once
                // registered, the script runs on every document created in the main control.
                _ = webView.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(scriptContent);
            }
        }

        private void InitializeLoadingTimeOutTimer()
        {
            // A null Config lifts the comparison to false, so no timer is created and
            // StartLoadingTimeOutTimer does nothing.
            if (ConfigAgent.Config?.NavigationTimeOut > 0)
            {
                _loadingTimeoutTimer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(ConfigAgent.Config.NavigationTimeOut) };
                _loadingTimeoutTimer.Tick += (s, e) =>
                {
                    // The timer stops itself on the first tick, so each start gives exactly one
                    // check. It forces offline only while no DOM load has happened and the
                    // interceptor isn't already offline. The log text names a fixed number of
                    // seconds, while the real interval is NavigationTimeOut.
                    StopLoadingTimeOutTimer();
                    if (!_isDomContentLoaded && !WebView2RequestInterceptor.GetInstance().IsInOfflineMode)
                    {
                        LogUtil.Logger.Info($"Failed to load {_url} in 5 seconds, go to offline webApp");
                        ForceNavigateOffline("NavigateTimeOut");
                    }
                };
            }
        }

        private void StartLoadingTimeOutTimer()
        {
            // Starts the timer only when it exists and isn't already running; otherwise the call
            // has no effect.
            if (_loadingTimeoutTimer != null
                && !_loadingTimeoutTimer.IsEnabled)
            {
                _loadingTimeoutTimer.Start();
            }
        }

        private void StopLoadingTimeOutTimer()
        {
            // Stops the timer only when it exists and is running, so it is safe to call from the
            // tick handler itself.
            if (_loadingTimeoutTimer != null
                && _loadingTimeoutTimer.IsEnabled)
            {
                _loadingTimeoutTimer.Stop();
            }
        }

        private void ShowWebView()
        {
            webView.Visibility = Visibility.Visible;
            webView.Focus();

            // Remove connect animation after webapp loaded
            UIElement animation = null;
            // The loop breaks on the first match and removes it after the loop, because removing
            // from Children while enumerating it would throw. Only one animation image is removed
            // per call.
            foreach (UIElement element in RootGrid.Children)
            {
                if (element is Image image && image.Name == "connectAnimation")
                {
                    animation = image;
                    break;
                }
            }

            if(animation != null)
            {
                RootGrid.Children.Remove(animation);
            }
        }

        private void ShowConnectAnimation()
        {
            var image = new BitmapImage();
            image.BeginInit();
            // A relative pack URI pointing into the shared assembly's resources. ImageBehavior is
            // what animates the GIF; a plain Source would show only the first frame.
            image.UriSource = new Uri("/Evritra.CommonVantage.Shared;component/Assets/RequiredImages/Common/Connection_Loading@4x.gif", UriKind.Relative);
            image.EndInit();

            var animationImage = new Image
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 280,
                Height = 280,
                Name = "connectAnimation",
                Visibility = Visibility.Visible
            };
            ImageBehavior.SetAnimatedSource(animationImage, image);
            // Adding at Count puts the image last, above the other children. The browser is
            // collapsed until ShowWebView runs on the next DOMContentLoaded.
            RootGrid.Children.Insert(RootGrid.Children.Count, animationImage);

            webView.Visibility = Visibility.Collapsed;
        }

        private async void Instance_NetworkChanged(object sender, string state)
        {
            LogUtil.Logger.Info($"Network state changed from {_networkPreState} to {state} ");

            // Network Changed, try to validate again.

            if (state == "available" && _networkPreState != state
                && WebView2RequestInterceptor.GetInstance().IsInOfflineMode)
            {
                // Invoke with an async lambda returns that lambda's Task, and awaiting it keeps
                // the certificate check and the refresh on the UI thread. _networkPreState is
                // updated only after the whole block finishes.
                await Application.Current.Dispatcher.Invoke(async () =>
                {
                    // An empty source means nothing has been loaded to validate against, so
                    // nothing changes.
                    if (string.IsNullOrEmpty(webView.Source?.ToString())) { return; }
                    if (await CertValidatorHelper.Instance.ValidateCertificateAsync(webView.Source.ToString()))
                    {
                        LogUtil.Logger.Info("Network changed, and cert pin passed.");

                        VantageMainWindow window = Application.Current.MainWindow as VantageMainWindow;
                        if (window != null)
                        {
                            window.HideSplashAnimation();
                        }

                        WebView2RequestInterceptor.GetInstance().IsInOfflineMode = false;
                        WebView2RequestInterceptor.GetInstance().UntrustedNetwork = false;

                        // If online is not supported, do not need to refresh since it will stay offline, if ShowConect is called, webview2 will stay blank.
                        if (AppConfiguration.Instance.OnlineSupported)
                        {
                            // The connect animation is shown only when a refresh follows. Without
                            // online support the view stays offline, and no DOMContentLoaded would
                            // come to remove the animation.
                            ShowConnectAnimation();
                            VantageAPI.Instance.Shell.Refresh();
                        }
                    }
                });
            }
            _networkPreState = state;
        }

        #region WV2 Code Integrity

        /// <summary>
        /// Worked cases: flag not "true" returns false. Flag "true" but not agreed returns false.
        /// Flag and agreement present, 60 days passed and no earlier retry: one re-enable, which
        /// writes the flag "false" and TriedReEnableCodeIntegrity "true" and returns false. After
        /// that retry, every later launch with the flag set returns true, because
        /// TriedReEnableCodeIntegrity is never cleared here.
        /// </summary>
        private bool NeedDisableCodeIntegrity()
        {
            if (!IsDisableWv2RendererCodeIntegrityFlagExist())
            {
                LogUtil.Logger.Info("NeedDisableWv2RendererCodeIntegrity: false");
                return false;
            }

            if (HasAgreedToDisableCodeIntegrity())
            {
                if (!HasTriedLaunchVantageWithCodeIntegrityEnabled() && 
                    IsDisableCodeIntegrityFor60Days())
                {
                    LogUtil.Logger.Info("RendererCodeIntegrity disabled for 60 days, try to re-enable code integrity to see if the issue has been resolved.");
                    AddinSettingHelper.WriteCurrentUser("NeedDisableWv2RendererCodeIntegrity", "false");
                    AddinSettingHelper.WriteCurrentUser("TriedReEnableCodeIntegrity", "true");
                    return false;
                }
                LogUtil.Logger.Info("NeedDisableCodeIntegrity: true, will launch Vantage with RendererCodeIntegrity disabled.");
                return true;
            }
            return false;
        }

        private bool IsDisableCodeIntegrityFor60Days()
        {
            try
            {
                var dateTimeStr = AddinSettingHelper.ReadCurrentUser("AgreeDisableCodeIntegrityTime");
                if (!string.IsNullOrEmpty(dateTimeStr))
                {
                    // The value is written as "yyyy-MM-dd" and parsed as local midnight with the
                    // current culture. The 60 days are therefore counted from the start of the
                    // agreement day: 59.9 days returns false and 60.0 returns true. A missing or
                    // unparsable value returns false.
                    var dateTime = DateTime.Parse(dateTimeStr);
                    var difference = DateTime.Now - dateTime;
                    return difference.TotalDays >= 60;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Exception while IsDisableCodeIntegrityMoreThan60Days. ErrMsg: " + ex.Message);
            }
            
            return false;
        }

        private bool IsDisableWv2RendererCodeIntegrityFlagExist()
        {
            var res = AddinSettingHelper.ReadCurrentUser("NeedDisableWv2RendererCodeIntegrity");
            // Ordinal, case-sensitive comparison, so only the exact text "true" counts. "True" or
            // "1" is treated as false. The same rule holds for the two readers below.
            return !string.IsNullOrWhiteSpace(res) && "true".Equals(res);
        }
        
        private bool HasTriedLaunchVantageWithCodeIntegrityEnabled()
        {
            var res = AddinSettingHelper.ReadCurrentUser("TriedReEnableCodeIntegrity");
            return !string.IsNullOrWhiteSpace(res) && "true".Equals(res);
        }

        private bool HasAgreedToDisableCodeIntegrity()
        {
            var res = AddinSettingHelper.ReadCurrentUser("AgreeDisableCodeIntegrity");
            return !string.IsNullOrWhiteSpace(res) && "true".Equals(res);
        }
        #endregion

        #region Metrics
        private void SendWebView2ProcessFailedMetrics(CoreWebView2ProcessFailedEventArgs e)
        {
            LogUtil.Logger.Error($"CoreWebView2_ProcessFailed. ProcessDescription: {e.ProcessDescription}, ExitCode: {e.ExitCode}, ProcessFailedKind: {e.ProcessFailedKind}, Reason: {e.Reason}");
            // Values are copied out of the event args and the event is built on the calling
            // thread, so the pool thread works with no event-args object.
            var failureKind = $"{e.ProcessFailedKind}";
            var exitCode = e.ExitCode;
            var reason = $"{e.Reason}";
            var evt = MetricEventCreator.DiagnosticsMetricsCreator.ConstructWv2ProcessFailedMetrics(failureKind, exitCode, reason);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                DeliveryHelper.SendWithGTA(evt);
            });
        }
        #endregion

        #region Unhappy cases

        private void StopNavigation()
        {
            try
            {
                // Any exception from stopping is logged, so the callers' fallback steps after
                // StopNavigation still run.
                this.webView.Stop();
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Exception while StopNavigation. ErrMsg: " + ex.Message);
            }
        }

        private void HandleWv2CodeIntegrityError()
        {
            LogUtil.Logger.Info("Vantage was not able to load the webpage due to code integrity issue.");

            // ForceReCreateWebView is set and the flag is stored before any dialog. The next
            // launch therefore disables renderer code integrity if the user has agreed, now or
            // earlier.
            VantageAPI.Instance.Shell.ForceReCreateWebView = true;
            AddinSettingHelper.WriteCurrentUser("NeedDisableWv2RendererCodeIntegrity", "true");
            // With an earlier agreement there is no dialog: the app relaunches through its own URI
            // scheme with the AppId, and the stored flag takes effect on that launch.
            if (HasAgreedToDisableCodeIntegrity())
            {
                VantageAPI.Instance.Launcher.LaunchUriAsync("evritra-vantage3:", AppConfiguration.Instance.AppId);
            }
            else
            {
                VantageUiDispatcher.Run(() =>
                {
                    ThreadPool.QueueUserWorkItem(_ => { DeliveryHelper.SendWithGTA(MetricEventCreator.VantageShellMetricsCreator.CreateWebView2ExceptionCodeIntegrityItemViewMetrics()); });
                    var dialogContentResult = VantageConfirmationDialog.Show(GarneVel.Resources.Resources.WebView2ExceptionDialog_Title, GarneVel.Resources.Resources.WebView2ExceptionPage_RendererCodeIntegrityMsg.Replace("GarneVel", AppIdentify.GetProductName()),
                        GarneVel.Resources.Resources.WebView2ExceptionPage_RendererCodeIntegrityMsg_OKBtnTxt, GarneVel.Resources.Resources.LaterBtnTxt, true);
                    if (dialogContentResult == ContentDialogResult.Primary)
                    {
                        // Order matters here. The ProcessFailed handler is detached first so the
                        // processes destroyed and killed next can't start this flow again. The
                        // agreement and its date are saved before the relaunch reads them.
                        RemoveProcessFailedEventHandler();
                        webView.Destroy();
                        ProcessUtil.KillVantageWv2Processes();
                        AddinSettingHelper.WriteCurrentUser("AgreeDisableCodeIntegrity", "true");
                        // This format is what IsDisableCodeIntegrityFor60Days parses later.
                        AddinSettingHelper.WriteCurrentUser("AgreeDisableCodeIntegrityTime", DateTime.Now.ToString("yyyy-MM-dd"));
                        VantageAPI.Instance.Launcher.LaunchUriAsync("evritra-vantage3:", AppConfiguration.Instance.AppId);

                        ThreadPool.QueueUserWorkItem(_ => { DeliveryHelper.SendWithGTA(MetricEventCreator.VantageShellMetricsCreator.CreateCodeIntegrityFeatureClickMetrics("OK")); });
                        return;
                    }
                    else if (dialogContentResult == ContentDialogResult.Secondary)
                    {
                        DeliveryHelper.SendWithGTA(MetricEventCreator.VantageShellMetricsCreator.CreateCodeIntegrityFeatureClickMetrics("Close"));
                    }
                    else if (dialogContentResult == ContentDialogResult.Close)
                    {
                        DeliveryHelper.SendWithGTA(MetricEventCreator.VantageShellMetricsCreator.CreateCodeIntegrityFeatureClickMetrics("Later"));
                    }
                    // Every result other than Primary, including any unexpected value, ends in
                    // shutdown after its metric.
                    Application.Current.Shutdown();
                });
            }
        }

        private void HandleWv2CommonError()
        {
            // Set before the dialog, so the shell recreates the browser control whatever the user
            // chooses.
            VantageAPI.Instance.Shell.ForceReCreateWebView = true;
            VantageUiDispatcher.Run(async () =>
            {
                ThreadPool.QueueUserWorkItem(_ => { DeliveryHelper.SendWithGTA(MetricEventCreator.VantageShellMetricsCreator.CreateWebView2ExceptionItemViewMetrics()); });
                string title = GarneVel.Resources.Resources.WebView2ExceptionDialog_Title;
                string content = GarneVel.Resources.Resources.WebView2ExceptionDialog_CommonContent;
                string primaryBtn = GarneVel.Resources.Resources.WebView2ExceptionDialog_RestartVantageBtnTxt;
                ContentDialogResult dialogContentResult;
   
                // The report button is offered only when the feedback app is installed; otherwise
                // the secondary text is empty.
                if (await FeedBackHubHelper.IsFeedbackHubInstalledAsync())
                {
                    string secondaryBtn = GarneVel.Resources.Resources.WebView2ExceptionDialog_ReportIssueBtnTxt;
                    // Show Restart vantage and report issue two buttons.
                    dialogContentResult = VantageConfirmationDialog.Show(title, content, primaryBtn, secondaryBtn, true);
                }
                else
                {
                    // Show only restart btn.
                    dialogContentResult = VantageConfirmationDialog.Show(title, content, primaryBtn, String.Empty, true);
                }

                if (dialogContentResult == ContentDialogResult.Primary)
                {
                    ThreadPool.QueueUserWorkItem(_ => { DeliveryHelper.SendWithGTA(MetricEventCreator.VantageShellMetricsCreator.CreateWV2CommonErrorFeatureClickMetrics("RestartVantage")); });
                    // Same teardown order as the code-integrity flow: detach ProcessFailed,
                    // destroy, kill the processes, then relaunch through the app URI. This branch
                    // doesn't call Shutdown.
                    RemoveProcessFailedEventHandler();
                    webView.Destroy();
                    ProcessUtil.KillVantageWv2Processes();
                    VantageAPI.Instance.Launcher.LaunchUriAsync("evritra-vantage3:", AppConfiguration.Instance.AppId);
                }
                else if (dialogContentResult == ContentDialogResult.Secondary)
                {
                    ThreadPool.QueueUserWorkItem(_ => { DeliveryHelper.SendWithGTA(MetricEventCreator.VantageShellMetricsCreator.CreateWV2CommonErrorFeatureClickMetrics("ReportIssue")); });
                    // Shutdown waits until the feedback launch has been awaited.
                    await FeedBackHubHelper.LaunchMSFeedbackAsync();
                    Application.Current.Shutdown();
                }
                else if (dialogContentResult == ContentDialogResult.Close)
                {
                    ThreadPool.QueueUserWorkItem(_ => { DeliveryHelper.SendWithGTA(MetricEventCreator.VantageShellMetricsCreator.CreateWV2CommonErrorFeatureClickMetrics("Close")); });
                    Application.Current.Shutdown();
                }
            });
           
        }
        
        #endregion

        #region Navigation

        private void Navigate()
        {
            // Runs on a pool thread because WaitOne blocks until InitWebView signals. Calling this
            // on the UI thread before initialization would deadlock, since initialization
            // continues on that thread.
            Task.Run(
                async () =>
                {
                    LogUtil.Logger.Info("Enter Navigate");
                    _webViewInitializedEvent.WaitOne();
                    LogUtil.Logger.Info("Navigate webView initialized");

                    // ForceRefresh is consumed once. The redirect handler is cleared and
                    // "about:blank" is loaded through the navigation gate, so the real URL below
                    // waits for that blank page to complete.
                    if (DependencyAgent.ForceRefresh)
                    {
                        DependencyAgent.ForceRefresh = false;
                        VantageAPI.Instance.Shell.SetRedirectUrlHandler(null);
                        await WebView2Navigate("about:blank");
                    }

                    if (!NetworkMonitorService.Instance.LastNetworkAvailable)
                    {
                        WebView2RequestInterceptor.GetInstance().IsInOfflineMode = true;
                        _offlineReason = "NetworkNotAvailable";
                    }
                    else
                    {
                        // One chained assignment sets both flags from the pin check. A failed pin
                        // sets both to true with reason "CertPinFailed", and a passed pin sets
                        // both to false. With the network down, only IsInOfflineMode is set and
                        // UntrustedNetwork keeps its earlier value.
                        WebView2RequestInterceptor.GetInstance().IsInOfflineMode = 
                        WebView2RequestInterceptor.GetInstance().UntrustedNetwork = !await CertValidatorHelper.Instance.GetCertPinResultAsync();
                        if (WebView2RequestInterceptor.GetInstance().UntrustedNetwork)
                        {
                            _offlineReason = "CertPinFailed";
                        }
                    }

                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        LogUtil.Logger.Info($"Navigate. IsInOfflineMode: {WebView2RequestInterceptor.GetInstance().IsInOfflineMode}, UntrustedNetwork:{WebView2RequestInterceptor.GetInstance().UntrustedNetwork}");
                        DeliveryHelper.SendWithShell(MetricEventCreator.AppLaunchMetricsCreator.CreateNavigationStartEvent(_url, WebView2RequestInterceptor.GetInstance().IsInOfflineMode, _offlineReason));
                    });

                    // The timeout timer is requested only when online mode is supported, because
                    // an offline-only app has nothing to fall back to.
                    NavigateUrl(_url, AppConfiguration.Instance.OnlineSupported);
                });
        }

        private void ForceNavigateOffline(string offlineReason)
        {
            LogUtil.Logger.Info("ForceNavigateOffline: " + offlineReason);

            _offlineReason = offlineReason;

            // Both flags are set before navigating, so the interceptor serves local content. The
            // response and completion handlers also see the view as offline and don't fall back
            // again.
            WebView2RequestInterceptor.GetInstance().IsInOfflineMode =
                WebView2RequestInterceptor.GetInstance().UntrustedNetwork = true;

            ThreadPool.QueueUserWorkItem(_ =>
            {
                DeliveryHelper.SendWithShell(MetricEventCreator.AppLaunchMetricsCreator.CreateNavigationStartEvent(_url, true, _offlineReason));
            });

            // Clearing the redirect handler before NavigateUrl means the shell's redirect can't
            // capture this offline load.
            VantageAPI.Instance.Shell.SetRedirectUrlHandler(null); 
            // timeOut is false, so an offline load never starts the timer and a timeout can't send
            // it offline again.
            NavigateUrl(_url, false);
        }

        private async Task WebView2Navigate(string url)
        {
            await Task.Run(async () =>
            {
                // An empty URL returns without touching the gate, so it doesn't block later
                // navigations.
                if (string.IsNullOrEmpty(url)) { return; }

                // Waits for the previous navigation to complete, then closes the gate for this
                // one. The navigation itself is dispatched to the UI thread because the control
                // may only be used there.
                _webViewCanNavigate.WaitOne();
                _webViewCanNavigate.Reset();

                await VantageUiDispatcher.RunAsync(new UiDispatcherAction(() =>
                {
                    LogUtil.Logger.Info($"WebView2Navigate: {url}");
                    if(webView.CoreWebView2 != null)
                    {
                        webView.CoreWebView2.Navigate(url);
                    }
                    else
                    {
                        // Before the core exists, setting Source makes the WPF control start its
                        // own initialization and navigate once it is ready.
                        webView.Source = new Uri(url);
                    }
                }));
            });
               
        }

        private void NavigateUrl(string url, bool timeOut)
        {
            VantageUiDispatcher.Run(async () =>
            {
                // An empty URL falls back to RouteRoot.
                if (string.IsNullOrWhiteSpace(url))
                {
                    url = ConfigAgent.RouteRoot;
                }

                // Replace changes every occurrence of the substring "main". The result is
                // "commercial" in the commercial build and the configured entry app name
                // otherwise; for example, ".../main/index.html" with entry app "home" becomes
                // ".../home/index.html".
                url = AppIdentify.IsCommercialVantage() ? url?.Replace("main", "commercial") : url?.Replace("main", ConfigAgent.EntryApp);

                LogUtil.Logger.Info($"ShellPerformanceLog: WV2Navigate: {url}, timeOut: {timeOut}");

                VantageAPI.Instance.StartUpInfo.Wv2NaviTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

                // The shell's redirect handler gets the first chance. Direct navigation, the
                // server pre-request and the timer happen only when RedirectUrl returns false.
                if (!VantageAPI.Instance.Shell.RedirectUrl(url)) //redirect failed or doesn't hit redirect url hanlder
                {
                    LogUtil.Logger.Info("RedirectUrl failed, navigate directly");

                    if (AppConfiguration.Instance.OnlineSupported) //ForceSendRequestToServer only when online is supported
                    {
                        // Fire-and-forget: the request runs on its own task alongside the
                        // navigation below and is not awaited.
                        ForceSendRequestToServer(url);
                    }

                    await WebView2Navigate(url);

                    if (timeOut) //avoid stop timer by disable button event, which will stop the timer
                    {
                        StartLoadingTimeOutTimer();
                    }
                }
            });
        }

        /// <summary>
        /// Workaround for webview2 can't get response when Fiddler is on.
        /// Send to RetryAfter index.html with shallow request then webview2 can get response.
        /// </summary>
        private void ForceSendRequestToServer(string url)
        {
            // The response is discarded, and any failure, including an invalid URL, is only
            // logged. The x-app-map header is added only when the config has an app map to
            // serialize.
            Task.Run(async () =>
            {
                try
                {
                    if (string.IsNullOrEmpty(url)) { return; }

                    using var httpClient = new HttpClient();

                    using var request = new HttpRequestMessage(
                        HttpMethod.Get,
                        new Uri(url));

                    request.Headers.Add("x-build", "stable");
                    request.Headers.Add("x-shell", "V2");
                    request.Headers.Add("x-ab-params", MicroFrontEndsHelper.GetInstance().GetAbParams());

                    var json = ConfigAgent.Config?.Headers?.AppMap?.ToJson();
                    if(json != null)
                    {
                        request.Headers.Add("x-app-map", json);
                    }

                    await httpClient.SendRequestAsync(request);
                }
                catch (Exception ex)
                {
                    LogUtil.Logger.Error("Exception while ForceSendRequestToServer. ErrMsg: " + ex.Message);
                }
            });
        }

        private async Task OverrideUserAgentDataAsync()
        {
            try
            {
                // The DevTools Protocol call is made only when the core exists. Any failure is
                // logged and navigation still goes ahead with the default user agent.
                if (webView.CoreWebView2 != null)
                {
                    await webView.CoreWebView2.CallDevToolsProtocolMethodAsync(
                        WebView2DevToolsProtocolHelper.SetUserAgentOverride,
                        WebView2DevToolsProtocolHelper.GetUserAgentData());
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Exception while OverrideUserAgentDataAsync. ErrMsg: " + ex.Message);
            }
        }

        private void RemoveProcessFailedEventHandler()
        {
            try
            {
                // Detaching before Destroy and the process kill keeps those deliberate exits from
                // raising ProcessFailed and opening another error dialog.
                if (webView.CoreWebView2 != null)
                {
                    webView.CoreWebView2.ProcessFailed -= CoreWebView2_ProcessFailed;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Exception while RemoveProcessFailedEventHandler. ErrMsg: " + ex.Message);
            }
        }

       #endregion

        private bool IsRemoteDebuggingPortEnabled()
        {
            try
            {
                var registryHelper = new RegistryHelper();
                var debuggingPortEnabled = registryHelper.QueryValue(
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Evritra\VantageService",
                    "DebuggingPortEnabled", true);

                // Only the text "true", compared case-insensitively, turns the port on. A missing
                // value or a failed read returns false.
                if (!string.IsNullOrEmpty(debuggingPortEnabled) && debuggingPortEnabled.Equals(@"true", StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;    
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Exception while IsRemoteDebuggingPortEnabled. ErrMsg: " + ex.Message);
            }
            return false;    
        }

        private bool IsGpuAccelerationEnable() => VantageAPI.Instance.Shell.GetGpuAccelerationEnabled();

        private CoreWebView2Controller GetWebView2Controller()
        {
            // The controller is read from the WebView2 class's non-public instance property by
            // reflection. If the property isn't found, or its value isn't a
            // CoreWebView2Controller, null is returned and the caller skips hooking
            // AcceleratorKeyPressed.
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            PropertyInfo propertyInfo = typeof(Microsoft.Web.WebView2.Wpf.WebView2).GetProperty("CoreWebView2Controller", flags);
            if (propertyInfo != null)
            {
                return propertyInfo.GetValue(webView) as CoreWebView2Controller;
            }
            return null;
        }
    }
}
