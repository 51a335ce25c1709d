// Run-time stand-in for the WinRT async types of Windows.Foundation.FoundationContract (Mono has no Windows Runtime):
// IAsyncInfo, IAsyncAction, IAsyncOperation<T> and their completion handlers, with the member shapes the compiler
// emits against the SDK's winmd. StandInAsync wraps a Task so the other stand-ins can hand out async operations.
using System;
using System.Threading.Tasks;

namespace Windows.Foundation
{
    public enum AsyncStatus { Started = 0, Completed = 1, Canceled = 2, Error = 3 }

    public interface IAsyncInfo
    {
        uint Id { get; }
        AsyncStatus Status { get; }
        Exception ErrorCode { get; }
        void Cancel();
        void Close();
    }

    public delegate void AsyncActionCompletedHandler(IAsyncAction asyncInfo, AsyncStatus asyncStatus);

    public delegate void AsyncOperationCompletedHandler<TResult>(IAsyncOperation<TResult> asyncInfo, AsyncStatus asyncStatus);

    // WinRT names a property setter put_X; code compiled against the winmd calls get_Completed/put_Completed.
    public interface IAsyncAction : IAsyncInfo
    {
        AsyncActionCompletedHandler get_Completed();
        void put_Completed(AsyncActionCompletedHandler handler);
        void GetResults();
    }

    public interface IAsyncOperation<TResult> : IAsyncInfo
    {
        AsyncOperationCompletedHandler<TResult> get_Completed();
        void put_Completed(AsyncOperationCompletedHandler<TResult> handler);
        TResult GetResults();
    }
}

namespace WinRTStandIn
{
    using Windows.Foundation;

    /// <summary>An async action or operation over a Task; Completed runs once the task has ended.</summary>
    public class StandInAsync<TResult> : IAsyncAction, IAsyncOperation<TResult>
    {
        private readonly Task<TResult> _task;
        private AsyncActionCompletedHandler _actionCompleted;
        private AsyncOperationCompletedHandler<TResult> _operationCompleted;

        public StandInAsync(Task<TResult> task) { _task = task; }

        public uint Id => (uint)_task.Id;

        public AsyncStatus Status => !_task.IsCompleted ? AsyncStatus.Started
            : _task.IsCanceled ? AsyncStatus.Canceled : _task.IsFaulted ? AsyncStatus.Error : AsyncStatus.Completed;

        public Exception ErrorCode => _task.Exception?.InnerException;

        public void Cancel() { }

        public void Close() { }

        AsyncActionCompletedHandler IAsyncAction.get_Completed() => _actionCompleted;

        void IAsyncAction.put_Completed(AsyncActionCompletedHandler handler)
        {
            _actionCompleted = handler;
            _task.ContinueWith(t => handler?.Invoke(this, Status));
        }

        AsyncOperationCompletedHandler<TResult> IAsyncOperation<TResult>.get_Completed() => _operationCompleted;

        void IAsyncOperation<TResult>.put_Completed(AsyncOperationCompletedHandler<TResult> handler)
        {
            _operationCompleted = handler;
            _task.ContinueWith(t => handler?.Invoke(this, Status));
        }

        void IAsyncAction.GetResults() => _task.GetAwaiter().GetResult();

        public TResult GetResults() => _task.GetAwaiter().GetResult();
    }
}
