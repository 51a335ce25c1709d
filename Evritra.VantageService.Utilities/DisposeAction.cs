using System;

namespace Evritra.VantageService.Utilities
{
    /// <summary>
    /// Runs the given action once, on Dispose.
    /// </summary>
    public sealed class DisposeAction : IDisposable
    {
        private Action _action;

        public DisposeAction(Action action)
        {
            _action = action;
        }

        public void Dispose()
        {
            var action = _action;
            _action = null;
            action?.Invoke();
        }
    }
}
