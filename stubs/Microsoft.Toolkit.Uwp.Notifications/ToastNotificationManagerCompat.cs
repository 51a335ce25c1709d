// Replacement for the one member 013 calls of Microsoft.Toolkit.Uwp.Notifications (served, but on net48 it needs
// Microsoft.Windows.SDK.Contracts, which is not): the event a clicked toast raises in the app, with its arguments.
// Windows' toast activator raises it; no toast is clicked here.
using Windows.Foundation.Collections;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    public delegate void OnActivated(ToastNotificationActivatedEventArgsCompat e);

    public class ToastNotificationActivatedEventArgsCompat
    {
        public string Argument { get; set; }

        public ValueSet UserInput { get; set; }
    }

    public static class ToastNotificationManagerCompat
    {
        public static event OnActivated OnActivated;
    }
}
