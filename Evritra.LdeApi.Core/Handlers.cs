using System;
using System.Threading.Tasks;
using Evritra.LdeApi.Core.Interfaces;

namespace Evritra.LdeApi.Core.Handlers
{
    /// <summary>One place where the engine API logs the errors it absorbs.</summary>
    public sealed class ErrorHandling
    {
        private static readonly Lazy<ErrorHandling> _instance = new Lazy<ErrorHandling>(() => new ErrorHandling());
        private ILoggerService _loggerService;

        private ErrorHandling()
        {
        }

        public static ErrorHandling GetInstance() => _instance.Value;

        public void SetLogger(ILoggerService loggerService) => _loggerService = loggerService;

        public void Handle(Exception exception) => _loggerService?.Error<ErrorHandling>("Handled exception", exception);

        /// <summary>Runs the call; a failure is logged and gives the default value.</summary>
        public T TryExecute<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (Exception exception)
            {
                Handle(exception);
                return default;
            }
        }

        public async Task<T> TryExecuteAsync<T>(Func<Task<T>> call)
        {
            try
            {
                return await call();
            }
            catch (Exception exception)
            {
                Handle(exception);
                return default;
            }
        }
    }
}
