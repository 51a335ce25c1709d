/*
 * Installs an agent service, checked under the name "rpcnet", as a process-wide singleton.
 * DoInstall downloads a zipped installer and checks its SHA-256 against the response Digest
 * header. It then extracts the .msi and, after a signature trust check, runs a shim executable on
 * it. Finally it polls the cloud device endpoint until the service reports active. Each stage goes
 * through SetStatus, which records the static CurrentStatus and fires a custom event after a
 * two-second pause. SendSessionHook stores a token in the Windows Credential Manager, and
 * SetHttpsSessionToken copies it into the shared HTTPS helper. The static installer temp folder is
 * set by the download and then read by extraction and install, so those steps must run in that
 * order.
 */
using AdysTech.CredentialManager;
using DraveNix.PayloadTypes;
using Newtonsoft.Json;
using Evritra.CertificateValidation;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.EventHub;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using RestSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Reflection;
using System.ServiceProcess;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Namespace of the addin
/// </summary>
namespace DraveNix
{
    /// <summary>
    /// Smart Lock Agent
    /// </summary>
    public class SmartLockAgent
    {
        /// <summary>
        /// Lock Object
        /// </summary>
        private static readonly object LockObj = new object();

        /// <summary>
        /// Lock Object
        /// </summary>
        private static readonly object ThisLock = new object();

        /// <summary>
        /// Lock Object
        /// </summary>
        private static readonly object InstallObj = new object();

        /// <summary>
        /// Singleton this instance
        /// </summary>
        private static SmartLockAgent gSmartLockAgent = null;

        /// <summary>
        /// Agent Installer Path
        /// </summary>
        private static string agentInstallerTempPath = string.Empty;

        /// <summary>
        /// Current Status
        /// </summary>
        public static InstallStatus CurrentStatus { get; set; } = InstallStatus.NotFinished;

        /// <summary>
        /// Is Installing Event
        /// </summary>
        private readonly ManualResetEventSlim _isInstallingEvent = new ManualResetEventSlim(true);

        /// <summary>
        /// Is Installing
        /// </summary>
        private bool _isInstalling;

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartLockAgent" /> class.
        /// </summary>
        private SmartLockAgent() { }

