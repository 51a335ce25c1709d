/*
 * Runs the process: Run sets the UI culture, refuses to start when elevated under an account that
 * is not of administrator type, records the start time and registers a per-user instance. The
 * primary instance hooks activation, toast and package-change handlers and starts certificate
 * checks and an update request in the background; a secondary instance forwards its activation and
 * returns. Two events coordinate threads: UiRequiredEvent is set when an activation needs the UI,
 * and UiReadyEvent is set just before the WPF app runs, so OnActivated blocks until then. The
 * instance registration is released on the way out.
 */
using GarneVel.Config;
using GarneVel.InjectionObject;
using GarneVel;
using GarneVel.Protocol.GenericTaskHandler;
using GarneVel.Utilities;
using Microsoft.Toolkit.Uwp.Notifications;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.Impersonate;
using Evritra.VantageService.Utilities.SerializeUtil;
using Evritra.VantageService.Utilities.WinRTHelper;
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using GarneVel.Resources;
using GarneVel.Views.Dialog;
using DeviceInformation = Evritra.VantageService.Utilities.DeviceInformation;

namespace GarneVel
{
    public class VantageProgram
    {
        /// <summary>
        /// Set in Run just before _app.Run(); OnActivated waits on it with no timeout, so
        /// activations that arrive earlier each hold a pool thread until then.
        /// </summary>
        private static readonly ManualResetEventSlim UiReadyEvent = new ManualResetEventSlim(false);
        /// <summary>
        /// Waited on only in a toast-launched process: Run blocks up to 10 minutes for an
        /// activation that needs the UI and returns without showing it if none arrives.
        /// </summary>
        private static readonly ManualResetEventSlim UiRequiredEvent = new ManualResetEventSlim(false);
        private static VantageApplication _app;
        private static VantageAppInstance _keyAppInstance;
        private static VantageActivationArgs _activationArgs;
        private static PackageCatalog _packageCatalog;
        private static bool _isToastActivated;

        protected static void Run(string[] args, VantageApplication app)
        {
            //language
            SetUiCulture();

            // Elevation is accepted only when the account is of administrator type; otherwise a
            // message box is shown and Run returns before any instance is registered.
            if (ImpersonateHelper.IsAdministrator())
            {
                if (!AccountsHelper.IsCurrentAccountAdministratorType())
                {
                    VantageMessageBox.Show(
                        Resources.Resources.CannotRunByAdmin_Content,
                        Resources.Resources.CannotRunByAdmin_Title,
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.None);
                    return;
                }
            }

            VantageAPI.Instance.StartUpInfo.AppStartTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            
            _app = app;
            // Only the first argument is checked; "-ToastActivated" in any other position counts
            // as a normal launch.
            _isToastActivated = args.FirstOrDefault() == "-ToastActivated";
            _keyAppInstance = VantageAppInstance.FindOrRegisterInstanceForKey(Environment.UserName);

            // Disposed in the finally below, so UnRegister runs on every return path after
            // registration, including the early returns for the timeout and for redirection.
            var killApp = new DisposeAction(() =>
            {
                _keyAppInstance.UnRegister();
            });

            try
            {
                // A raised minimum lets several blocking pool items, such as OnActivated waiting
                // for the UI and the startup checks, get threads without the pool's gradual thread
                // injection.
                ThreadPool.SetMinThreads(10, 10);

                // Only the primary sets up handlers and background checks; a secondary process
                // just forwards its activation and leaves.
                if (_keyAppInstance.IsCurrentInstance)
                {
                    SetupFirstInstanceEventHandlers();
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        // These three run one after another on a single pool thread; CheckUpdate
                        // queues its own task and returns.
                        RootCertDetector.Instance.CheckRootCertValidTask();
                        CertValidatorHelper.Instance.ValidateCertificate(ConfigAgent.RouteRoot);
                        CheckUpdate();
                    });
                }

                // A toast launch brings no usable arguments; the process waits until
                // OnToastActivated, RedirectActivationTo, Activated and OnActivated together set
                // UiRequiredEvent. Background toasts return from OnActivated before setting it, so
                // the wait times out and the process leaves without UI.
                if (_isToastActivated)
                {
                    //UIRequiredEvent will time out after 10 minutes
                    if (!UiRequiredEvent.Wait(TimeSpan.FromMinutes(10)))
                    {
                        return;
                    }
                }
                else
                {
                    _activationArgs = GetActivationArgs(args);
                    LogUtil.Logger.Info($"activation kind: {_activationArgs.Kind}, {string.Join(",", args)}");

                    if (_keyAppInstance.IsCurrentInstance)
                    {
                        // Queued rather than called, because OnActivated waits on UiReadyEvent,
                        // which this thread must go on to set.
                        ThreadPool.QueueUserWorkItem(_ => OnActivated(_keyAppInstance, _activationArgs));
                    }
                    else
                    {
                        // A secondary process sends its arguments to the primary and returns; the
                        // finally still unregisters its own server.
                        _keyAppInstance.RedirectActivationTo(_activationArgs);
                        return;
                    }
                }

