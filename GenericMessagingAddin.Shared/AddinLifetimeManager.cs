using System;
using System.Threading;
using System.Threading.Tasks;

namespace GenericMessagingAddin.Shared
{
    /// <summary>
    /// Holds the addin alive while work that waits on the user (a desktop or SL-Recs popup) is pending: each
    /// IncrementManualAsync is matched by a DecrementManual. A hold is dropped after SLRecsKeepAliveMinutes at the
    /// latest, unless StopTimer ends that wait first.
    /// </summary>
    public class AddinLifetimeManager
    {
        private static readonly Lazy<AddinLifetimeManager> Instance = new Lazy<AddinLifetimeManager>(() => new AddinLifetimeManager());

        private readonly Timer _timer;
        private int _manualCount;

        private AddinLifetimeManager()
        {
            _timer = new Timer(_ => Interlocked.Exchange(ref _manualCount, 0));
        }

        public static bool HasSLRecsPopupInQueue { get; set; }

        public static bool HasDesktopPopupInQueue { get; set; }

        public bool IsHeld => Volatile.Read(ref _manualCount) > 0;

        public static AddinLifetimeManager GetInstance()
        {
            return Instance.Value;
        }

        public Task IncrementManualAsync()
        {
            Interlocked.Increment(ref _manualCount);
            _timer.Change(TimeSpan.FromMinutes(KeepAliveManager.SLRecsKeepAliveMinutes), Timeout.InfiniteTimeSpan);
            KeepAliveManager.GetInstance().SetKeepAliveTime(KeepAliveManager.MinKeepAliveMinutes, false);
            return Task.CompletedTask;
        }

        public void DecrementManual()
        {
            if (Interlocked.Decrement(ref _manualCount) <= 0)
            {
                Interlocked.Exchange(ref _manualCount, 0);
                StopTimer();
            }
        }

        public void StopTimer()
        {
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }
    }
}
