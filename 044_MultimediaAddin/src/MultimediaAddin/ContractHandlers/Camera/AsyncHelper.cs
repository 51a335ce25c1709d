/*
 * Blocks the caller until an async delegate finishes, then returns its result or rethrows its
 * exception directly rather than wrapped in an AggregateException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MultimediaAddin.ContractHandlers.Camera
{
    public static class AsyncHelper
    {
        /// <summary>
        /// The default scheduler starts each delegate on a thread pool thread, so its awaits do not
        /// resume on the caller's context, and Unwrap waits for the inner task.
        /// </summary>
        private static readonly TaskFactory _myTaskFactory = new TaskFactory(CancellationToken.None,
                                                             TaskCreationOptions.None,
                                                             TaskContinuationOptions.None,
                                                             TaskScheduler.Default);
        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            return _myTaskFactory
                  .StartNew(func)
                  .Unwrap()
                  .GetAwaiter()
                  .GetResult();
        }

        public static void RunSync(Func<Task> func)
        {
            _myTaskFactory
                  .StartNew(func)
                  .Unwrap()
                  .GetAwaiter()
                  .GetResult();
        }
    }
}
