using System;
using System.Collections.Concurrent;

namespace Evritra.VantageService.Utilities.CollectionUtil
{
    /// <summary>
    /// A queue whose reader waits for items. Null is a valid item (callers use it as an end mark).
    /// </summary>
    public sealed class EventDrivenQueue<T> : IDisposable
    {
        private readonly BlockingCollection<T> _items = new BlockingCollection<T>(new ConcurrentQueue<T>());

        public void Enqueue(T item)
        {
            _items.Add(item);
        }

        /// <summary>
        /// Waits up to timeoutMs for an item and returns onItem's answer for it, or onTimeout's
        /// answer when none came.
        /// </summary>
        public bool TryDequeue(Func<T, bool> onItem, Func<bool> onTimeout, int timeoutMs)
        {
            return _items.TryTake(out var item, timeoutMs) ? onItem(item) : onTimeout();
        }

        public void Dispose()
        {
            _items.Dispose();
        }
    }
}
