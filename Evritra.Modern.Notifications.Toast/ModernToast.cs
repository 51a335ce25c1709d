using System;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.Notifications.Toast.Templates;
using Windows.UI.Notifications;

namespace Evritra.Modern.Notifications.Toast
{
    /// <summary>
    /// One Windows toast: shown for an app (AUMID) until it expires; ShowAsync ends when the user clicks or
    /// dismisses it, it times out, the platform reports a failure, or the caller cancels.
    /// </summary>
    public class ModernToast
    {
        private readonly IToastTemplate _template;
        private readonly ToastConfiguration _configuration;
        private ToastNotification _notification;
        private ToastNotifier _notifier;

        public ModernToast(IToastTemplate template, ToastConfiguration configuration)
        {
            _template = template;
            _configuration = configuration;
        }

        public Task<ToastResult> ShowAsync()
        {
            return ShowAsync(CancellationToken.None);
        }

        public async Task<ToastResult> ShowAsync(CancellationToken cancellationToken)
        {
            var content = new Windows.Data.Xml.Dom.XmlDocument();
            content.LoadXml(_template.GetXml().OuterXml);
            _notification = new ToastNotification(content) { ExpirationTime = _configuration.ExpirationTime };
            var completion = new TaskCompletionSource<ToastResult>();
            _notification.Activated += (s, args) => completion.TrySetResult(new ToastResult(ToastResult.ToastCompleteReason.UserActivated, (args as ToastActivatedEventArgs)?.Arguments));
            _notification.Dismissed += (s, args) => completion.TrySetResult(new ToastResult(
                args.Reason == ToastDismissalReason.TimedOut ? ToastResult.ToastCompleteReason.TimedOut : ToastResult.ToastCompleteReason.UserDismissed, null));
            _notification.Failed += (s, args) => completion.TrySetResult(new ToastResult(ToastResult.ToastCompleteReason.Errored, args.ErrorCode?.Message));

            _notifier = ToastNotificationManager.CreateToastNotifier(_configuration.AppUserModelId);
            _notifier.Show(_notification);

            var expiry = _configuration.ExpirationTime - DateTimeOffset.Now;
            using (cancellationToken.Register(() => { Hide(); completion.TrySetResult(new ToastResult(ToastResult.ToastCompleteReason.UserDismissed, null)); }))
            {
                var timeout = Task.Delay(expiry > TimeSpan.Zero ? expiry : TimeSpan.Zero);
                if (await Task.WhenAny(completion.Task, timeout).ConfigureAwait(false) == timeout)
                {
                    return new ToastResult(ToastResult.ToastCompleteReason.TimedOut, null);
                }

                return await completion.Task.ConfigureAwait(false);
            }
        }

        public void Hide()
        {
            if (_notification != null)
            {
                _notifier?.Hide(_notification);
            }
        }

        public class ToastConfiguration
        {
            public ToastConfiguration(string appUserModelId, DateTimeOffset expirationTime)
            {
                AppUserModelId = appUserModelId;
                ExpirationTime = expirationTime;
            }

            public string AppUserModelId { get; }

            public DateTimeOffset ExpirationTime { get; }
        }

        public class ToastResult
        {
            public ToastResult(ToastCompleteReason completionReason, string resultArguments)
            {
                CompletionReason = completionReason;
                ResultArguments = resultArguments;
            }

            /// <summary>How the toast ended; the callers name the click and dismissal two ways, which share a value.</summary>
            public enum ToastCompleteReason
            {
                UserActivated = 0,
                Clicked = UserActivated,
                UserDismissed = 1,
                Dismissed = UserDismissed,
                TimedOut = 2,
                Errored = 3,
            }

            public ToastCompleteReason CompletionReason { get; }

            public string ResultArguments { get; }
        }
    }
}
