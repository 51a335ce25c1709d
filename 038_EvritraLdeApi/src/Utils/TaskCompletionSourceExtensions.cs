/*
 * Cancels a completion source's task unless it already completed, faulted or was canceled.
 */
using System.Threading.Tasks;

namespace Evritra.LdeApi.Utils
{
    internal static class TaskCompletionSourceExtensions
    {
        internal static void CheckAndCancelIfPendingTask<T>(this TaskCompletionSource<T> taskSource)
        {
            // A null source passes this check, and the null-conditional call then does nothing.
            if (taskSource?.Task?.Status != TaskStatus.RanToCompletion && taskSource?.Task?.Status != TaskStatus.Faulted && taskSource?.Task?.Status != TaskStatus.Canceled)
            {
                taskSource?.TrySetCanceled();
            }
        }
    }
}
