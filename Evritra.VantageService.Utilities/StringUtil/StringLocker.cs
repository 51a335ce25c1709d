using System.Collections.Concurrent;

namespace Evritra.VantageService.Utilities.StringUtil
{
    /// <summary>
    /// One lock object per key, so that code can lock on a name.
    /// </summary>
    public static class StringLocker
    {
        private static readonly ConcurrentDictionary<string, object> Locks = new ConcurrentDictionary<string, object>();

        public static object GetLockObject(string key) => Locks.GetOrAdd(key, _ => new object());
    }
}
