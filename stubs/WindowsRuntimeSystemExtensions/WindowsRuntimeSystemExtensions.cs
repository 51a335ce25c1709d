// Replacement for System.WindowsRuntimeSystemExtensions (System.Runtime.WindowsRuntime, not served for net48): the
// AsTask/GetAwaiter members that let code await a WinRT IAsyncAction or IAsyncOperation<T>. The task completes
// from the operation's Completed handler with its result, error or cancellation.
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.Foundation;

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task AsTask(this IAsyncAction source)
        {
            var tcs = new TaskCompletionSource<bool>();
            source.Completed = (info, status) => Complete(tcs, info, status, () => { info.GetResults(); return true; });
            return tcs.Task;
        }

        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source)
        {
            var tcs = new TaskCompletionSource<TResult>();
            source.Completed = (info, status) => Complete(tcs, info, status, info.GetResults);
            return tcs.Task;
        }

        public static Task<TResult> AsTask<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source)
        {
            var tcs = new TaskCompletionSource<TResult>();
            source.Completed = (info, status) => Complete(tcs, info, status, info.GetResults);
            return tcs.Task;
        }

        public static TaskAwaiter GetAwaiter(this IAsyncAction source) => source.AsTask().GetAwaiter();

        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source) => source.AsTask().GetAwaiter();

        public static TaskAwaiter<TResult> GetAwaiter<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source) => source.AsTask().GetAwaiter();

        /// <summary>A task seen as a WinRT async action (for a caller that takes one).</summary>
        public static IAsyncAction AsAsyncAction(this Task source) => new TaskAsyncAction(source);

        /// <summary>A task seen as a WinRT async operation (for a caller that takes one).</summary>
        public static IAsyncOperation<TResult> AsAsyncOperation<TResult>(this Task<TResult> source) => new TaskAsyncOperation<TResult>(source);

        private static void Complete<TResult>(TaskCompletionSource<TResult> tcs, IAsyncInfo info, AsyncStatus status, Func<TResult> results)
        {
            if (status == AsyncStatus.Completed)
            {
                try { tcs.TrySetResult(results()); }
                catch (Exception e) { tcs.TrySetException(e); }
            }
            else if (status == AsyncStatus.Canceled)
                tcs.TrySetCanceled();
            else
                tcs.TrySetException(info.ErrorCode ?? new InvalidOperationException("The operation failed."));
        }

        private sealed class TaskAsyncAction : IAsyncAction
        {
            private readonly TaskAsyncOperation<bool> _operation;

            public TaskAsyncAction(Task task)
            {
                _operation = new TaskAsyncOperation<bool>(task.ContinueWith(t => { t.GetAwaiter().GetResult(); return true; }, TaskScheduler.Default));
            }

            public AsyncActionCompletedHandler Completed
            {
                get => null;
                set => _operation.Completed = (info, status) => value?.Invoke(this, status);
            }

            public uint Id => _operation.Id;

            public AsyncStatus Status => _operation.Status;

            public Exception ErrorCode => _operation.ErrorCode;

            public void GetResults() => _operation.GetResults();

            public void Cancel()
            {
            }

            public void Close()
            {
            }
        }

        private sealed class TaskAsyncOperation<TResult> : IAsyncOperation<TResult>
        {
            private readonly Task<TResult> _task;
            private AsyncOperationCompletedHandler<TResult> _completed;

            public TaskAsyncOperation(Task<TResult> task)
            {
                _task = task;
            }

            public AsyncOperationCompletedHandler<TResult> Completed
            {
                get => _completed;
                set
                {
                    _completed = value;
                    _task.ContinueWith(_ => value?.Invoke(this, Status), TaskScheduler.Default);
                }
            }

            public uint Id => (uint)_task.Id;

            public AsyncStatus Status => _task.IsCanceled ? AsyncStatus.Canceled
                : _task.IsFaulted ? AsyncStatus.Error
                : _task.IsCompleted ? AsyncStatus.Completed : AsyncStatus.Started;

            public Exception ErrorCode => _task.Exception?.InnerException;

            public TResult GetResults() => _task.GetAwaiter().GetResult();

            public void Cancel()
            {
            }

            public void Close()
            {
            }
        }
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    using global::Windows.Storage.Streams;

    /// <summary>The bytes of a WinRT buffer (System.Runtime.WindowsRuntime's WindowsRuntimeBufferExtensions).</summary>
    public static class WindowsRuntimeBufferExtensions
    {
        public static byte[] ToArray(this IBuffer source)
        {
            var bytes = new byte[source.Length];
            using (var reader = DataReader.FromBuffer(source))
            {
                reader.ReadBytes(bytes);
            }

            return bytes;
        }
    }
}
