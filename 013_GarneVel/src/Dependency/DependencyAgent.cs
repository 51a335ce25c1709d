/*
 * Works out whether three prerequisites are ready (a background service, reached over RPC and held
 * to a minimum version; the WebView2 runtime; a root certificate) and, when they are not, drives
 * their installation through an external DeployAssistant process. On launch, HandleLaunchAsync
 * either navigates straight to the requested URL or caches it and goes to InstallDependencies.
 * InstallDependencies runs host hooks and a consent prompt, then waits up to 20 minutes on
 * TriggerDeploymentAndWaitResult. Progress callbacks and final RPC results fill the shared static
 * Last* properties, which ReportFailure and the metrics code also use. IsDependencyReady must run
 * before the install paths, because they pass the InstalledSvcVer it sets to the hooks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Features.Metrics.Helper;
using GarneVel;
using GarneVel.RpcCommon;
using Evritra.VantageService.Utilities;
using GarneVel.Config;
using GarneVel.Features.Metrics.MetricEventCreator;
using GarneVel.InjectionObject;
using GarneVel.Protocol;
using GarneVel.Utilities;
using Windows.Data.Json;

namespace GarneVel.Dependency;

/// <summary>
/// Has only static members, so every caller in the process shares the same version, cached URL,
/// progress and error values.
/// </summary>
public sealed class DependencyAgent
{
    /// <summary>
    /// Used only for the readiness query in IsDependencyReady; deployment commands go through
    /// RpcClient on DpRpcEndpoint instead.
    /// </summary>
    private static readonly IDependencyRpcAgent DependencyRpcAgent = new DependencyRpcAgent();
    private static readonly IAppVersionDetector AppxVersionDetector = new AppxSvcVersionDetector();
    /// <summary>
    /// Nothing in this class sets it, so Wait(300) always runs to its timeout and serves as a 300
    /// ms pause between deployment-type polls.
    /// </summary>
    private static readonly ManualResetEventSlim Sleeper = new ManualResetEventSlim();
    /// <summary>
    /// Initial count 1 makes HandleLaunchAsync calls run one at a time, so two launches cannot
    /// start installs side by side.
    /// </summary>
    private static readonly SemaphoreSlim LaunchSemaphore = new SemaphoreSlim(1);

    /// <summary>
    /// Named RPC endpoint of the DeployAssistant process; the Get-DeploymentType, Get-Result,
    /// Force-ManualInstall and Notify-Exit commands are all sent here.
    /// </summary>
    private const string DpRpcEndpoint = "DeployAssistant.E6575F1D-9E67-49D3-9B7A-2ED4F16B4B20";

    //return: <IsVantageSvcReady, IsRootCertReady, IsWebView2RuntimeReady>
    public static async Task<DependencyStatus> IsDependencyReady()
    {
        bool VantageSvcReady;
        try
        {
            // Sets the shared AppxSvcVer and passes it, as a string, with the readiness query.
            AppxSvcVer = GetAppxSvcVersion();
            // GetPayLoadObj returns null for an empty or unparsable reply; any exception raised
            // while reading it ends in the catch below.
            var payload = GetPayLoadObj(DependencyRpcAgent.GetIsDependencyReadyStatus(AppxSvcVer.ToString()));
            InstalledSvcVer = GetVantageSvcVersionFromJsonObject(payload);
            bool isReady = payload.GetJsonObjectBooleanValue("isReady");
            VantageSvcReady = InstalledSvcVer >= new Version("3.13.43.0") && isReady;
        }
        catch (Exception ex)
        {
            LogUtil.Logger.Error($"Exception while IsDependencyReady. ErrMsg: {ex.Message}");
            // A failed query only marks the service as not ready; the WebView2 and root
            // certificate checks below still run.
            VantageSvcReady = false;
        }

        var status = new DependencyStatus
        {
            IsVantageSvcReady = VantageSvcReady,
            IsWebView2RuntimeReady = WebView2RuntimeDetector.CheckWebView2Runtime(),
            IsRootCertReady = await RootCertDetector.Instance.GetRootCertCheckResultAsync()
        };

        return status;
    }

    /// <summary>
    /// Plain result holder; all three flags start false.
    /// </summary>
    public class DependencyStatus
    {
        public bool IsVantageSvcReady { get; set; }
        public bool IsWebView2RuntimeReady { get; set; }
        public bool IsRootCertReady { get; set; }

        /// <summary>
        /// Ignores IsRootCertReady. With the service and WebView2 both missing it returns
        /// "VantageSvcNotReady|WebView2RuntimeNotReady"; with only WebView2 missing it returns
        /// "WebView2RuntimeNotReady".
        /// </summary>
        public string GetString()
        {
            if (IsWebView2RuntimeReady && IsVantageSvcReady)
            {
                return "EveryThingFine";
            }

            var res = string.Empty;
            if (!IsVantageSvcReady)
            {
                res = "VantageSvcNotReady";
            }

            if (!IsWebView2RuntimeReady)
            {
                // The separator is added only when res already holds text, so the result never
                // starts with "|".
                res += string.IsNullOrWhiteSpace(res) ? "WebView2RuntimeNotReady" : "|WebView2RuntimeNotReady";
            }

            return res;
        }
    }

    /// <summary>
    /// Follows InstallDependencies but always shows the manual-install page and passes
    /// forceManualInstall, so DeployAssistant gets Force-ManualInstall instead of Get-Result;
    /// skipAllowInstall bypasses the consent prompt.
    /// </summary>
    public static async Task ForceManualInstallDependencies(bool skipAllowInstall = false)
    {
        var status = await IsDependencyReady();
        // May start DeployAssistant and blocks for up to five 10-second polling rounds before
        // giving up.
        var deploymentType = GetDeploymentType();
        if (string.IsNullOrWhiteSpace(deploymentType))
        {
            await ReportFailure(lastStepName: "ForceManualInstallDependencies-Launch-DeployAssist", lastExceptionMessage: "Failed to get deployment type");
            return;
        }

        await ShowInstallingPage("ManualInstall");

        // With no subscriber the null-conditional yields null and the coalescing gives NoAction;
        // with several subscribers only the last one's task is awaited.
        var shouldSkipInstall = await (DependencyAgent.BeforeAllowInstallingDependency?.Invoke(new InstallDependencyEventArgs(InstalledSvcVer, status, deploymentType))
                                ?? Task.FromResult(BeforeAllowInstallingResult.NoAction));

        if (shouldSkipInstall == BeforeAllowInstallingResult.SkipInstall)
        {
            // SkipInstall reports 100 and ends without triggering deployment.
            RaiseDependencyProgressReported("100");
            return;
        }

        if (!skipAllowInstall && shouldSkipInstall != BeforeAllowInstallingResult.InstallWithoutPrompt)
        {
            // A host-supplied delegate takes precedence over the StartupHelper prompt.
            var userAllow = DependencyAgent.AllowInstallingDependency != null
                                ? await DependencyAgent.AllowInstallingDependency.Invoke(status)
                                : await StartupHelper.AllowInstallingDependency(status);
            if (!userAllow)
            {
                await ReportFailure(lastStepName: "ForceManualInstallDependencies-AllowInstallingDependency", lastExceptionMessage: "Click 'No Thanks' in 'Allow Installing Vantage Service' dialog");
                return;
            }
        }

        // A true result ends the flow quietly: no deployment, no navigation and no failure report.
        var afterShouldSkipInstall = DependencyAgent.AfterAllowInstallingDependency != null
                                         ? await DependencyAgent.AfterAllowInstallingDependency.Invoke(new InstallDependencyEventArgs(InstalledSvcVer, status, deploymentType))
                                         : false;

        if (afterShouldSkipInstall)
        {
            return;
        }

        // check if install finished in 20 minutes
        Task timeOutTask = Task.Delay(TimeSpan.FromMinutes(20));
        var task = TriggerDeploymentAndWaitResult(true);
        // WaitAny blocks the calling thread until either task finishes; index 0 means the
        // 20-minute delay finished first.
        if (Task.WaitAny(new Task[] { timeOutTask, task }) == 0)
        {
            LogUtil.Logger.Error("HandleLaunchAsync: Install or Upgrade timeout.");
            await ReportFailure(lastStepName: "ForceManualInstallDependencies-TriggerDeploymentAndWaitResult", lastExceptionMessage: "InstallDependencies Timeout");
        }
    }

    /// <summary>
    /// Every path returns true, including the exception path, so the result carries no readiness
    /// information.
    /// </summary>
    internal static async Task<bool> HandleLaunchAsync(string url)
    {
        try
        {
            // Start time in Unix milliseconds; the end time is set in the ready branch below, in
            // TriggerDeploymentAndWaitResult, or in ReportFailure.
            VantageAPI.Instance.StartUpInfo.StartCheckDependencyTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            // A second launch waits here until the first one's check and any install, including
            // the up-to-20-minute wait, has finished.
            await LaunchSemaphore.WaitAsync();
            var status = await IsDependencyReady();
            LogUtil.Logger.Info($"HandleLaunchAsync: IsVantageSvcReady: {status.IsVantageSvcReady}, IsRootCertReady: {status.IsRootCertReady}, IsWebView2RuntimeReady: {status.IsWebView2RuntimeReady}");

            if (status.IsRootCertReady && status.IsVantageSvcReady && status.IsWebView2RuntimeReady)
            {
                VantageAPI.Instance.StartUpInfo.EndCheckDependencyTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                VantageUiDispatcher.Run(delegate { NavigatePage?.Invoke(url); });
                return true;
            }

            // Kept so TriggerDeploymentAndWaitResult can open this URL after a successful install;
            // a later launch overwrites it.
            CacheUrl = url;
            // Installation starts only when the root certificate is present; otherwise the user is
            // sent to the certificate page and no deployment begins.
            if (status.IsRootCertReady)
            {
                await InstallDependencies(status);
            }
            else
            {
                // navigate to RootCertInstallPage
                VantageUiDispatcher.Run(delegate { NavigatePage?.Invoke(Constants.InstallRootCertPage); });
            }

            return true;
        }
        catch (Exception ex)
        {
            LogUtil.Logger.Error("Exception while HandleLaunchAsync, url: " + url + ". ErrMsg: " + ex.Message);
        }
        finally
        {
            LaunchSemaphore.Release();
        }

        return true;
    }

    internal static Version GetAppxSvcVersion()
    {
        // The default Version() is 0.0. TryParse leaves version null on failure, so the ?? returns
        // 0.0 for an unparsable string.
        var ret = new Version();
        if (!Version.TryParse(AppxVersionDetector.GetAppVersion(), out var version))
        {
            LogUtil.Logger.Error("Failed to GetAppxSvcVersion.");
        }

        return version ?? ret;
    }

    internal static void NotifyDependenciesDownloadClicked()
    {
        DeliveryHelper.SendWithShell(VantageShellMetricsCreator.CreateDependencyDownLoadFeatureClickMetric());
    }

    /// <summary>
    /// Blocks on one RPC request; intermediate messages go to OnVantageServiceInstallationProcess.
    /// The final reply's Succeed flag is returned, and the Last* properties are cleared on success
    /// or filled on failure.
    /// </summary>
    internal static bool WaitDeployAssistantResult(bool forceManualInstall = false)
    {
        var succeed = false;
        try
        {
            var client = new RpcClient(DpRpcEndpoint);

            var command = "{\"contract\":\"Vantage.Setup\",\"command\":\"Get-Result\",\"payload\":null}";
            // Force-ManualInstall replaces Get-Result only when the caller forces a manual
            // install.
            if (forceManualInstall)
            {
                command = "{\"contract\":\"Vantage.Setup\",\"command\":\"Force-ManualInstall\",\"payload\":null}";
            }

            var response = client.MakeRequest(command, OnVantageServiceInstallationProcess);

            LogUtil.Logger.Info("WaitDeployAssistantResult: Response: " + response);
            if (!JsonObject.TryParse(response, out var jsonObj))
            {
                LogUtil.Logger.Error("WaitDeployAssistantResult: Invalid response.");
                return false;
            }

            // The outer reply carries the payload as a JSON string, so it is parsed a second time,
            // as in GetPayLoadObj.
            var payload = jsonObj.GetJsonObjectStringValue("payload");
            if (string.IsNullOrEmpty(payload) || !JsonObject.TryParse(payload, out var payloadObj))
            {
                LogUtil.Logger.Error("WaitDeployAssistantResult: Invalid payload.");
                return false;
            }

            succeed = payloadObj.GetJsonObjectBooleanValue("Succeed");

            if (succeed)
            {
                LogUtil.Logger.Info("WaitDeployAssistantResult: Succeed.");
                // Success wipes any earlier error details and pins progress at 100.
                LastExceptionType = string.Empty;
                LastExceptionStack = string.Empty;
                LastExceptionMessage = string.Empty;
                LastPercentage = 100;
                return true;
            }
            else
            {
                LogUtil.Logger.Error("WaitDeployAssistantResult: Failed.");
                // Accepts three shapes: a LastException object with type, stack and message; a
                // LastException that is not an object, kept as raw text; or no LastException, in
                // which case the whole payload text becomes the message.
                var exceptionObj = payloadObj.GetJsonObjectObjectValue("LastException");
                if (exceptionObj != null)
                {
                    LastExceptionType = exceptionObj.GetJsonObjectStringValue("ExceptionType");
                    LastExceptionStack = exceptionObj.GetJsonObjectStringValue("ExceptionStack");
                    LastExceptionMessage = exceptionObj.GetJsonObjectStringValue("ExceptionMessage");
                }
                else if(payloadObj.ContainsKey("LastException"))
                {
                    LastExceptionType = "unknown";
                    LastExceptionStack = "unknown";
                    LastExceptionMessage = payloadObj["LastException"].ToString();
                    LogUtil.Logger.Warn("WaitDeployAssistantResult: Failed, incorrect format of exception info");
                }
                else
                {
                    LastExceptionType = "unknown";
                    LastExceptionStack = "unknown";
                    LastExceptionMessage = payloadObj.ToString();
                    LogUtil.Logger.Warn("WaitDeployAssistantResult: Failed, but there is no exception info.");
                }
            }
        }
        catch (Exception ex)
        {
            LogUtil.Logger.Error("Exception while WaitDeployAssistantResult. ErrMsg: " + ex.Message);
            // Records only the exception's type name and message; the stack is left empty.
            LastExceptionType = ex.GetType().ToString();
            LastExceptionStack = string.Empty;
            LastExceptionMessage = ex.Message;
        }

        return succeed;
    }

    /// <summary>
    /// Runs on the thread pool. Errors are logged at Info level and swallowed, so awaiting callers
    /// never see a failure.
    /// </summary>
    internal static Task NotifyDeployAssistExitAsync()
    {
        return Task.Run(() =>
        {
            try
            {
                var client = new RpcClient(DpRpcEndpoint);

                var command = "{\"contract\":\"Vantage.Setup\",\"command\":\"Notify-Exit\",\"payload\":null}";

                client.MakeRequest(command);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Info("Exception while NotifyDeployAssistExitAsync. ErrMsg:" + ex.Message);
            }
        });
    }

    /// <summary>
    /// The name of the last deployment step, set by the progress callback or by ReportFailure.
    /// </summary>
    public static string LastStepName { get; private set; }

    /// <summary>
    /// The progress callback only ever raises it, so a message with a lower percentage never moves
    /// it back.
    /// </summary>
    public static int LastPercentage { get; private set; }

    public static string LastExceptionType { get; private set; }

    public static string LastExceptionStack { get; private set; }

    public static string LastExceptionMessage { get; private set; }

    /// <summary>
    /// only for "State Recover" feature
    /// </summary>
    public static bool ForceRefresh { get; set; }

    /// <summary>
    /// Unwraps the envelope: an outer object whose "payload" field is a JSON string. Returns the
    /// inner object, or null when either level is empty or unparsable; its callers catch exceptions
    /// from the field lookup.
    /// </summary>
    private static JsonObject GetPayLoadObj(string response)
    {
        if (string.IsNullOrEmpty(response) || !JsonObject.TryParse(response, out var jsonObj))
        {
            return null;
        }

        var payload = jsonObj.GetNamedString("payload");
        if (string.IsNullOrEmpty(payload) || !JsonObject.TryParse(payload, out var payloadObj))
        {
            return null;
        }

        return payloadObj;
    }


    /// <summary>
    /// Set on each IsDependencyReady call that reaches the version read, and passed to both install
    /// hooks.
    /// </summary>
    internal static Version InstalledSvcVer { get; private set; }

    internal static Version AppxSvcVer { get; private set; }

    private static Version GetVantageSvcVersionFromJsonObject(JsonObject jsonObj)
    {
        try
        {
            var version = jsonObj.GetJsonObjectStringValue("installedSvcVersion");
            if (!string.IsNullOrEmpty(version))
            {
                return new Version(version);
            }
        }
        catch (Exception ex)
        {
            LogUtil.Logger.Error("Exception while GetVantageSvcVersionFromJsonObject. ErrMsg: " + ex.Message);
        }

        return new Version("0.0.0.0");
    }

    /// <summary>
    /// Runs up to five rounds. Each round starts DeployAssistant from the sibling DeployAssistant
    /// folder if no process of that name is running, then polls for up to 10 seconds. After five
    /// failed rounds it returns the empty string, which callers test with IsNullOrWhiteSpace.
    /// </summary>
    private static string GetDeploymentType()
    {
        string deploymentType = null;
        int tryTimes = 0;
        do
        {
            var deployAssistPath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..\\DeployAssistant\\DeployAssistant.exe"));
            if (Process.GetProcessesByName("DeployAssistant").Length == 0)
            {
                Process.Start(new ProcessStartInfo { FileName = deployAssistPath, Arguments = "/fixDependencies" });
            }

            deploymentType = TryGetDeploymentType(10);
            if (!string.IsNullOrWhiteSpace(deploymentType))
            {
                break;
            }
        } while (++tryTimes < 5);
        return deploymentType;
    }

    /// <summary>
    /// Polls every 300 ms until a non-blank type arrives or the timeout passes. Exceptions, for
    /// example while the endpoint is not yet listening, are logged and retried; 10 seconds allows
    /// at most about 33 attempts, fewer when calls are slow.
    /// </summary>
    private static string TryGetDeploymentType(int timeoutSeconds)
    {
        using (var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)))
        {
            do
            {
                try
                {
                    var deploymentType = TryGetDeploymentType();
                    if (!string.IsNullOrWhiteSpace(deploymentType))
                    {
                        return deploymentType;
                    }

                    Sleeper.Wait(300);
                }
                catch (Exception ex)
                {
                    LogUtil.Logger.Info($"Exception while TryGetDeploymentType. ErrMsg: {ex.Message}");
                    Sleeper.Wait(300);
                }
            } while (!cancellationTokenSource.IsCancellationRequested);
        }

        return string.Empty;
    }

    /// <summary>
    /// One request whose "payload" holds the type as a plain string, not nested JSON;
    /// ShowInstallingPage handles "ManualInstall" and "AutoUpdate". Exceptions pass up to the
    /// polling loop.
    /// </summary>
    private static string TryGetDeploymentType()
    {
        var client = new RpcClient(DpRpcEndpoint);

        var response = client.MakeRequest("{\"contract\":\"Vantage.Setup\",\"command\":\"Get-DeploymentType\",\"payload\":null}");
        JsonObject.TryParse(response, out var jsonObj);
        return jsonObj.GetJsonObjectStringValue("payload");
    }

    /// <summary>
    /// Callback for intermediate RPC messages: "HeartBeat" is ignored, and any other message should
    /// carry StepName and Percentage. NoError is returned on every path, including parse failures
    /// and exceptions.
    /// </summary>
    private static RpcCallbackResult OnVantageServiceInstallationProcess(string response)
    {
        try
        {
            LogUtil.Logger.Info("OnVantageServiceInstallationProcess: " + response);

            if (response.Equals("HeartBeat"))
            {
                return RpcCallbackResult.NoError;
            }

            var payload = GetPayLoadObj(response);
            if (payload != null)
            {
                LastStepName = payload.GetJsonObjectStringValue("StepName");
                // The cast truncates, so 42.9 becomes 42.
                var percentage = (int)payload.GetJsonObjectNumberValue("Percentage");

                if (percentage > LastPercentage)
                {
                    LastPercentage = percentage;
                }

                // Raised with the running maximum: if the last value was 60 and a message says 40,
                // listeners still get "60".
                RaiseDependencyProgressReported(LastPercentage.ToString());
            }
            else
            {
                LogUtil.Logger.Error("Failed to parse installation process intermediate response: " + response);
            }
        }
        catch (Exception ex)
        {
            LogUtil.Logger.Error("Exception while " +
                                 "OnVantageServiceInstallationProcess. ErrMsg: " + ex.Message);
        }

        return RpcCallbackResult.NoError;
    }

    /// <summary>
    /// Steps run in order: find the deployment type, show the page, run the before hook, ask for
    /// consent (manual install only), run the after hook, then deploy with a 20-minute cap.
    /// </summary>
    private static async Task InstallDependencies(DependencyStatus status)
    {
        var deploymentType = GetDeploymentType();
        if (string.IsNullOrWhiteSpace(deploymentType))
        {
            await ReportFailure(lastStepName: "Launch-DeployAssist", lastExceptionMessage: "Failed to get deployment type");
            return;
        }

        await ShowInstallingPage(deploymentType);
        var shouldSkipInstall = await (DependencyAgent.BeforeAllowInstallingDependency?.Invoke(new InstallDependencyEventArgs(InstalledSvcVer, status, deploymentType))
                                ?? Task.FromResult(BeforeAllowInstallingResult.NoAction));

        if (shouldSkipInstall == BeforeAllowInstallingResult.SkipInstall)
        {
            RaiseDependencyProgressReported("100");
            // No deployment is run here, so DeployAssistant is told to exit.
            await NotifyDeployAssistExitAsync();
            return;
        }

        // Consent is asked only for ManualInstall, compared without regard to case; AutoUpdate
        // goes straight on unless a hook stops it.
        if (deploymentType.Equals("ManualInstall", StringComparison.InvariantCultureIgnoreCase) &&
            shouldSkipInstall != BeforeAllowInstallingResult.InstallWithoutPrompt)
        {
            var userAllow = DependencyAgent.AllowInstallingDependency != null
                                ? await DependencyAgent.AllowInstallingDependency.Invoke(status)
                                : await StartupHelper.AllowInstallingDependency(status);
            if (!userAllow)
            {
                await ReportFailure(lastStepName: "AllowInstallingDependency", lastExceptionMessage: "Click 'No Thanks' in 'Allow Installing Vantage Service' dialog");
                return;
            }
        }

        var afterShouldSkipInstall = DependencyAgent.AfterAllowInstallingDependency != null
                                         ? await DependencyAgent.AfterAllowInstallingDependency.Invoke(new InstallDependencyEventArgs(InstalledSvcVer, status, deploymentType))
                                         : false;

        if (afterShouldSkipInstall)
        {
            return;
        }

        // check if install finished in 20 minutes
        Task timeOutTask = Task.Delay(TimeSpan.FromMinutes(20));
        var task = TriggerDeploymentAndWaitResult();
        if (Task.WaitAny(new Task[] { timeOutTask, task }) == 0)
        {
            LogUtil.Logger.Error($"InstallDependencies: {deploymentType} timeout.");
            await ReportFailure(lastStepName: "TriggerDeploymentAndWaitResult", lastExceptionMessage: "InstallDependencies Timeout");
        }
        else
        {
            // Awaited only when it finished first, which passes on its result or exception.
            await task;
        }
    }

    /// <summary>
    /// Only the two types shown are handled; any other value shows no page and saves no start
    /// point. The upgrade path also sends a page-view metric first.
    /// </summary>
    private static async Task ShowInstallingPage(string deploymentType)
    {
        switch (deploymentType)
        {
            case "ManualInstall":
                await VantageUiDispatcher.RunAsync(delegate { NavigatePage?.Invoke(Constants.InstallDependencyPage); });
                SvcInstallationMetricsCreator.SaveStartPoint(SvcInstallationStatus.StartInstall, "");
                break;
            case "AutoUpdate":
                DeliveryHelper.SendWithShell(VantageShellMetricsCreator.CreateDependencyUpgradingPageViewMetrics());
                await VantageUiDispatcher.RunAsync(delegate { NavigatePage?.Invoke(Constants.UpgradingDependencyPage); });
                SvcInstallationMetricsCreator.SaveStartPoint(SvcInstallationStatus.StartUpgrade, "");
                break;
        }
    }

    private static async Task<bool> TriggerDeploymentAndWaitResult(bool forceManualInstall = false)
    {
        // The Succeed result is discarded; success is judged by checking readiness again below, so
        // a reported success that leaves any component not ready still counts as failure.
        await Task.Run(() => { WaitDeployAssistantResult(forceManualInstall); });

        var status = await IsDependencyReady();

        var succeed = status.IsRootCertReady && status.IsVantageSvcReady && status.IsWebView2RuntimeReady;

        VantageAPI.Instance.StartUpInfo.EndCheckDependencyTime =
            DateTimeOffset.Now.ToUnixTimeMilliseconds();

        if (succeed)
        {
            RaiseDependencyProgressReported("100");
            await NotifyDeployAssistExitAsync();
            // Falls back to ConfigAgent.RouteRoot when no launch URL was cached, such as a forced
            // manual install before any launch.
            await VantageUiDispatcher.RunAsync(delegate { NavigatePage?.Invoke(CacheUrl ?? ConfigAgent.RouteRoot); });
            // Success metrics are sent without checking MetricsSupported.
            ReportInstallationMetrics(SvcInstallationStatus.Success);
        }
        else if (status.IsRootCertReady)
        {
            // The certificate is fine but the service or WebView2 is still missing; a missing
            // certificate leads to the certificate failure page below with no metrics.
            await VantageUiDispatcher.RunAsync(delegate { NavigatePage?.Invoke(Constants.InstallDependencyFailedPage); });

            if (AppConfiguration.Instance.MetricsSupported)
            {
                ReportInstallationMetrics(SvcInstallationStatus.Fail);
            }
        }
        else
        {
            await VantageUiDispatcher.RunAsync(delegate { NavigatePage?.Invoke(Constants.InstallRootCertFailedPage); });
        }

        return succeed;
    }

    /// <summary>
    /// Blank arguments leave the earlier LastStepName and LastExceptionMessage in place.
    /// </summary>
    private static async Task ReportFailure(string lastStepName = "", string lastExceptionMessage = "")
    {
        VantageAPI.Instance.StartUpInfo.EndCheckDependencyTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        if (!string.IsNullOrWhiteSpace(lastStepName))
        {
            LastStepName = lastStepName;
        }

        if (!string.IsNullOrWhiteSpace(lastExceptionMessage))
        {
            LastExceptionMessage = lastExceptionMessage;
        }

        await VantageUiDispatcher.RunAsync(delegate { NavigatePage?.Invoke(Constants.InstallDependencyFailedPage); });

        if (AppConfiguration.Instance.MetricsSupported)
        {
            ReportInstallationMetrics(SvcInstallationStatus.Fail);
        }
    }

    /// <summary>
    /// A SkipInstall result ends the flow without deploying, InstallWithoutPrompt skips the consent
    /// prompt, and NoAction is used when no one subscribes.
    /// </summary>
    public static event Func<InstallDependencyEventArgs, Task<BeforeAllowInstallingResult>> BeforeAllowInstallingDependency;

    /// <summary>
    /// Returning true ends the install flow before deployment, with no further page or report.
    /// </summary>
    public static event Func<InstallDependencyEventArgs, Task<bool>> AfterAllowInstallingDependency;

    // return true if user allow installing, false if user cancel installation
    public static AllowInstallingDependencyDelegate AllowInstallingDependency { get; set; }

    /// <summary>
    /// Every page change in this class goes through this delegate; while it is null, navigation
    /// does nothing.
    /// </summary>
    public static NavigatePageDelegate NavigatePage { get; set; }

    /// <summary>
    /// Sender is always null because the class is static; the argument is the percentage as a
    /// string.
    /// </summary>
    public static event EventHandler<string> DependencyProgressReported;

    public static string CacheUrl { get; private set; }

    private static void RaiseDependencyProgressReported(string percent)
    {
        DependencyProgressReported?.Invoke(null, percent);
    }

    /// <summary>
    /// Success metrics are always sent, and failure metrics whenever the delivery service has
    /// metrics enabled. Otherwise a stored ReportErrorEnabled of true sends them enforced; a
    /// missing or unparsable setting counts as no consent and opens the dialog, whose answer is
    /// saved before metrics are sent in the background.
    /// </summary>
    private static void ReportInstallationMetrics(SvcInstallationStatus installationStatus)
    {
        if (installationStatus == SvcInstallationStatus.Success
            || GarneVel.Features.Metrics.Services.MetricsDeliveryService.Instance.MetricsEnabled)
        {
            var metrics = SvcInstallationMetricsCreator.ConstructInstallationMetrics(installationStatus, false, "");
            if (metrics == null) return;
            DeliveryHelper.SendWithShell(metrics);
        }
        else
        {
            bool.TryParse(GarneVel.Features.Storage.SettingsAgent.GetValue("MetricsFeature", "ReportErrorEnabled")?.ToString(), out bool userConsent);
            if(userConsent)
            {
                var metrics = SvcInstallationMetricsCreator.ConstructInstallationMetrics(installationStatus, userConsent, "");
                if (metrics == null) return;
                DeliveryHelper.SendWithShell(metrics, enforced: true);
            }
            else
            {
                StartupHelper.ShowConsentDialogForReportError((userAllow) =>
                {
                    GarneVel.Features.Storage.SettingsAgent.SetValue("MetricsFeature", "ReportErrorEnabled", userAllow);
                    if (userAllow)
                    {
                        Task.Run(() =>
                        {
                            var metrics = SvcInstallationMetricsCreator.ConstructInstallationMetrics(installationStatus, userAllow, "");
                            if (metrics == null) return;
                            DeliveryHelper.SendWithShell(metrics, enforced: true);
                        });
                    }
                });
            }
        }
    }
}
