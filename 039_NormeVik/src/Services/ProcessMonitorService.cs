using NormeVik.Core.Factories;
using NormeVik.Engine.Modules;
using NormeVik.LdeApi.LdeApiManager;
using Evritra.LdeApi.Core.Enums;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace NormeVik.Services
{
    /// <summary>
    /// Monitors the lifecycle of the Evritra Vantage process.
    /// Implements the Singleton pattern to ensure a single global instance.
    /// Provides functionality to register callback actions triggered on process exit.
    /// </summary>
    public sealed class ProcessMonitorService
    {
        // Singleton
        private static readonly Lazy<ProcessMonitorService> _instance = new Lazy<ProcessMonitorService>(() => new ProcessMonitorService());
        private int _processId;
        private Action<int> _terminateApplicationCallback;
        private static readonly object _controlAccess = new object();

        private ProcessMonitorService() { }

        /// <summary>
        /// Gets the singleton instance of the ProcessMonitorService.
        /// </summary>
        public static ProcessMonitorService GetInstance()
        {
            return _instance.Value;
        }

        /// <summary>
        /// Start watcher that runs asynchronously on a background thread.
        /// If core fails, terminates the process worker.
        /// </summary>
        /// <param name="processId">Process Id</param>
        /// <param name="terminateApplicationCallback">Callback to terminate the application</param>
        public void GarneVelProcessWatcher(int processId, Action<int> terminateApplicationCallback)
        {
            lock (_controlAccess)
            {
                //If already mon for same process, nothing to do
                if (_processId == processId)
                {
                    return;
                }

                // The callback is replaced on each new caller; termination always invokes the most
                // recently stored one.
                _terminateApplicationCallback = terminateApplicationCallback;
                _processId = processId;

                _ = Task.Run(async () =>
                {
                    LoggerFactory.Info<ProcessMonitorService>("Start", nameof(GarneVelProcessWatcher));
                    LoggerFactory.Trace<ProcessMonitorService>($"{nameof(processId)}: {processId}",
                        nameof(GarneVelProcessWatcher));

                    Process garneVelProcess = null;
                    // Continuations run asynchronously, so setting the result from the Exited
                    // handler does not run the waiting code inside that handler. Each watcher has
                    // its own source, so one caller's exit releases only its own watcher.
                    var garneVelTaskControl = new TaskCompletionSource<bool>(
                        TaskCreationOptions.RunContinuationsAsynchronously);
                    try
                    {
                        garneVelProcess = GetProcessById(processId);

                        // A caller that is already gone still goes through the full termination
                        // workflow, so state is reset and waiters are released.
                        if (garneVelProcess == null || garneVelProcess.HasExited)
                        {
                            await TerminateApplicationWorkflowAsync(processId, garneVelTaskControl);
                            return;
                        }

                        RegisterProcessExitCallback(garneVelProcess, garneVelTaskControl);

                        // Wait for process to exit
                        await garneVelTaskControl.Task;
                        return;
                    }
                    catch (Exception exception)
                    {
                        // Clearing the pid lets a later request from the same caller start a new
                        // watcher after a failure.
                        _processId = 0;
                        garneVelTaskControl.TrySetResult(false);

                        LoggerFactory.Error<ProcessMonitorService>("Exception", exception, nameof(GarneVelProcessWatcher));
                        return;
                    }
                    finally
                    {
                        garneVelProcess?.Dispose();
                        LoggerFactory.Info<ProcessMonitorService>("End", nameof(GarneVelProcessWatcher));
                    }
                });
            }
        }

        /// <summary>
        /// Registers a callback that triggers when the specified process exits.
        /// </summary>
        /// <param name="targetProcess">Target process</param>
        /// <param name="garneVelTaskControl">The source its watcher awaits</param>
        private void RegisterProcessExitCallback(Process targetProcess, TaskCompletionSource<bool> garneVelTaskControl)
        {
            try
            {
                LoggerFactory.Info<ProcessMonitorService>("Start", nameof(RegisterProcessExitCallback));
                // Exited is raised only when EnableRaisingEvents is true, so this must come before
                // the handler can fire.
                targetProcess.EnableRaisingEvents = true;

                // The handler is async void, so an exception rethrown by the workflow is not
                // observed by any awaiting code and is caught here.
                targetProcess.Exited += async (sender, args) =>
                {
                    try
                    {
                        await TerminateApplicationWorkflowAsync(targetProcess.Id, garneVelTaskControl);
                    }
                    catch (Exception)
                    {
                        // Already logged by the termination workflow.
                    }
                };
            }
            catch (Exception exception)
            {
                LoggerFactory.Error<ProcessMonitorService>("Exception", exception, nameof(RegisterProcessExitCallback));
                throw;
            }
            finally
            {
                LoggerFactory.Info<ProcessMonitorService>("End", nameof(RegisterProcessExitCallback));
            }
        }

        /// <summary>
        /// Performs post-execution cleanup, resets shared state, 
        /// and terminates the addin application.
        /// </summary>
        /// <param name="callerPid">The PID of the process that requested termination.</param>
        /// <param name="garneVelTaskControl">The source the caller's watcher awaits.</param>
        private async Task TerminateApplicationWorkflowAsync(int callerPid, TaskCompletionSource<bool> garneVelTaskControl)
        {
            LoggerFactory.Info<ProcessMonitorService>("Start", nameof(TerminateApplicationWorkflowAsync));

            try
            {
                // Cancel any ongoing scan
                var cancelResponse = BaseContract.Instance.CancelScan(true);
                LoggerFactory.Trace<ProcessMonitorService>($"Canceled Scan With Response: {cancelResponse}", nameof(TerminateApplicationWorkflowAsync));

                // Clearing the flag lets the next caller's InitServerMode pick a mode again.
                ServerInitModeService.GetInstance().ClearInitServerMode();

                await LdeApiManager.GetInstance().ChangeServerMode(ServerInitMode.None);
                // This lets the next Configure reset the init mode once more for the new caller.
                ConfigureAddinService.GetInstance().Reset();
                // This releases the watcher task awaiting this source.
                garneVelTaskControl.TrySetResult(true);
                AddinLifeCycleManager.CancelKeepAlive();
            }
            catch (Exception exception)
            {
                LoggerFactory.Error<ProcessMonitorService>("Exception", exception, nameof(TerminateApplicationWorkflowAsync));
                throw;
            }
            finally
            {
                // The callback runs in finally, so the waiting request in AddinEntry is signalled
                // even when cleanup throws.
                _terminateApplicationCallback(callerPid);
                LoggerFactory.Info<ProcessMonitorService>("End", nameof(TerminateApplicationWorkflowAsync));
            }
        }

        /// <summary>
        /// Retrieves the Process object for the given process ID.
        /// </summary>
        /// <param name="processId">Evritra Vantage Process Id</param>
        public Process GetProcessById(int processId)
        {
            try
            {
                LoggerFactory.Info<ProcessMonitorService>("Start", nameof(GetProcessById));
                LoggerFactory.Trace<ProcessMonitorService>($"{nameof(processId)}: {processId}",
                    nameof(GetProcessById));

                // An unknown or exited pid makes Process.GetProcessById throw, so the watcher
                // reaches its catch block rather than the null check.
                return Process.GetProcessById(processId);
            }
            catch (Exception exception)
            {
                LoggerFactory.Error<ProcessMonitorService>("Exception", exception, nameof(GetProcessById));
                throw;
            }
            finally
            {
                LoggerFactory.Info<ProcessMonitorService>("End", nameof(GetProcessById));
            }
        }
    }
}
