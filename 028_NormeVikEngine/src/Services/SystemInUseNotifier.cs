/*
 * Watches for the interactive user signing out by launching a helper process in the user session
 * and passing it two global mutex names. The instance holds one mutex, owned from construction
 * until Dispose. A background task waits for the second mutex to appear, then waits on it. If that
 * wait ends with AbandonedMutexException, it raises OnUserSignout. Dispose releases the owned
 * mutex, waits for the helper to exit, then cancels the background task.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Evritra.VantageService.Utilities.Impersonate;
using Evritra.VantageService.Utilities.ProcessUtil;
using NormeVik.Core.Utils;
using NormeVik.Engine.Utils;

namespace NormeVik.Engine.Services
{
    internal class SystemInUseNotifier : IDisposable
    {
        /// <summary>
        /// The Global prefix makes the name visible across sessions, and the Guid keeps it unique
        /// for each instance.
        /// </summary>
        private readonly string userSignoutMutexName = $@"Global\NSIU-{Guid.NewGuid()}";
        private readonly Mutex mutex;
        private readonly Process process;
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        private bool alreadyDisposed;

        public event EventHandler OnUserSignout;

        public SystemInUseNotifier()
        {
            var mutexName = $@"Global\NSIU-{Guid.NewGuid()}";

            // The mutex is created owned by the constructing thread. Mutex.ReleaseMutex throws
            // unless it is called by the owning thread, so Dispose must run on that thread.
            using (new ImpersonateHelper())
            {
                this.mutex = new Mutex(true, mutexName);
            }

            // The helper executable is expected beside the executing assembly, and its signature
            // is checked before launch.
            var fileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly()?.Location ?? string.Empty), @"NotifySystemInUseLegacy.exe");
            FileSecurityUtils.ThrowIfNotSignedByEvritra(fileName);

            using (var processLauncher = new ProcessLauncher())
            {
                // The helper's arguments are the two mutex names, separated by a space.
                this.process = processLauncher.LaunchUserProcess(fileName, $"{mutexName} {this.userSignoutMutexName}");
            }

            Task.Run(() => this.CheckUserSignout(this.cancellationTokenSource.Token), this.cancellationTokenSource.Token);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer only marks the instance disposed; the mutex, process and token source are
        /// touched only by an explicit Dispose.
        /// </summary>
        ~SystemInUseNotifier() => this.Dispose(false);

        protected virtual void Dispose(bool disposing)
        {
            if (this.alreadyDisposed)
            {
                return;
            }

            if (disposing)
            {
                if (this.mutex != null)
                {
                    this.mutex.ReleaseMutex();
                    this.mutex.Dispose();
                }

                if (this.process != null)
                {
                    // WaitForExit has no timeout, so Dispose blocks until the launched process
                    // ends. The background task is only cancelled after that.
                    this.process.WaitForExit();
                    this.process.Dispose();
                }

                this.cancellationTokenSource.Cancel();
                this.cancellationTokenSource.Dispose();
            }

            this.alreadyDisposed = true;
        }

        private void CheckUserSignout(CancellationToken cancellationToken)
        {
            Mutex userSignOutMutex = null;
            var mutexOpened = false;

            try
            {
                LogUtil.Logger.Log(LogUtil.Logger.Level.Info, "[CheckUserSignout] Start checking for user sign-out...");

                // Polls once a second until the sign-out mutex exists, checking for cancellation
                // before each attempt.
                while (!mutexOpened)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    mutexOpened = Mutex.TryOpenExisting(this.userSignoutMutexName, out userSignOutMutex);

                    if (!mutexOpened)
                    {
                        LogUtil.Logger.Log(LogUtil.Logger.Level.Info, "[CheckUserSignout] Mutex does not exist yet. Retrying...");
                        Thread.Sleep(1000);
                    }
                }

                LogUtil.Logger.Log(LogUtil.Logger.Level.Info, "[CheckUserSignout] Mutex exists! Waiting for the sign-out event...");

                // Waits in 30-second slices so cancellation is checked between them.
                while (!userSignOutMutex.WaitOne(1000 * 30))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    LogUtil.Logger.Log(LogUtil.Logger.Level.Info, "[CheckUserSignout] waiting...");
                }

                LogUtil.Logger.Log(LogUtil.Logger.Level.Info, "[CheckUserSignout] The mutex has been signalized, so that means no sign-out occurred!");
            }
            catch (OperationCanceledException)
            {
                LogUtil.Logger.Log(LogUtil.Logger.Level.Info, "[CheckUserSignout] Operation has been canceled!");
            }
            catch (AbandonedMutexException)
            {
                LogUtil.Logger.Log(LogUtil.Logger.Level.Info, "[CheckUserSignout] The mutex has been abandoned! Notifying that a sign-out is about to occur...");
                this.OnUserSignout?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Log(LogUtil.Logger.Level.Error, $"[CheckUserSignout] An unexpected error has occurred: {ex.Message}");
                LoggerUtils.LogStackTraceIfDebug(ex);
            }
            finally
            {
                // Disposes the opened handle on every exit path.
                userSignOutMutex?.Dispose();
            }
        }
    }
}
