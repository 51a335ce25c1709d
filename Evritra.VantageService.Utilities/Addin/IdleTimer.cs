using System;
using System.Threading;
using Evritra.VantageService.Utilities.LogUtil;

namespace Evritra.VantageService.Utilities.Addin
{
    /// <summary>
    /// Ends the addin host process when no request has come for the idle timeout, unless the
    /// addin has asked to be kept alive (AddinEnvironment.RequestKeepAlive, until CancelKeepAlive).
    /// </summary>
    public static class IdleTimer
    {
        private static Timer _timer;
        private static int _timeoutMs;
        private static volatile bool _keepAlive;

        public static void Init(int seconds)
        {
            if (seconds <= 0)
            {
                return;
            }

            _timeoutMs = seconds * 1000;
            _timer = new Timer(_ => OnIdle(), null, _timeoutMs, Timeout.Infinite);
        }

        internal static void Touch()
        {
            _timer?.Change(_timeoutMs, Timeout.Infinite);
        }

        internal static void KeepAlive(bool keep)
        {
            _keepAlive = keep;
            Touch();
        }

        private static void OnIdle()
        {
            if (_keepAlive)
            {
                Touch();
                return;
            }

            Logger.Info($"Addin host idle for {_timeoutMs / 1000} s, exiting");
            Environment.Exit(0);
        }
    }
}