        /// <summary>
        /// Gets singleton instance for this class
        /// </summary>
        public static SmartLockAgent Instance
        {
            get
            {
                // Double-checked locking: the outer null test skips the lock once the instance
                // exists, and the inner test stops two threads that both saw null from each
                // creating an instance.
                if (gSmartLockAgent == null)
                {
                    lock (LockObj)
                    {
                        if (gSmartLockAgent == null)
                        {
                            gSmartLockAgent = new SmartLockAgent();
                        }
                    }
                }

                return gSmartLockAgent;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether install function is doing or not 
        /// </summary>
        public bool IsInstalling
        {
            get => _isInstalling;
            // The setter keeps _isInstallingEvent in step with the flag: reset (unsignaled) while
            // an install runs and set again when it ends, so a waiter on the event blocks only
            // during an install.
            private set
            {
                _isInstalling = value;
                if (_isInstalling)
                {
                    _isInstallingEvent.Reset();
                }
                else
                {
                    _isInstallingEvent.Set();
                }
            }
        }

        /// <summary>
        /// Get Status
        /// </summary>
        /// <returns></returns>
        public string GetStatus()
        {
            // The flag comes from the Credential Manager. It is the empty string when nothing was
            // saved or the lookup threw, and that never equals "ServiceOnline".
            string serviceActivateFlag = GetSessionInformation("SmartLockServiceStatus");
            LogUtil.Logger.Info($"Get service activate flag:{serviceActivateFlag}");

            LogUtil.Logger.Info($"Current status is:{CurrentStatus}");
            // Active needs both a running rpcnet service and the saved ServiceOnline flag, which
            // DoInstall writes only after a successful activation poll; the test does not depend
            // on CurrentStatus, so it still holds after a process restart.
            if (IsSmartLockServiceRunning() && serviceActivateFlag.Equals(InstallStatus.ServiceOnline.ToString()))
            {
                return InstallStatus.ServiceActive.ToString();
            }
            // Example: rpcnet stopped while CurrentStatus is still ServiceOnline from this run
            // gives "ServiceInactive". Any other stage, such as Downloading, falls through and is
            // returned as its own enum name.
            if (CurrentStatus == InstallStatus.ServiceActive || CurrentStatus == InstallStatus.ServiceOnline)
            {
                return InstallStatus.ServiceInactive.ToString();
            }
            return CurrentStatus.ToString();
        }

        /// <summary>
        /// Do Smart Lock Install
        /// </summary>
        public void DoInstall()
        {
            // if service is running, just return.
            if (GetStatus().Equals(InstallStatus.ServiceActive.ToString()))
            {
                // The status is fired even though nothing is installed, so listeners still receive
                // ServiceActive for this call.
                SetStatus(InstallStatus.ServiceActive);
                return;
            }
            // IsInstalling is true only around the install body below, so a second call made while
            // an install runs returns here without firing any status.
            if (IsInstalling)
            {
                LogUtil.Logger.Info("It is installing, return status.");
                return;
            }

            IsInstalling = true;
            bool? mock;
            // The DisposeAction clears IsInstalling when the using block exits, including after
            // the catch below, so a failed or thrown install does not leave the flag stuck on
            // true.
            using (new DisposeAction(() =>
            {
                IsInstalling = false;
            }))
            {
                // Each SetStatus call sleeps two seconds before firing its event. These two calls
                // therefore add about four seconds before any network work starts.
                SetStatus(InstallStatus.NotFinished);
                SetStatus(InstallStatus.Downloading);

                try
                {
                    //Set authentication token in https header for following request.
                    SetHttpsSessionToken();

                    //Download Smart Lock installer from cloud server.
                    bool isDownloaded = false;
                    // Download, hash check and extraction all happen inside this call. On success
                    // the out path names the extracted .msi; otherwise it stays empty.
                    isDownloaded = DownloadSmartLockInstaller(out string tmpAgentInstallerPath);
                    // A non-null mock value replaces the real download result, so a test can force
                    // either branch; null keeps the real outcome.
                    mock = MockHelper.GetMockDownloadStatus();
                    if (mock != null)
                    {
                        isDownloaded = (bool)mock;
                    }
                    if (isDownloaded)
                    {
                        SetStatus(InstallStatus.Downloaded);
                        SetStatus(InstallStatus.Installing);

                        //Install Smart Lock installer.
                        bool isInstalled = false;
                        bool isUserCancelled = false;
                        // InstallAgent sets isUserCancelled only when starting the shim throws the
                        // cancellation error, and that picks UserCancelled over InstallFailed
                        // below.
                        isInstalled = InstallAgent(tmpAgentInstallerPath, ref isUserCancelled);
                        mock = MockHelper.GetMockInstallStatus();
                        if (mock != null)
                        {
                            isInstalled = (bool)mock;
                        }
                        if (isInstalled)
                        {
                            SetStatus(InstallStatus.Installed);
                            LogUtil.Logger.Info($"Smart Lock is installed");

                            SetStatus(InstallStatus.WaitingService);
                            // Polls the device endpoint until it reports active or the retry
                            // budget runs out, using the authorization token set at the start of
                            // this method.
                            bool serviceActived = WaitingForServiceActivate();

                            // ServiceOnline, not ServiceActive, is recorded on success. GetStatus
                            // turns it into ServiceActive only while rpcnet runs and the saved
                            // flag matches.
                            SetStatus(serviceActived ? InstallStatus.ServiceOnline : InstallStatus.WaitingServiceFailed);

                            if (serviceActived)
                            {
                                SaveSessionInformation("SmartLockServiceStatus", InstallStatus.ServiceOnline.ToString());
                                LogUtil.Logger.Info("Agent service is activated, show enrollment message.");

                                NotificationAgent.ToastOnEnrolled();
                            }
                        }
                        else
                        {
                            if (isUserCancelled)
                            {
                                SetStatus(InstallStatus.UserCancelled);
                                LogUtil.Logger.Info("Agent installer is cancelled by user");
                            }
                            else
                            {
                                SetStatus(InstallStatus.InstallFailed);
                                LogUtil.Logger.Info("Smart Lock is install failed");
                            }
                        }
                    }
                    else
                    {
                        SetStatus(InstallStatus.DownloadFailed);
                    }
                }
                catch (Exception e)
                {
                    // Any exception from the steps above, such as an unzip failure that the
                    // download method does not catch, ends as ExceptionExit instead of reaching
                    // the caller.
                    LogUtil.Logger.Info("Smart Lock is install failed by exception. " + e.Message);
                    SetStatus(InstallStatus.ExceptionExit);
                }
            }
        }

        /// <summary>
        /// Send Send OTP Request
        /// </summary>
        /// <param name="request">OTP request payload</param>
        /// <returns>Response status</returns>
        public SmartLockResponse SendOtp(SmartLockOtpRequest request)
        {
            var errorID = default(ErrorID);
            // retry counts only timeouts. With RequestRetryTimes of 3, the loop sends at most four
            // requests, with no delay between them.
            int retry = 0;
            HttpStatusCode status;
            const string subPath = @"v1/otp-request";
            while (true)
            {
                var response = HttpsHelper.GetInstance().SendRequestWithJsonBody(subPath, Method.Post, request);
                status = response.StatusCode;
                LogUtil.Logger.Info($"Send otp request status code is {status}");
                // Unauthorized is the only status whose body is parsed, as an ErrorID. Every other
                // status that is not retried ends the loop with no error id.
                if (status == HttpStatusCode.Unauthorized)
                {
                    string content = response.Content;
                    if (status == HttpStatusCode.Unauthorized && !string.IsNullOrEmpty(content))
                    {
                        errorID = ErrorID.FromJson(content);
                    }
                    break;
                }
                else if (status == HttpStatusCode.RequestTimeout || (int)status == 0) // Request Time out Or It's Internal Error
                {
                    LogUtil.Logger.Info("Request timeout");
                    // Status 0 is retried as well as 408. The post-increment compares the count
                    // from before this retry, so the limit counts extra attempts, not total
                    // attempts.
                    if (retry++ < AddinConstants.Get.RequestRetryTimes)
                    {
                        LogUtil.Logger.Info("Retry");
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }

            // The numeric code goes back as text, so a request that never got a response returns
            // "0".
            string httStatus = ((int)status).ToString();

            return new SmartLockResponse() { HttpStatus = httStatus, ErrorId = errorID?.ErrorId };
        }

        /// <summary>
        /// Send Send OTP session-hook
        /// </summary>
        /// <param name="request">session-hook request payload</param>
        /// <returns>Response status</returns>
        public SmartLockResponse SendSessionHook(SmartLockSessionHookRequest request)
        {
            ErrorID errorID = null;
            int retry = 0;
            string content;
            HttpStatusCode status;
            const string subPath = @"v1/session-hook";
            while (true)
            {
                var response = HttpsHelper.GetInstance().SendRequestWithJsonBody(subPath, Method.Post, request);
                content = response.Content;
                status = response.StatusCode;
                LogUtil.Logger.Info($"Send session-hook request status code is {status}");
                // On 200 with a body, the session token is parsed and both the email and the token
                // are stored in the Credential Manager, where SetHttpsSessionToken reads the token
                // later. A 200 with an empty body returns "200" without saving anything.
                if (status == HttpStatusCode.OK)
                {
                    if (string.IsNullOrEmpty(content))
                    {
                        break;
                    }
                    var sessionToken = SessionToken.FromJson(content);
                    SaveSessionInformation("SmartLockAddinEmail", request.Email);
                    SaveSessionInformation("SmartLockAddinToken", sessionToken.Token);

                    CurrentStatus = InstallStatus.TokenSaved;
                    // Firing TokenSaved also blocks this call for two seconds through SetStatus.
                    SetStatus(InstallStatus.TokenSaved);
                    break;
                }
                else if (status == HttpStatusCode.Unauthorized)
                {
                    // As in SendOtp, an Unauthorized body is parsed as an ErrorID, and an empty
                    // body leaves ErrorId null in the result.
                    if (string.IsNullOrEmpty(content))
                    {
                        break;
                    }
                    errorID = ErrorID.FromJson(content);
                    break;
                }
                else if (status == HttpStatusCode.RequestTimeout || (int)status == 0) // Request Time out Or It's Internal Error
                {
                    LogUtil.Logger.Info("Request timeout");
                    // Same rule as SendOtp: a timeout or status 0 is resent at once, up to
                    // RequestRetryTimes extra times.
                    if (retry++ < AddinConstants.Get.RequestRetryTimes)
                    {
                        LogUtil.Logger.Info("Retry");
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }

            string httStatus = ((int)status).ToString();
            return new SmartLockResponse() { HttpStatus = httStatus, ErrorId = errorID?.ErrorId };
        }

        /// <summary>
        /// Check if rpcnet is running
        /// </summary>
        /// <returns>running or not</returns>
        public bool IsSmartLockServiceRunning()
        {
            bool result = false;

            // The service name is matched case-insensitively, and a missing service or a failed
            // query both count as not running.
            result = IsServiceRunning("rpcnet");
            LogUtil.Logger.Info($"Check rpcnet service is running:{result}");

            return result;
        }

        /// <summary>
        /// Set https session token information
        /// </summary>
        public void SetHttpsSessionToken()
        {
            string sessionToken = this.GetSessionInformation("SmartLockAddinToken");

            // Nothing is set when no token is stored, so the helper is left unchanged in that
            // case.
            if (!string.IsNullOrEmpty(sessionToken))
            {
                HttpsHelper.GetInstance().SetAuthorizationToken(sessionToken);
            }
        }

        /// <summary>
        /// Save Session Information, like companyId, accountId and session-hook token
        /// </summary>
        /// <param name="target">session item name</param>
        /// <param name="value">value of the session item</param>
        public void SaveSessionInformation(string target, string value)
        {
            // The item name doubles as the credential user name and the value is stored as its
            // password, which is the field GetSessionInformation reads back.
            var credential = new NetworkCredential(target, value);
            CredentialManager.SaveCredentials(target, credential);
        }

        /// <summary>
        /// Get Session Information
        /// </summary>
        /// <param name="target">session item name</param>
        /// <returns>session information</returns>
        public string GetSessionInformation(string target)
        {
            string value = string.Empty;
            // An empty or null target skips the lookup and returns the empty string.
            if (!string.IsNullOrEmpty(target))
            {
                try
                {
                    // Any exception from the lookup or from reading Password is swallowed, so
                    // callers get the empty string rather than an error.
                    var credential = CredentialManager.GetCredentials(target);
                    value = credential.Password;
                }
                catch
                {
                }
            }

            return value;
        }

        /// <summary>
        /// Set Status for current node and notification this status
        /// </summary>
        /// <param name="status">status value</param>
        private void SetStatus(InstallStatus status)
        {
            LogUtil.Logger.Info("Current Do-Install status is:" + status);

            Event argument = new Event()
            {
                Name = "EvritraSmartLock_NotificationEvent",
                EventArgs = string.Empty
            };
            // CurrentStatus changes before the two-second wait, so GetStatus callers on other
            // threads see the new stage before the event is fired.
            CurrentStatus = status;
            // this is added to avoid set the last status too soon, notification client may miss the last status
            WaitForTime();
            argument.EventArgs = status.ToString();
            // The event carries the enum name, for example "Downloading", under the fixed event
            // name set above.
            EventHelper.FireCustomEvent(argument);
        }

        /// <summary>
        /// Download Smart Lock Installer
        /// </summary>
        /// <param name="agentInstallerFullPath">Installation Package Full Path</param>
        /// <returns>true for success; otherwise false</returns>
        private bool DownloadSmartLockInstaller(out string agentInstallerFullPath)
        {
            bool result = false;
            int retry = 0;
            agentInstallerFullPath = string.Empty;
            // Before the download, old installer folders are removed; only folders that directly
            // contain an .msi are deleted.
            string subPath = @"v2/agent-installers/download";

            //1.delete existing agent installer
            DeleteAgentInstaller();

            //2.Set requesting parameters
            Dictionary<string, string> dicParam = new Dictionary<string, string>
                                                      {
                                                          { "isEusaAccepted", "true" },
                                                          { "isLocationTrackingAccepted", "true" }
                                                      };

            // default value
            string checksum = string.Empty;

            // default name
            string packageName = string.Empty;

            // Each download gets its own randomly named folder under the add-in data folder. The
            // folder path is kept in the static field that extraction and InstallAgent read later.
            agentInstallerTempPath = Path.Combine(AddinConstants.Get.AddinDataFolder, GetRandomDirName());
            if (!Directory.Exists(AddinConstants.Get.AddinDataFolder))
            {
                Directory.CreateDirectory(AddinConstants.Get.AddinDataFolder);
            }

            if (!Directory.Exists(agentInstallerTempPath))
            {
                Directory.CreateDirectory(agentInstallerTempPath);
            }

            // define the path where download the file
            string tmpAgentInstallerPath = Path.Combine(agentInstallerTempPath, AddinConstants.Get.AgentInstallerTempName);
            // The download is written under the temp name and renamed to the zip name only after
            // its hash matches, so extraction never opens an unchecked zip.
            string agentInstallerPath = Path.Combine(agentInstallerTempPath, AddinConstants.Get.AgentInstallerZipName);

            while (true)
            {
                // The same query parameters are sent with every attempt, including retries.
                var response = HttpsHelper.GetInstance().DownloadData(subPath, Method.Get, dicParam);
                HttpStatusCode status = response.StatusCode;
                LogUtil.Logger.Info($"Download agent installer got status code: {(int)status}");

                if (status == HttpStatusCode.OK)
                {
                    // got checksum from response
                    var headers = response.Headers;
                    if (headers != null)
                    {
                        foreach (var param in headers)
                        {
                            if (param.Name.Equals("Digest", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // value is Digest: <algorithm>=<checksum of data in response>
                                string dig = param.Value as string;
                                // An empty Digest value stops the header scan and leaves checksum
                                // empty, which later makes the method return false.
                                if (string.IsNullOrEmpty(dig))
                                {
                                    break;
                                }

                                // Example: the value "sha-256=AbC...xyz=" yields "AbC...xyz=".
                                // Only the first '=' splits, so Base64 padding stays with the
                                // checksum; with no '=' at all the whole value is taken.
                                checksum = dig.Substring(dig.IndexOf("=", StringComparison.InvariantCultureIgnoreCase) + 1);
                                break;
                            }
                        }
                    }

                    // got file name from response header, like: content-disposition=attachment; filename="<package name>.zip"
                    var contentHeaders = response.ContentHeaders;
                    if (contentHeaders != null)
                    {
                        foreach (var param in contentHeaders)
                        {
                            if (param.Name.Equals("content-disposition", StringComparison.InvariantCultureIgnoreCase))
                            {
                                string dispose = param.Value as string;
                                if (string.IsNullOrEmpty(dispose))
                                {
                                    break;
                                }

                                int count = dispose.IndexOf("=", StringComparison.InvariantCultureIgnoreCase);
                                // Example: attachment; filename="pkg.zip" gives pkg.zip with the
                                // quotes trimmed. The name is only checked for being non-empty and
                                // logged; it is never used as a path.
                                packageName = count > 0 ? dispose.Substring(count + 1).Trim('"') : string.Empty;
                                break;
                            }
                        }
                    }

                    // save installer to file
                    try
                    {
                        // File.OpenWrite does not truncate an existing file, but the folder was
                        // just created for this download. An empty body leaves a zero-length file.
                        using (FileStream fs = File.OpenWrite(tmpAgentInstallerPath))
                        {
                            byte[] bytes = response.RawBytes;
                            if (bytes != null && bytes.Length > 0)
                            {
                                fs.Write(bytes, 0, bytes.Length);
                                fs.Flush();
                            }
                            else
                            {
                                LogUtil.Logger.Info("Read no data from response");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A write failure is only logged; the loop still ends, and a missing or
                        // partial file is then handled by the existence and hash checks below.
                        LogUtil.Logger.Info("When download agent installer got exception:" + e.Message);
                    }

                    break;
                }
                else if (status == HttpStatusCode.Created
                         || status == HttpStatusCode.RequestTimeout || (int)status == 0)
                {
                    // 201 Created is handled like a timeout: the request is repeated after
                    // DownloadRetryInternal seconds, up to DownloadRetryTimes extra attempts. Any
                    // other status ends the loop with no file written.
                    if (retry++ < AddinConstants.Get.DownloadRetryTimes)
                    {
                        LogUtil.Logger.Info("Retry request");
                        Task.Delay(AddinConstants.Get.DownloadRetryInternal * 1000).Wait();
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }

            // All three must hold: a Digest checksum, a content-disposition file name and a
            // written file. Otherwise the result stays false and the out path stays empty.
            if (!string.IsNullOrEmpty(checksum) && !string.IsNullOrEmpty(packageName) && File.Exists(tmpAgentInstallerPath))
            {
                string fileHash = this.GetFileHash(tmpAgentInstallerPath);
                if (fileHash.Equals(checksum, StringComparison.InvariantCultureIgnoreCase))
                {
                    LogUtil.Logger.Info("File name is:" + packageName);
                    var file = new FileInfo(tmpAgentInstallerPath);

                    // after rename, the package is opened for reading while it is extracted
                    file.MoveTo(agentInstallerPath);
                    // The read-sharing stream is held through extraction, so no writer can open
                    // the zip until extraction finishes; the stream itself is never read.
                    using (FileStream _ = new FileStream(agentInstallerPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        this.ExtractAbsoluteSetup(out agentInstallerFullPath);
                    }
                    // Success is judged by the extracted .msi existing. An empty path from
                    // ExtractAbsoluteSetup makes File.Exists false.
                    if (File.Exists(agentInstallerFullPath))
                    {
                        result = true;
                    }
                }
                else
                {
                    LogUtil.Logger.Info("Checksum not match. From response is " + checksum + ", calc is " + fileHash);
                }
            }
            else
            {
                LogUtil.Logger.Info("Checksum is empty or agent installer not exists");
            }

            return result;
        }

        /// <summary>
        /// Find absolute setup installer
        /// </summary>
        /// <param name="tmpAgentInstallerPath">Temp Agent Installer Folder</param>
        /// <returns>the full path of the installer</returns>
        private string FindAgentInstallerName(string tmpAgentInstallerPath)
        {
            string agentInstallerFullPath = string.Empty;
            try
            {
                // Only the first .msi found in any subfolder is taken, and enumeration order
                // decides which one when there are several. An error, or no match, returns the
                // empty string.
                foreach (string file in Directory.EnumerateFiles(tmpAgentInstallerPath, "*.msi", SearchOption.AllDirectories))
                {
                    agentInstallerFullPath = new FileInfo(file).FullName;
                    break;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("When find installer full path got exception. " + ex.Message);
            }

            return agentInstallerFullPath;
        }

        /// <summary>
        /// Install Absolute Service(Smart Lock Agent)
        /// </summary>
        /// <param name="agentInstallerPath">Installation Package Full Path</param>
        /// <param name="isCancelled">Installation cancelled by user in UAC dialog</param>
        /// <returns>true -- success; false -- fail.</returns>
        private bool InstallAgent(string agentInstallerPath, ref bool isCancelled)
        {
            bool result = false;

            try
            {
                // To ensure that the process doesn't start when the file is being overwritten concurrently.
                using (FileStream _ = new FileStream(agentInstallerPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Thumbprints are fetched from the shared temp folder set by the download,
                    // then the .msi's trust status is checked. Only TRUSTED leads to running the
                    // shim.
                    FileValidator.FetchAdditionalThumbPrint(agentInstallerTempPath);

                    var status = FileValidator.GetTrustStatus(agentInstallerPath);
                    if (status == TrustStatus.TRUSTED)
                    {
                        // The shim is expected beside this assembly. It receives the .msi path in
                        // quotes, so spaces in the data folder path stay one argument.
                        string currentDirectory = new DirectoryInfo(Assembly.GetExecutingAssembly().Location).Parent.FullName;
                        string installerPath = Path.Combine(currentDirectory, "AbsoluteSetupShim.exe");
                        Process process = new Process()
                        {
                            StartInfo =
                                {
                                    FileName = installerPath,
                                    Arguments = "\"" + agentInstallerPath + "\"",
                                    UseShellExecute = true
                                }
                        };

                        // With UseShellExecute the shim starts through the shell. A user declining
                        // the elevation prompt surfaces as the Win32Exception handled below.
                        if (process.Start())
                        {
                            process.WaitForExit();

                            // The exit code is only written to the console. Success is decided by
                            // whether rpcnet runs after the shim exits.
                            Console.Write(process.ExitCode);

                            if (this.IsSmartLockServiceRunning())
                            {
                                result = true;
                            }
                        }
                    }
                    else
                    {
                        LogUtil.Logger.Info("The agent install is not signed");
                    }
                }
            }
            catch (Exception ex)
            {
                var win32 = ex as Win32Exception;
                // Native error 1223 marks a cancelled start, which DoInstall reports as
                // UserCancelled. Any other exception just leaves the result false.
                if (win32?.NativeErrorCode == 1223)
                {
                    isCancelled = true;
                    LogUtil.Logger.Info("Installation cancelled by user");
                }

                LogUtil.Logger.Info("Install agent got exception." + ex.Message);
            }
            finally
            {
                // The using block has already released the .msi when this runs, so the folder
                // holding it can be deleted whatever the outcome.
                DeleteAgentInstaller();
            }

            return result;
        }

        /// <summary>
        /// Extract Absolute Setup
        /// </summary>
        /// <param name="installerFullPath">the full path of extracted installer</param>
        /// <returns>true -- success; false -- fail</returns>
        private bool ExtractAbsoluteSetup(out string installerFullPath)
        {
            bool result = false;
            installerFullPath = string.Empty;

            // The verified zip is unpacked into the same temp folder. Exceptions from unzipping
            // are not caught here and reach DoInstall's catch.
            ZipFile.ExtractToDirectory(Path.Combine(agentInstallerTempPath, AddinConstants.Get.AgentInstallerZipName), agentInstallerTempPath);
            installerFullPath = this.FindAgentInstallerName(agentInstallerTempPath);
            if (!string.IsNullOrEmpty(installerFullPath))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Waiting For Service Activate
        /// </summary>
        /// <returns>true -- is activate; false -- is not activate</returns>
        private bool WaitingForServiceActivate()
        {
            bool result = false;
            int retry = 0;
            const string subPath = @"v1/device";
            // An empty header dictionary is passed, so no extra headers are added beyond what the
            // helper already sends.
            var dicHeader = new Dictionary<string, string>();
            while (true)
            {
                var response = HttpsHelper.GetInstance().SendRequestWithHeader(subPath, Method.Get, dicHeader);
                HttpStatusCode status = response.StatusCode;
                LogUtil.Logger.Info($"Status code is:{status}");

                if (status == HttpStatusCode.OK)
                {
                    LogUtil.Logger.Info("Status code is OK. Get service activate status");
                    // The body is parsed only on 200. A null DeviceStatus counts as not yet active
                    // and is polled again.
                    DeviceStatus deviceStatus = DeviceStatus.FromJson(response.Content);

                    // The reported status is lowercased before the comparison, so "Active" and
                    // "ACTIVE" both count.
                    if (deviceStatus != null
                        && string.Equals(
                            deviceStatus.Status.ToLowerInvariant(),
                            "active",
                            StringComparison.InvariantCulture))
                    {
                        LogUtil.Logger.Info("Service is activated");
                        result = true;
                        break;
                    }

                    // One retry counter serves both the inactive branch and the timeout branch,
                    // each with its own limit. Example: with GetDeviceRetryTimes 10 and
                    // RequestRetryTimes 3, after four inactive polls retry is 4, so a single
                    // timeout then fails 4 < 3 and ends the wait.
                    if (retry++ < AddinConstants.Get.GetDeviceRetryTimes)
                    {
                        LogUtil.Logger.Info("Service is inactive, try.");
                        Task.Delay(AddinConstants.Get.GetDeviceInternal * 1000).Wait();
                    }
                    else
                    {
                        break;
                    }
                }
                else if (status == HttpStatusCode.RequestTimeout || (int)status == 0)
                {
                    if (retry++ < AddinConstants.Get.RequestRetryTimes)
                    {
                        LogUtil.Logger.Info("Request time out, try.");
                        // A timeout waits DownloadRetryInternal seconds, while an inactive poll
                        // waits GetDeviceInternal seconds.
                        Task.Delay(AddinConstants.Get.DownloadRetryInternal * 1000).Wait();
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    // Unauthorized and every other status end the wait as not activated; they
                    // differ only in the log line.
                    if (status == HttpStatusCode.Unauthorized)
                    {
                        LogUtil.Logger.Info("Request Unauthorized.");
                    }
                    else
                    {
                        LogUtil.Logger.Info($"Status code is:{status}");
                    }
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Delete Agent Installer
        /// </summary>
        private void DeleteAgentInstaller()
        {
            try
            {
                // Each .msi found anywhere under the data folder causes the folder directly
                // containing it to be deleted recursively, along with the zip and any other files
                // there.
                foreach (string file in Directory.EnumerateFiles(AddinConstants.Get.AddinDataFolder, "*.msi", SearchOption.AllDirectories))
                {
                    // DirectoryInfo is built on a file path only to reach Parent, the containing
                    // folder.
                    DirectoryInfo fi = new DirectoryInfo(file);

                    if (Directory.Exists(fi.Parent?.FullName))
                    {
                        try
                        {
                            Directory.Delete(fi.Parent?.FullName, true);
                        }
                        catch (Exception ex)
                        {
                            // A failed delete of one folder is logged and the scan moves on. A
                            // failure to enumerate at all, such as a missing data folder, lands in
                            // the outer catch.
                            LogUtil.Logger.Info($"Got exception:{ex.Message}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("When delete installer got exception. " + ex.Message);
            }
        }

        /// <summary>
        /// Verify checksum after downloading
        /// </summary>
        /// <param name="fileName">the path file name of the package</param>
        /// <returns>the hash string of the downloaded package</returns>
        private string GetFileHash(string fileName)
        {
            string hashStr = string.Empty;
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                // The hash is the Base64 of the raw SHA-256 bytes, not hex, which is the form
                // compared with the Digest value. A missing file returns the empty string, which
                // never equals the non-empty checksum.
                byte[] hashArray = SHA256.Create().ComputeHash(fileStream);
                fileStream.Close();
                hashStr = Convert.ToBase64String(hashArray);
            }

            return hashStr;
        }

        /// <summary>
        /// Is service running
        /// </summary>
        /// <param name="serviceName">Name of service</param>
        /// <returns>Indicate whether service is running</returns>
        private bool IsServiceRunning(string serviceName)
        {
            bool result = false;
            try
            {
                // Both names are lowercased with the invariant culture, so the match ignores case.
                // Any exception, such as a denied service query, is logged and counts as not
                // running.
                var service = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName.ToLowerInvariant() == serviceName.ToLowerInvariant());
                if (service != null)
                {
                    if (service.Status == ServiceControllerStatus.Running)
                    {
                        LogUtil.Logger.Info("Service is running.");
                        result = true;
                    }
                    else
                    {
                        LogUtil.Logger.Info($"Service status is {service.Status}");
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn("Get rpcnet service status exception:" + e.Message);
            }

            return result;
        }

        /// <summary>
        /// Wait to set the latest status
        /// </summary>
        private void WaitForTime()
        {
            // Blocks the calling thread for two seconds before every SetStatus event. A fully
            // successful DoInstall fires seven statuses from NotFinished to ServiceOnline, so it
            // spends about fourteen seconds in these pauses.
            Thread.Sleep(2000);
        }

        /// <summary>
        /// Get a 8 character random directory name
        /// </summary>
        /// <returns>a random directory name</returns>
        private string GetRandomDirName()
        {
            // Throwing away the period (.) of the random file name gives an 8 chars alpha numeric name
            return Path.GetRandomFileName().Replace(".", string.Empty);
        }
    }
}
