/*
 * Runs delegates on the WPF application dispatcher at Normal priority, logging any exception so
 * that it does not reach the caller.
 */
using Evritra.VantageService.Utilities;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace GarneVel.Dependency
{
    public static class VantageUiDispatcher
    {
        /// <summary>
        /// The returned task completes after the UI action finishes. With no current Application,
        /// the resulting exception is logged.
        /// </summary>
        public static Task RunAsync(UiDispatcherAction action)
        {
            return Task.Run(async () =>
            {
                try
                {
                    await Application.Current.Dispatcher.InvokeAsync(action.Invoke, DispatcherPriority.Normal);
                }
                catch (Exception ex)
                {
                    LogUtil.Logger.Error(ex.Message);
                }
            });
        }

        /// <summary>
        /// Blocks until the action has run; with no current Application, the action is skipped
        /// silently. The cleanup runs afterwards whether or not the action failed.
        /// </summary>
        public static void Run(UiDispatcherAction action, Action cleanupAction = null)
        {
            try
            {
                Application.Current?.Dispatcher.Invoke(action.Invoke, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn(ex.Message);
            }

            try
            {
                cleanupAction?.Invoke();
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn(ex.Message);
            }
        }
    }
}
