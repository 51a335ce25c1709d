/*
 * Keeps named stopwatches in one shared instance, so the start and end of an operation can be
 * timed from different places by name.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace GenericMessagingAddin.Utilities
{
    public class TimeStatisticHelper
    {
        public static TimeStatisticHelper Instance { get; } = new TimeStatisticHelper();

        private Dictionary<string, Stopwatch> _timers = new Dictionary<string, Stopwatch>();

        private TimeStatisticHelper()
        {
        }

        /// <summary>
        /// Starting an existing name resets its elapsed time to zero; null or empty names are
        /// ignored.
        /// </summary>
        public void Start(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            if (_timers.ContainsKey(name))
            {
                _timers[name].Restart();
            }
            else
            {
                _timers[name] = new Stopwatch();
                _timers[name].Start();
            }
        }

        /// <summary>
        /// Stopping keeps the elapsed time for later reads; unknown names are ignored.
        /// </summary>
        public void Stop(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            if (_timers.ContainsKey(name))
            {
                _timers[name].Stop();
            }
        }

        /// <summary>
        /// Returns -1 for null, empty or unknown names. A timer that is still running gives the
        /// time elapsed so far.
        /// </summary>
        public long GetElapsedMilliseconds(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return -1;
            }

            if (_timers.ContainsKey(name))
            {
                return _timers[name].ElapsedMilliseconds;
            }

            return -1;
        }
    }
}
