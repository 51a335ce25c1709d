using System;
using System.Threading;
using Evritra.VantageService.Utilities.Addin;

namespace GenericMessagingAddin.Shared
{
    /// <summary>
    /// Keeps the addin host from idling out until a deadline: the host is asked to keep the addin alive and is
    /// released when the deadline passes, unless AddinLifetimeManager still holds the addin.
    /// </summary>
    public class KeepAliveManager
    {
        public const int MinKeepAliveMinutes = 5;
        public const int SLRecsKeepAliveMinutes = 30;

        private static readonly Lazy<KeepAliveManager> Instance = new Lazy<KeepAliveManager>(() => new KeepAliveManager());

        private readonly object _lock = new object();
        private readonly Timer _timer;
        private DateTime _deadline = DateTime.MinValue;
        private bool _active;

        private KeepAliveManager()
        {
            _timer = new Timer(_ => OnDeadline());
        }

        public static KeepAliveManager GetInstance()
        {
            return Instance.Value;
        }

        /// <summary>Without force the deadline only moves later; with force it is set to now plus the minutes.</summary>
        public void SetKeepAliveTime(int minutes, bool force)
        {
            lock (_lock)
            {
                var deadline = DateTime.UtcNow.AddMinutes(minutes);
                if (force || deadline > _deadline)
                {
                    _deadline = deadline;
                }

                if (!_active)
                {
                    _active = true;
                    AddinEnvironment.RequestKeepAlive();
                }

                _timer.Change(Due(), Timeout.InfiniteTimeSpan);
            }
        }

        private TimeSpan Due()
        {
            var due = _deadline - DateTime.UtcNow;
            return due < TimeSpan.Zero ? TimeSpan.Zero : due;
        }

        private void OnDeadline()
        {
            lock (_lock)
            {
                if (AddinLifetimeManager.GetInstance().IsHeld)
                {
                    _deadline = DateTime.UtcNow.AddMinutes(MinKeepAliveMinutes);
                    _timer.Change(Due(), Timeout.InfiniteTimeSpan);
                    return;
                }

                if (_active && DateTime.UtcNow >= _deadline)
                {
                    _active = false;
                    AddinEnvironment.CancelKeepAlive();
                }
            }
        }
    }
}