                // Set before Run because Run blocks until the app exits.
                UiReadyEvent.Set();
                _app.Run();
            }
            finally
            {
                killApp?.Dispose();
            }
        }

        private static void CheckUpdate()
        {
            // Runs the request without blocking the caller; a failed request is logged as an error
            // and not rethrown.
            Task.Run(() =>
            {
                var req = new Request()
                {
                    Contract = "Vantage.UpdateUI",
                    Command = "TriggerUpdate",
                    ClientId = AppIdentify.GetCurrentVantageApp()?.Brand
                };

                // A fixed key shared with the receiving process, unlike the per-user key built in
                // VantageAppInstance.
                var client = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");

                try
                {
                    client.MakeRequest(req.ToJson());
                }
                catch (Exception e)
                {
                    LogUtil.Logger.Error($"check update error: " + e.Message);
                }
            });
        }

        private static void SetupFirstInstanceEventHandlers()
        {
            // Activated is hooked at once so redirected activations are not missed; the toast and
            // package hooks are deferred to the pool.
            if (_keyAppInstance != null)
            {
                _keyAppInstance.Activated += OnActivated;
            }

            ThreadPool.QueueUserWorkItem(_ =>
            {
                //setup toast activation handler
                ToastNotificationManagerCompat.OnActivated += OnToastActivated;

                // Package events are hooked only when RunAsUwp is true; if opening the catalog
                // fails, the error is logged and the app runs without these hooks.
                if (VantageAPI.Instance.RunAsUwp)
                {
                    //setup software uninstall and update handler
                    try
                    {
                        _packageCatalog = PackageCatalog.OpenForCurrentPackage();
                        _packageCatalog.PackageUninstalling += OnQuitRequired;
                        _packageCatalog.PackageUpdating += OnQuitRequired;
                    }
                    catch (Exception e)
                    {
                        LogUtil.Logger.Error($"Exception while setup Vantage installing & uninstalling event handler. ErrMsg: {e.Message}");
                    }
                }
            });
        }

        /// <summary>
        /// Asks the app to shut down on its dispatcher from a task, then after one second kills the
        /// process whether or not shutdown finished; the caller's thread is blocked for that
        /// second.
        /// </summary>
        private static void OnQuitRequired(object sender, object args)
        {
            Task.Run(() =>
            {
                try
                {
                    // A local copy keeps the null check and the lambda on the same reference.
                    var app = _app;
                    app?.Dispatcher.Invoke(() => app.Shutdown());
                }
                catch (Exception e)
                {
                    LogUtil.Logger.Warn(e.Message);
                }
            });

            //before we can implement sth elegant...
            Thread.Sleep(TimeSpan.FromSeconds(1));
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        private static void OnActivated(object sender, VantageActivationArgs args)
        {
            // Only toast activations can be handled without the UI.
            if (args.Kind == Windows.ApplicationModel.Activation.ActivationKind.ToastNotification)
            {
                // Example: Arguments "action=open&activationType=background" give the pair
                // "activationType=background" and the elements ["activationType","background"], so
                // the message is forwarded and the UI is not requested. A pair with no "=" gives
                // one element and is treated the same. The comparison is case-sensitive, so any
                // other value, including "Background", goes on to the UI path.
                var activationTypePair = args.Arguments?.Split('&', StringSplitOptions.RemoveEmptyEntries)
                    .FirstOrDefault(it => it.StartsWith("activationType"));
                if (activationTypePair != null)
                {
                    var elements = activationTypePair.Split('=').Select(x => x.Trim()).ToArray();

                    if (elements.Length <= 1 || elements[1].Equals("background"))
                    {
                        if (!string.IsNullOrEmpty(args.Arguments))
                        {
                            GenericMessageHandler.GetInstance().ForwardToGenericMessaging(args.Arguments);
                        }

                        return;
                    }
                }
            }
            
            try
            {
                // Releases a toast-launched Run first, then waits for UiReadyEvent, so Activate
                // runs only once Run is about to start the app.
                UiRequiredEvent.Set();
                UiReadyEvent.Wait();
                _app?.Activate(args);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error(e.Message);
            }
        }

        /// <summary>
        /// Wired only in the primary, so the request goes to the primary's own server and returns
        /// through ActivationRedirected and OnActivated like any redirected activation.
        /// </summary>
        private static void OnToastActivated(ToastNotificationActivatedEventArgsCompat toastArgs)
        {
            _keyAppInstance?.RedirectActivationTo(new VantageActivationArgs
            {
                Kind = Windows.ApplicationModel.Activation.ActivationKind.ToastNotification,
                Arguments = toastArgs.Argument,
                UserInput = toastArgs.UserInput
            });
        }

        private static VantageActivationArgs GetActivationArgs(string[] args)
        {
            var result = new VantageActivationArgs();
            // Example: ["myapp:open"] parses as an absolute URI and becomes a Protocol activation,
            // while ["--flag","x"] joins to "--flag x", fails to parse and becomes Launch with
            // that string. A lone Windows path such as C:\x also parses as an absolute file URI.
            // Empty args give "", which becomes Launch.
            var concatenated = string.Join(" ", args);

            if (Uri.TryCreate(concatenated, UriKind.Absolute, out var parsedUri))
            {
                result.Kind = Windows.ApplicationModel.Activation.ActivationKind.Protocol;
                result.Uri = parsedUri;
            }
            else
            {
                result.Kind = Windows.ApplicationModel.Activation.ActivationKind.Launch;
                result.Arguments = concatenated;
            }

            return result;
        }

        private static void SetUiCulture()
        {
            try
            {
                // "en" is used only when the locale is null; an unknown locale name makes
                // CultureInfo throw, which is logged and leaves the thread's culture unchanged.
                var culture = new CultureInfo(DeviceInformation.Device.Os.CurrentLocale ?? "en");
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"Exception while SetUiCulture. ErrMsg: {e.Message}");
            }
        }
    }
}
