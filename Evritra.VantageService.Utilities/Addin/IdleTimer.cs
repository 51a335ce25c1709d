using System;
using System.Threading;
using Evritra.VantageService.Utilities.LogUtil;

namespace Evritra.VantageService.Utilities.Addin
{
    /// <summary>
    /// Ends the addin host process when no request has been served for the idle timeout (counted
    /// from the end of the last request in flight), unless the addin has asked to be kept alive
    /// (AddinEnvironment.RequestKeepAlive, until CancelKeepAlive).
    /// </summary>
    public static class IdleTimer
    {
        private static readonly object Gate = new object();
        private static Timer _timer;
        private static int _timeoutMs;
        private static int _inFlight;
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

        internal static void Begin()
        {
            lock (Gate)
            {
                _inFlight++;
            }
        }

        internal static void End()
        {
            lock (Gate)
            {
                if (--_inFlight == 0)
                {
                    Touch();
                }
            }
        }

        internal static void KeepAlive(bool keep)
        {
            _keepAlive = keep;
            Touch();
        }

        private static void OnIdle()
        {
            lock (Gate)
            {
                if (_keepAlive)
                {
                    Touch();
                    return;
                }

                // The last request to end starts the countdown again.
                if (_inFlight > 0)
                {
                    return;
                }

                Logger.Info($"Addin host idle for {_timeoutMs / 1000} s, exiting");
                Environment.Exit(0);
            }
        }
    }
}
