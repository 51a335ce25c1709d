/*
 * Starts a separate server executable on demand, waits until it signals readiness, and sends it
 * JSON requests over an RPC client. Each request goes through SendRequestToServer, which asks
 * GetClient for a connection. When the server is not ready, GetClient starts it under a lock,
 * either directly or through a launcher that can elevate or de-elevate it, then blocks until the
 * server signals. Readiness is a named mutex, except under Mono, where a probe connection to the
 * server's named pipe is used instead. The mutex and endpoint names each carry a fresh GUID per
 * instance, and after a refused elevation, requests fail at once for half a second.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Threading;
using Evritra.LdeApi.Core.Constants;
using Evritra.LdeApi.Core.Enums;
using Evritra.LdeApi.Core.Exceptions;
using Evritra.LdeApi.Core.Interfaces;
using Evritra.LdeApi.Core.JsonObjects;
using Evritra.LdeApi.Core.Models;
using Evritra.LdeApi.Core.Utils;
using Newtonsoft.Json;

namespace Evritra.LdeApi.Client
{
    public class LdeApiClientBase
    {
        /// <summary>
        /// Holds the result of the latest start attempt: Started, UserDeniedUAC or
        /// RPCServerNotStarted. Only the constructor sets NotStarted, so it never goes back to that
        /// value.
        /// </summary>
        public ServerStartStatus StartStatus { get; private set; }

        /// <summary>
        /// Sent to the server on its command line. The Global\ prefix puts the mutex in the
        /// machine-wide namespace so another process can open it by name.
        /// </summary>
        private readonly string _ldeApiServerReadyMutex = $"Global\\LDEAPI-SERVER-READY-{Guid.NewGuid()}";
        protected readonly ILogger _logger;
        private readonly string _logFilePath;
        private readonly string _processMonitorProcessName;
        private readonly FileSecurityUtils _fileSecurity;
        /// <summary>
        /// Sent to the server, used to build the RPC client, and used as the pipe name that
        /// EndpointIsServed probes, so all three must agree.
        /// </summary>
        private readonly string _rpcEndpoint = $"lde-api-server-endpoint-{Guid.NewGuid()}";
        /// <summary>
        /// Serializes readiness checks and server starts so two threads cannot both find the server
        /// missing and launch it twice. LdeApiServerIsReady takes this lock again from inside
        /// StartTheServerIfNeeded, which Monitor allows for the same thread.
        /// </summary>
        private readonly object _lockServerStarts = new object();
        protected Process _process;
        protected GarneVel.RpcClient _client;
        protected ServerInitMode _ldeApiServerInitMode;
        /// <summary>
        /// Together with _lastUserResponse, this sets the 500ms window in which a new request fails
        /// without prompting again.
        /// </summary>
        protected bool _uacDeniedByUser;
        private readonly string _openProcessError;
        private DateTime _lastUserResponse = DateTime.Now;

        private readonly Action<UacStatus> _notifyUacStatus;

        /// <summary>
        /// Only stores settings. No server is started until the first request needs one, and the
        /// process monitor name is ignored under Mono.
        /// </summary>
        protected LdeApiClientBase(string logFilePath, ILogger logger, Action<UacStatus> notifyUacStatus = null,
            ServerInitMode serverInitMode = ServerInitMode.NotDefined,
            string processMonitorProcessName = "GarneVel-(NormeVik)")
        {
            _notifyUacStatus = notifyUacStatus;
            _logFilePath = logFilePath;
            _processMonitorProcessName = processMonitorProcessName;
            _logger = logger;
            _ldeApiServerInitMode = serverInitMode;
            StartStatus = ServerStartStatus.NotStarted;
            _fileSecurity = new FileSecurityUtils(logger);

            _logger?.Log(LogLevel.Trace, "Start");
            _logger?.Log(LogLevel.Debug, $"serverInitMode: {serverInitMode} logFilePath: {logFilePath}, logger: {logger}");
            _logger?.Log(LogLevel.Trace, "End");
        }

        /// <summary>
        /// Asks the running LdeApi.Server to finalize and waits for it to exit.
        /// </summary>
        public void ChangeServerMode()
        {
            _logger?.Log(LogLevel.Trace, "Start");
            try
            {
                // If the LdeApi.Server isn't running, there's nothing to finalize 
                if (!LdeApiServerIsReady())
                {
                    _logger?.Log(LogLevel.Debug, "LdeApi.Server isn't running, so nothing to do.");
                    return;
                }

                var request = new Request() { Method = ServerMethods.ChangeServerMode };

                // Readiness is checked against this instance's own GUID-based names, so a ready
                // server is the one this instance started and _process refers to it.
                SendRequestToServer(request);

                // The wait's result is only logged. A server still running after the timeout is
                // not treated as an error here, though the next StartServer waits for it by
                // process name.
                _logger?.Log(LogLevel.Debug, "Request to finalize LdeApi.Server has been sent. Waiting for LdeApi.Server finalization...");

                // Wait for up to 60s for the server to finalize. More than 60s to finalize is also acceptable. 
                bool finishGracefully = _process.WaitForExit(60000);

                _logger?.Log(LogLevel.Debug, $"LdeApi.Server finalized in up to {60000}ms: {finishGracefully}");
            }
            finally
            {
                _logger?.Log(LogLevel.Trace, "End");
            }
        }

        /// <summary>
        /// Returns the final response's Payload, or null if the response JSON deserializes to null.
        /// Intermediate messages go to onProgress as Result objects. A final response of type Error
        /// is read as a JSON-serialized Exception and thrown. Transport failures are logged and
        /// rethrown unchanged.
        /// </summary>
        protected string SendRequestToServer(Request payload, Action<Result> onProgress = null)
        {
            _logger?.Log(LogLevel.Trace, "Start");

            var requestJson = JsonConvert.SerializeObject(payload);
            string responseJson;

            try
            {
                // The callback returns 0 for every intermediate message, and each message is
                // deserialized whether or not onProgress is set.
                responseJson = GetClient().MakeRequest(requestJson, response =>
                {
                    _logger?.Log(LogLevel.Debug, $"Intermediate server response: {response}");

                    // onProgress is called for every intermediate server response, so no need to call it in the final response
                    var result = JsonConvert.DeserializeObject<Result>(response);

                    onProgress?.Invoke(result);

                    return 0;
                });
            }
            catch (Exception e)
            {
                _logger?.Log(LogLevel.Error, $"Could not make the request to the server. {e.Message}");
                throw;
            }

            _logger?.Log(LogLevel.Debug, $"Server response: {responseJson}");

            var response = JsonConvert.DeserializeObject<Response>(responseJson);

            if (response != null && response.Type == ResponseType.Error)
            {
                _logger?.Log(LogLevel.Error, $"Error returned in the server response: {response?.Payload}");
                throw JsonConvert.DeserializeObject<Exception>(response?.Payload);
            }

            _logger?.Log(LogLevel.Trace, "End");

            return response?.Payload;
        }

        /// <summary>
        /// The existing client is returned only while the server is ready. Otherwise the order
        /// matters: the UAC window check comes first so a just-refused prompt is not shown again,
        /// then the server start, which blocks until ready, then client creation.
        /// </summary>
        private GarneVel.RpcClient GetClient()
        {
            _logger?.Log(LogLevel.Trace, "Start");

            if (_client == null || !LdeApiServerIsReady())
            {
                ChecksIfUacPromptWasShownRecently();

                StartTheServerIfNeeded();

                CreateClientIfNeeded();
            }

            _logger?.Log(LogLevel.Trace, "End");

            return _client;
        }

        /// <summary>
        /// The client is created once and kept, and a restarted server is given the same endpoint
        /// name, since _rpcEndpoint is fixed per instance.
        /// </summary>
        private void CreateClientIfNeeded()
        {
            if (_client == null)
            {
                _client = new GarneVel.RpcClient(_rpcEndpoint);
            }
        }

        /// <summary>
        /// The readiness check is repeated inside the lock because another thread may have started
        /// the server after GetClient's check. The refusal flag is cleared before each attempt.
        /// CreatesAnExceptionForServerStartFailure always throws, so the mutex wait runs only after
        /// a successful start.
        /// </summary>
        private void StartTheServerIfNeeded()
        {
            lock (_lockServerStarts)
            {
                if (!LdeApiServerIsReady())
                {
                    _uacDeniedByUser = false;

                    if (!StartServer(_logFilePath, _ldeApiServerReadyMutex, _rpcEndpoint, _processMonitorProcessName))
                    {
                        CreatesAnExceptionForServerStartFailure();
                    }

                    OpenAndWaitLdeApiServerMutex(_ldeApiServerReadyMutex);
                }
            }
        }

        /// <summary>
        /// Always throws. It throws UserElevationDeniedException when the last start status is a
        /// refusal, also stamping the time for the 500ms window, and otherwise a plain Exception.
        /// </summary>
        private void CreatesAnExceptionForServerStartFailure()
        {
            if (StartStatus == ServerStartStatus.UserDeniedUAC)
            {
                _uacDeniedByUser = true;
                _lastUserResponse = DateTime.Now;
                _logger?.Log(LogLevel.Debug, "User Elevation was cancelled by the user.");
                throw new UserElevationDeniedException("User Elevation was cancelled by the user.");
            }

            _logger?.Log(LogLevel.Debug, "RPC Server not started");
            throw new Exception("RPC Server not started");
        }

        /// <summary>
        /// Example: elevation is refused at t=0. A request at t=300ms throws here without a prompt.
        /// At t=600ms the check passes and a new start, with a new prompt, is attempted.
        /// </summary>
        private void ChecksIfUacPromptWasShownRecently()
        {
            if (_uacDeniedByUser)
            {
                var lastPrompt = DateTime.Now.Subtract(_lastUserResponse);
                if (lastPrompt.TotalMilliseconds < 500)
                {
                    _logger?.Log(LogLevel.Debug, "UAC prompt was shown recently. Returning an exception.");
                    throw new UserElevationDeniedException("User Elevation was canceled by the user.");
                }
            }
        }

        /// <summary>
        /// Any exception counts as not ready, including the WaitHandleCannotBeOpenedException
        /// raised when the mutex does not exist. On Windows the mutex is only opened and closed,
        /// never waited on. The Mono branch throws the same exception type so both paths end in the
        /// catch.
        /// </summary>
        private bool LdeApiServerIsReady()
        {
            lock (_lockServerStarts)
            {
                try
                {
                    if (!_namedMutexesAreLocal)
                    {
                        Mutex.OpenExisting(_ldeApiServerReadyMutex).Dispose();
                    }
                    else if (!EndpointIsServed())
                    {
                        throw new WaitHandleCannotBeOpenedException(_ldeApiServerReadyMutex);
                    }
                    _logger?.Log(LogLevel.Debug, "LdeApiServer is ready.");
                    return true;
                }
                catch
                {
                    _logger?.Log(LogLevel.Debug, "LdeApiServer is not ready.");
                    return false;
                }
            }
        }

        /// <summary>
        /// Mono's named mutexes do not cross processes, so there the ready mutex of LdeApi.Server is never
        /// seen; the server's RPC endpoint, which it opens just before it releases that mutex, tells instead.
        /// </summary>
        private static readonly bool _namedMutexesAreLocal = Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// The name under which another process sees this one under Mono (the runtime's, not the program's),
        /// for LdeApi.Server to watch this process by.
        /// </summary>
        private static string MonoProcessName() => Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName);

        /// <summary>
        /// Tries for 100ms to connect to the named pipe on the local machine ("."). Success means
        /// something is listening, and the probe is disposed at once. A timeout or any other error
        /// returns false.
        /// </summary>
        private bool EndpointIsServed()
        {
            try
            {
                using (var probe = new System.IO.Pipes.NamedPipeClientStream(".", _rpcEndpoint, System.IO.Pipes.PipeDirection.InOut))
                {
                    probe.Connect(100);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Starts the launcher from this assembly's folder after its signature check. It passes -a
        /// for elevated or -u otherwise, then the quoted server path, then the encoded server
        /// argument string. It blocks until the launcher exits, whose exit code carries the
        /// server's PID on success. Example: exit 4120 returns process 4120, -1223 throws
        /// UserElevationDeniedException, -2 throws SecurityException, and -5 throws an Exception
        /// reporting error code 5.
        /// </summary>
        private Process StartServerUsingLauncher(string serverPath, string serverArguments, bool elevated)
        {
            _logger?.Log(LogLevel.Trace, "Start");

            var executingAssembly = Assembly.GetExecutingAssembly();

            if (executingAssembly == null)
            {
                throw new Exception("Couldn't find the executing assembly");
            }

            var launcherPath = Path.Combine(Path.GetDirectoryName(executingAssembly.Location), "LdeApi.Launcher.exe");
            ValidateLdeApiLauncher(launcherPath);

            var encodedArguments = serverArguments.ToBase64String();

            var modeFlag = elevated ? "-a" : "-u";
            var launcherArguments = modeFlag + " \"" + serverPath + "\" " + encodedArguments;

            _logger?.Log(LogLevel.Debug, "Starting [" + launcherPath + "] using arguments [" + launcherArguments + "].");

            using (var launcher = new VantageService.Utilities.ProcessUtil.ProcessLauncher())
            {
                var launcherProcess = launcher.LaunchUserProcess(launcherPath, launcherArguments, null);

                _logger?.Log(LogLevel.Debug, $"{"LdeApi.Launcher.exe"} has been launched. PID: {launcherProcess.Id} - Handle: {launcherProcess.Handle}. Waiting for LdeApi.Server to be launched...");

                launcherProcess.WaitForExit();

                _logger?.Log(LogLevel.Debug, $"{"LdeApi.Launcher.exe"} is finished. Exit code: {launcherProcess.ExitCode}");

                // The specific codes are tested before the general negative check, which would
                // otherwise catch them.
                if (launcherProcess.ExitCode == -1223)
                {
                    throw new UserElevationDeniedException("User has denied UAC");
                }

                if (launcherProcess.ExitCode == -2)
                {
                    throw new SecurityException(Path.GetFileName(serverPath) + " is not signed by Evritra and won't be started!");
                }

                if (launcherProcess.ExitCode < 0)
                {
                    throw new Exception("Something went wrong when launching " + Path.GetFileName(serverPath) + ". " +
                                        $"Error code: {launcherProcess.ExitCode * -1}");
                }

                _logger?.Log(LogLevel.Trace, "End");

                // GetProcessById throws if that process has already exited. StartServer then
                // counts the start as a general failure.
                return Process.GetProcessById(launcherProcess.ExitCode);
            }
        }

        /// <summary>
        /// Returns true on success. On a launch failure it sets StartStatus and returns false
        /// instead of throwing, and GetClient's path turns false into an exception. The wait for an
        /// earlier server and the signature checks run before the try, so their exceptions
        /// propagate directly rather than returning false.
        /// </summary>
        private bool StartServer(string logFilePath, string ldeApiServerReadyMutex, string rpcEndpoint, string processMonitorProcessName)
        {
            _logger?.Log(LogLevel.Trace, "Start");

            WaitLastLdeApiServerProcessFinalization();

            _logger?.Log(LogLevel.Debug, "logFilePath: " + logFilePath + ", LdeApiServerReadyMutex: " +
                                          ldeApiServerReadyMutex + ", rpcEndpoint: " + rpcEndpoint + ", serverExecutableName: " + "LdeApi.Server.exe" + ", processMonitorProcessName: " + processMonitorProcessName);

            var executingAssembly = Assembly.GetExecutingAssembly();

            if (executingAssembly == null)
            {
                throw new Exception("Couldn't find the executing assembly");
            }

            var ldeApiFolder = Path.GetDirectoryName(executingAssembly.Location);
            var ldeApiServerPath = Path.Combine(ldeApiFolder, "LdeApi.Server.exe");
            var ffiDllPath = Path.Combine(ldeApiFolder, "lsdk.dll");

            // The log path and monitor name are encoded. The endpoint and mutex names go in as
            // they are, since their formats hold no spaces and stay single tokens in the
            // space-separated argument string.
            var encodedLogFilePath = logFilePath.ToBase64String();
            var encodedProcessMonitorProcessName = (_namedMutexesAreLocal ? MonoProcessName() : processMonitorProcessName).ToBase64String();

            ValidateLdeApiServer(ldeApiServerPath);

            // lsdk.dll is checked as well as the executable, so an unsigned library next to the
            // server also stops the start.
            ValidateFfiInterface(ffiDllPath);

            var arguments = rpcEndpoint + " " + ldeApiServerReadyMutex + " " + encodedLogFilePath + " " + encodedProcessMonitorProcessName;

            _logger?.Log(LogLevel.Debug, "ldeApiServerPath: " + ldeApiServerPath + ", arguments: " + arguments);

            try
            {
                // NotDefined starts the server directly, with no window and at this process's own
                // privilege level. The other two modes go through the launcher.
                if (_ldeApiServerInitMode == ServerInitMode.NotDefined)
                {
                    _process = Process.Start(new ProcessStartInfo(ldeApiServerPath, arguments) { CreateNoWindow = true });
                }
                else
                {
                    var startElevated = _ldeApiServerInitMode == ServerInitMode.Elevated;

                    _logger?.Log(LogLevel.Debug, "Initializing LdeApi.Server with " + (startElevated ? "elevated" : "de-elevated") + " context");

                    _process = StartServerUsingLauncher(ldeApiServerPath, arguments, startElevated);
                }

                // Elevated is reported only in Elevated mode. NotDefined and the de-elevated mode
                // both report NotElevated.
                _notifyUacStatus?.Invoke(_ldeApiServerInitMode == ServerInitMode.Elevated ? UacStatus.Elevated : UacStatus.NotElevated);

                StartStatus = ServerStartStatus.Started;
                _logger?.Log(LogLevel.Debug, $"LdeApi.Server started. PID: {_process.Id}");
                _logger?.Log(LogLevel.Trace, "End");

                return true;
            }
            catch (System.ComponentModel.Win32Exception wx) when (wx.NativeErrorCode == 1223)
            {
                _logger?.Log(LogLevel.Info, $"User Elevation was cancelled by the user. Error message: {wx.Message}. Error code: {wx.NativeErrorCode}.");
                HandleUacDenied();
            }
            catch (UserElevationDeniedException eex)
            {
                _logger?.Log(LogLevel.Info, "User Elevation was cancelled by the user. Error message: " + eex.Message + ".");
                HandleUacDenied();
            }
            catch (Exception e)
            {
                // Any other failure is logged with its message and HResult and then swallowed. The
                // status tells CreatesAnExceptionForServerStartFailure to throw the generic error.
                _logger?.Log(LogLevel.Error, $"Error trying to execute LdeApi.Server. Error message: {e.Message}. Error code: {e.HResult}.");
                StartStatus = ServerStartStatus.RPCServerNotStarted;
            }

            _logger?.Log(LogLevel.Trace, "End");

            return false;
        }

        /// <summary>
        /// The status set here is what CreatesAnExceptionForServerStartFailure reads to choose
        /// UserElevationDeniedException.
        /// </summary>
        private void HandleUacDenied()
        {
            StartStatus = ServerStartStatus.UserDeniedUAC;
            _notifyUacStatus?.Invoke(UacStatus.Denied);
        }

        /// <summary>
        /// This and the two validators below delegate to FileSecurityUtils, whose exception aborts
        /// the start before any process is launched.
        /// </summary>
        private void ValidateLdeApiServer(string ldeApiServerPath)
        {
            _fileSecurity.ThrowIfNotSignedByEvritra(ldeApiServerPath);
        }

        private void ValidateFfiInterface(string ffiDllPath)
        {
            _fileSecurity.ThrowIfNotSignedByEvritra(ffiDllPath);
        }

        private void ValidateLdeApiLauncher(string ldeApiLauncherPath)
        {
            _fileSecurity.ThrowIfNotSignedByEvritra(ldeApiLauncherPath);
        }

        /// <summary>
        /// Waits for the termination of the last LdeApi.Server process to avoid running multiple instances of LdeApi.Server.
        /// </summary>
        private void WaitLastLdeApiServerProcessFinalization()
        {
            _logger?.Log(LogLevel.Trace, "LdeApiClient::WaitLastLdeApiServerProcessFinalization" + " Start");
            try
            {
                // Only the first process found with this name is waited on, whichever client
                // started it. Any error is logged and rethrown, and it escapes StartServer because
                // that call comes before its try.
                using (var lastProcess = Process.GetProcessesByName("LdeApi.Server").FirstOrDefault())
                {
                    if (lastProcess != null)
                    {
                        _logger?.Log(LogLevel.Trace, $"Wait for the last LdeApi.Server process with PID: {lastProcess.Id} to finish.");

                        // Kill the last LdeApi.Server process if it has not finished due to timeout reached (30s)
                        if (!lastProcess.WaitForExit(30000))
                        {
                            lastProcess.Kill();
                            // The result of this short wait after Kill is not checked, so the
                            // start continues either way.
                            lastProcess.WaitForExit(3000);
                            _logger?.Log(LogLevel.Trace, $"It was necessary to force terminate the last LdeApi.Server process due to the timeout reached.");
                        }

                        _logger?.Log(LogLevel.Trace, "Last LdeApi.Server process finished.");
                    }
                }
            }
            catch (Exception e)
            {
                _logger?.Log(LogLevel.Error, "Could not wait for the last LdeApi.Server process finalization. " + e.Message);
                throw;
            }

            _logger?.Log(LogLevel.Trace, "LdeApiClient::WaitLastLdeApiServerProcessFinalization" + " End");
        }

        /// <summary>
        /// Polls every 500ms until the mutex can be opened on Windows or the pipe accepts a
        /// connection under Mono. Once the mutex opens, WaitOne blocks until the server releases
        /// it, and it is released again at once, so it serves only as a signal. Any failure,
        /// including the timeout, is rethrown as a new Exception with its message prefixed.
        /// </summary>
        private void OpenAndWaitLdeApiServerMutex(string mutexName)
        {
            _logger?.Log(LogLevel.Trace, "Start");
            // Twenty retries mean 21 checks and 20 sleeps, for about 10s in total. Under Mono each
            // pipe probe can add up to 100ms more.
            var attempts = 20; //Wait up to 10 seconds

            try
            {
                Mutex mutex = null;
                while (!(_namedMutexesAreLocal ? EndpointIsServed() : Mutex.TryOpenExisting(mutexName, out mutex)))
                {
                    if (attempts == 0)
                    {
                        _logger?.Log(LogLevel.Fatal, "Mutex " + mutexName + " could not be opened!");
                        throw new Exception("Mutex " + mutexName + " could not be opened!");
                    }

                    Thread.Sleep(500);
                    attempts--;
                }

                // Under Mono the mutex stays null. The using block and the null-conditional calls
                // then do nothing, and the successful pipe probe alone counts as ready.
                using (mutex)
                {
                    // This wait has no timeout, so it lasts as long as the server holds the mutex.
                    mutex?.WaitOne();
                    mutex?.ReleaseMutex();
                }
            }
            catch (Exception e)
            {
                _logger?.Log(LogLevel.Fatal, "Could not start the server process. " + e.Message + ": " + _openProcessError);
                throw new Exception("Could not start the server process. " + e.Message + ": " + _openProcessError);
            }

            _logger?.Log(LogLevel.Trace, "End");
        }
    }
}
