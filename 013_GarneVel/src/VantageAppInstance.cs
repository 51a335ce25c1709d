/*
 * Lets one process per key act as the primary instance by starting an RPC server under a name
 * built from the package family name, the given key and the current term ID. IsCurrentInstance is
 * whatever the server's Start reports. Other processes send their activation as JSON to that
 * server and raise the other process's window. The server ignores callers from a different package
 * and raises Activated on a thread-pool thread for the rest.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.SerializeUtil;
using Evritra.VantageService.Utilities.WinRTHelper;
using GarneVel;
using GarneVel.Utilities;

namespace GarneVel
{
    /// <summary>
    /// 进程间激活处理
    /// </summary>
    internal class VantageAppInstance
    {
        private readonly string _key;
        private readonly RpcServer _server;
        private readonly string _thisPfn;

        private VantageAppInstance(string key)
        {
            _thisPfn = AppConfiguration.Instance.AppId;
            // Example: AppId "P", key "user" and term ID 2 give "P.user.2", so the same user in
            // different terms gets separate primaries.
            _key = $"{_thisPfn}.{key}.{TermIdHelper.GetCurrentTermId()}";
            _server = new RpcServer(_key);
            IsCurrentInstance = _server.Start(ActivationRedirected);
        }

        public event EventHandler<VantageActivationArgs> Activated;

        public bool IsCurrentInstance { get; }

        /// <summary>
        /// Always constructs a new object; whether it became the primary is known only through
        /// IsCurrentInstance.
        /// </summary>
        public static VantageAppInstance FindOrRegisterInstanceForKey(string key)
        {
            return new VantageAppInstance(key);
        }

        public void RedirectActivationTo(VantageActivationArgs activatedEventArgs)
        {
            //redirect all activation to first live instance
            try
            {
                // Connects under the same key, so the request reaches whichever process owns the
                // server, including this process when it is the primary.
                var client = new RpcClient(_key);
                client.MakeRequest(activatedEventArgs.ToJson());
                // Any exception from sending or from raising the window is only logged as a
                // warning.
                BringUIWindowToTop();
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn(ex.Message);
            }
        }

        public void UnRegister()
        {
            // Stop runs on a pool thread so a hanging Stop can be bounded; if it has not finished
            // within 1000 ms, the log line gets 100 ms and then the process kills itself.
            var waiter = new ManualResetEventSlim(false);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                _server.Stop();
                waiter.Set();
            });

            if (waiter.Wait(1000)) return;

            LogUtil.Logger.Fatal("Stopping RpcServer timed out for 3 seconds, killing process now!");
            Thread.Sleep(100);
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Always returns true with an empty response; a caller from another package family is
        /// acknowledged but its request is not parsed.
        /// </summary>
        private bool ActivationRedirected(string request, out string response, uint callerPid)
        {
            response = string.Empty;

            var callerPfn = WinRtUtil.GetPackageFamilyName(callerPid);

            if (_thisPfn != callerPfn)
            {
                return true;
            }

            var args = VantageActivationArgs.FromJson(request);

            // Raising Activated on the pool lets the RPC reply return at once instead of waiting
            // for handlers such as VantageProgram.OnActivated, which block until the UI is ready.
            ThreadPool.QueueUserWorkItem(_ => Activated?.Invoke(this, args));
            return true;
        }

        private void BringUIWindowToTop()
        {
            var currentProcess = Process.GetCurrentProcess();
            var appProcesses = Process.GetProcessesByName(currentProcess.ProcessName);
            var currentFilePath = currentProcess.MainModule?.FileName;

            // Picks another process with the same name and executable path that has a main window;
            // First throws when none matches, and RedirectActivationTo's catch logs that.
            var instanceWindowHandle = appProcesses
                .First(p =>
                    p.MainWindowHandle != IntPtr.Zero &&
                    p.Id != currentProcess.Id &&
                    p.MainModule?.FileName == currentFilePath)?.MainWindowHandle ?? IntPtr.Zero;

            //bring window to top
            WindowUtil.BringWindowToTop(instanceWindowHandle);
        }
    }
}
