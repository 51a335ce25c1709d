/*
 * Acts as the single root object handed to script through COM, exposing feature components as
 * properties plus a few direct calls. The private constructor and static Instance mean only one
 * object exists. Most component properties build or fetch their component on first read and keep
 * it in a backing field, so later reads return the same object; MediaCapture and
 * CreateCaptureWrapper instead construct a new wrapper every time. Asynchronous calls report
 * through COMHelper.InvokeJsCallBack with separate result and exception callbacks, the exception
 * payload being JSON with message and code.
 */
using System;
using System.Media;
using System.Runtime.InteropServices;
using System.Threading;
using GarneVel.InjectionObject.Components;
using GarneVel.Utilities;
using GarneVel.Utilities.COM;
using GarneVelMediaCaptureWrapper = GarneVel.InjectionObject.Components.MediaCaptureWrapper;
using SerializeUtil = Evritra.VantageService.Utilities.SerializeUtil;
using Microsoft.Win32;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.WinRTHelper;
using GarneVel.Features.Network;
using GarneVel.Features.Metrics.Services;
using GarneVel.InjectionObject.Components.RpcClients;
using GarneVel.VantageX.InjectionObject;

namespace GarneVel.InjectionObject
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class VantageAPI
    {
        /// <summary>
        /// Fixed JSON string of capability flags that the script side can parse; both flags are
        /// true.
        /// </summary>
        public string FeatureChanges { get; } =
            "{\"iframeDeleteSupport\":true,\"httpTimeoutSupport\":true}";

        private VantageAPI()
        {
            // Evaluated once here, so RunAsUwp keeps the same value for the object's lifetime.
            RunAsUwp = WinRtUtil.IsInAppContainer;
        }

        public bool RunAsUwp { get; }

        public static VantageAPI Instance { get; } = new VantageAPI();

        private LogWrapper _logger;
        /// <summary>
        /// Created on first read and reused; the same ??= pattern backs most component properties
        /// below.
        /// </summary>
        public LogWrapper Logger => _logger ??= new LogWrapper();

        private StartUpInfo _startUpInfo;
        public StartUpInfo StartUpInfo => _startUpInfo ??= new StartUpInfo();

        private NetworkMonitor _networkMonitor;
        public NetworkMonitor NetworkMonitor => _networkMonitor ??= new NetworkMonitor(NetworkMonitorService.Instance);

        private MiscWrapper _misc;
        public MiscWrapper Misc => _misc ??= new MiscWrapper();

        private LauncherWrapper _launcher;
        public LauncherWrapper Launcher => _launcher ??= new LauncherWrapper();

        private GeoLocatorWrapper _geoLocator;
        public GeoLocatorWrapper GeoLocator => _geoLocator ??= new GeoLocatorWrapper();

        private HttpClientWrapper _httpClient;
        public HttpClientWrapper HttpClient => _httpClient ??= new HttpClientWrapper();

        private MetricsClient _metricsClient;
        public MetricsClient MetricsClient => _metricsClient ??= new MetricsClient(MetricsDeliveryService.Instance);

        private MSStore _msStore;
        public MSStore MSStore => _msStore ??= new MSStore();

        private Shell _shell;
        public Shell Shell => _shell ??= new Shell();

        private FileIO _fileIo;
        public FileIO FileIo => _fileIo ??= new FileIO();

        private CookieManager _cookieManager;
        public CookieManager CookieManager => _cookieManager ??= new CookieManager();

        /// <summary>
        /// Not created here; it stays null until code in this assembly sets it.
        /// </summary>
        public WebviewPopup WebviewPopup { get; internal set; }

        /// <summary>
        /// Unlike the cached properties, each read builds a new wrapper, so two reads yield two
        /// separate objects.
        /// </summary>
        public GarneVelMediaCaptureWrapper MediaCapture
            => new GarneVelMediaCaptureWrapper();

        private DeviceManager _deviceManager;
        public DeviceManager DeviceManager => _deviceManager ??= new DeviceManager();

        private PowerManagerWrapper _powerManager;
        public PowerManagerWrapper PowerManager => _powerManager ??= new PowerManagerWrapper();

        private AudioClient _audioClient;
        public AudioClient AudioClient
        {
            get
            {
                if (_audioClient == null)
                {
                    // Caches whatever AudioClient.GetInstance returns; if that is null, the next
                    // read calls it again.
                    _audioClient = AudioClient.GetInstance();
                }
                return _audioClient;
            }
        }

        private DolbyFusionRpcClient _dolbyFusionRpcClient;
        public DolbyFusionRpcClient DolbyFusionRpcClient
        {
            get
            {
                // Holds a reference to the shared Instance rather than creating a client of its
                // own.
                if (_dolbyFusionRpcClient == null)
                    _dolbyFusionRpcClient = GarneVel.InjectionObject.Components.RpcClients.DolbyFusionRpcClient.Instance;
                return _dolbyFusionRpcClient;
            }
        }

        private DolbyRpcClient _dolbyRpcClient;
        public DolbyRpcClient DolbyRpcClient
        {
            get
            {
                if (_dolbyRpcClient == null)
                {
                    _dolbyRpcClient = GarneVel.InjectionObject.Components.RpcClients.DolbyRpcClient.Instance;
                }

                return _dolbyRpcClient;
            }
        }

        private GarneVel.InjectionObject.Components.RpcClients.HumanPresenceDetectionRpcClient _humanPresenceDetectionRpcClient;

        public GarneVel.InjectionObject.Components.RpcClients.HumanPresenceDetectionRpcClient HumanPresenceDetectionRpcClient
        {
            get
            {
                if (_humanPresenceDetectionRpcClient == null)
                {
                    _humanPresenceDetectionRpcClient = new GarneVel.InjectionObject.Components.RpcClients.HumanPresenceDetectionRpcClient();
                }
                return _humanPresenceDetectionRpcClient;
            }
        }
        private PowerClient _powerClient;
        public PowerClient PowerClient
        {
            get
            {
                if (_powerClient == null)
                {
                    _powerClient = new PowerClient();
                }
                return _powerClient;
            }
        }

        private HotkeyWrapper _hotkey;
        public HotkeyWrapper Hotkey => _hotkey ??= new HotkeyWrapper();

        public VantageRpcClientWrapper VantageRpcClient
        {
            get
            {
                if (_vantageRpcClient == null)
                {
                    _vantageRpcClient = new VantageRpcClientWrapper();
                }
                return _vantageRpcClient;
            }
        }

        private VantageRpcClientWrapper _vantageRpcClient;
        private AIOHumanPresenceDetectionRpcClient _aioHumanPresenceDetectionRpcClient;

        public AIOHumanPresenceDetectionRpcClient AIOHumanPresenceDetectionRpcClient
        {
            get
            {
                if (_aioHumanPresenceDetectionRpcClient == null)
                {
                    _aioHumanPresenceDetectionRpcClient = new AIOHumanPresenceDetectionRpcClient();
                }
                return _aioHumanPresenceDetectionRpcClient;
            }
        }

        private CertPinWrapper _certPinWrapper;
        public CertPinWrapper CertPin
        {
            get
            {
                if (_certPinWrapper == null)
                {
                    _certPinWrapper = new CertPinWrapper();
                }
                return _certPinWrapper;
            }
        }

        // Create capture wrapper at function call for reset configured media capture components.
        public GarneVelMediaCaptureWrapper CreateCaptureWrapper()
        {
            return new GarneVelMediaCaptureWrapper();
        }


        /// <summary>
        /// Logs, then ends the WPF application through Application.Current.
        /// </summary>
        public void ExitApp()
        {
            Logger.Info("Exit App from Webapp");
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Only two keys are recognized and matching is case-sensitive; any other key, including
        /// null, throws an Exception whose message is "property not available".
        /// </summary>
        public object GetExtraProperty(string key)
        {
            switch (key)
            {
                case "ShellPerformanceInfo":
                    return StartUpInfo.ShellPerformanceInfo;
                case "VantageShellMemoryUsage":
                    return MemoryUsageHelper.GetVantageShellMemoryUsage();
                default:
                    throw new Exception("property not available");
            }
        }

        /// <summary>
        /// Runs the lookup on a thread-pool thread and returns at once, so neither callback fires
        /// before this method returns. A bad key reaches exceptionCallback as {"message":"property
        /// not available","code":...} with code taken from the exception's HResult; an exception
        /// thrown by resultCallback itself is also routed there.
        /// </summary>
        public void GetExtraPropertyAsync(string key, [MarshalAs(UnmanagedType.IDispatch)] object resultCallback,
            [MarshalAs(UnmanagedType.IDispatch)] object exceptionCallback)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    var result = GetExtraProperty(key);
                    COMHelper.InvokeJsCallBack(resultCallback, result);
                }
                catch (Exception e)
                {
                    COMHelper.InvokeJsCallBack(exceptionCallback,
                        SerializeUtil.SerializeUtil.ToJson(new
                        {
                            message = e.Message,
                            code = e.HResult
                        }));
                }
            });
        }

        /// <summary>
        /// Runs synchronously on the caller's thread, unlike GetExtraPropertyAsync. The int is
        /// widened to an IntPtr handle, and WindowUtil's result goes to resultCallback; failures
        /// are logged with the handle and sent to exceptionCallback as the same message and code
        /// JSON.
        /// </summary>
        public void BringWindowToTop(int winHandle, [MarshalAs(UnmanagedType.IDispatch)] object resultCallback,
            [MarshalAs(UnmanagedType.IDispatch)] object exceptionCallback)
        {
            var hWnd = new IntPtr(winHandle);
            try
            {
                var result = WindowUtil.BringWindowToTop(hWnd);
                COMHelper.InvokeJsCallBack(resultCallback, result);
            }
            catch (Exception e)
            {
                Logger.Warn($"Bring window to top - {winHandle}: {e.Message}");
                COMHelper.InvokeJsCallBack(exceptionCallback,
                  SerializeUtil.SerializeUtil.ToJson(new
                  {
                      message = e.Message,
                      code = e.HResult
                  }));
            }
        }

        /// <summary>
        /// Plays the sound registered for soundName through SoundPlayer, which starts playback
        /// without waiting for it to finish. When no path is found, the path is empty, or lookup or
        /// playback throws, control falls through to the generic beep; on non-Windows systems
        /// nothing plays.
        /// </summary>
        public void PlaySystemSound(string soundName)
        {
            try
            {
                if (OperatingSystem.IsWindows())
                {
                    string sound = GetSystemSoundPath(soundName);
                    if (!string.IsNullOrEmpty(sound))
                    {
                        var player = new SoundPlayer(sound);
                        player.Play();
                        // Returning skips the fallback beep once a registered sound has started.
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Warn("Failed to play system sound: " + e.Message);
            }

            if (OperatingSystem.IsWindows())
            {
                SystemSounds.Beep.Play();
            }
        }

        /// <summary>
        /// Looks under HKCU\AppEvents\Schemes\Apps\.Default for a subkey whose name matches
        /// soundName ignoring case, then reads the default value of its .Current subkey. For
        /// soundName "systemasterisk", a subkey named SystemAsterisk matches and its .Current
        /// default value is returned. Null comes back when the root key, the match or .Current is
        /// missing, or when the value is not a string.
        /// </summary>
        private string GetSystemSoundPath(string soundName)
        {
            if (OperatingSystem.IsWindows())
            {
                using var key = Registry.CurrentUser.OpenSubKey(@"AppEvents\Schemes\Apps\.Default");
                if (key == null)
                {
                    return null;
                }

                foreach (var subKeyName in key.GetSubKeyNames())
                {
                    // A null soundName throws here once any subkey exists; PlaySystemSound catches
                    // that and beeps.
                    if (soundName.Equals(subKeyName, StringComparison.OrdinalIgnoreCase))
                    {
                        using var soundKey = key.OpenSubKey(subKeyName);
                        using var currentKey = soundKey?.OpenSubKey(".Current");
                        return currentKey?.GetValue(null) as string;
                    }
                }

                return null;
            }
            return null;
        }
    }
}
