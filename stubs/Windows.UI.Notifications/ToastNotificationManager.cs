// Stand-in for the Windows notification platform (WinRT Windows.UI.Notifications, Windows.Data.Xml.Dom,
// Windows.System.Launcher), which only Windows runs. Only the members the code calls. The settings are read where
// Windows keeps them (HKCU ...\PushNotifications ToastEnabled, ...\Notifications\Settings\<app>\Enabled); nothing
// can be drawn here, so a toast shown fails with its Failed event, a badge update is dropped and no app is there
// to open a URI.
using System;
using System.Threading.Tasks;
using Microsoft.Win32;
using Windows.Data.Xml.Dom;

namespace Windows.UI.Notifications
{
    public enum NotificationSetting
    {
        Enabled,
        DisabledForApplication,
        DisabledForUser,
        DisabledByGroupPolicy,
        DisabledByManifest,
    }

    public enum ToastDismissalReason
    {
        UserCanceled,
        ApplicationHidden,
        TimedOut,
    }

    public static class ToastNotificationManager
    {
        public static ToastNotifier CreateToastNotifier(string applicationId)
        {
            return new ToastNotifier(applicationId);
        }
    }

    public sealed class ToastNotifier
    {
        private const string Root = @"Software\Microsoft\Windows\CurrentVersion\";
        private readonly string _applicationId;

        internal ToastNotifier(string applicationId)
        {
            _applicationId = applicationId;
        }

        public NotificationSetting Setting
        {
            get
            {
                if (IsOff(Root + "PushNotifications", "ToastEnabled"))
                {
                    return NotificationSetting.DisabledForUser;
                }

                return IsOff(Root + @"Notifications\Settings\" + _applicationId, "Enabled") ? NotificationSetting.DisabledForApplication : NotificationSetting.Enabled;
            }
        }

        public void Show(ToastNotification notification)
        {
            notification.RaiseFailed(new PlatformNotSupportedException("No Windows notification platform on this machine: the toast can't be shown."));
        }

        public void Hide(ToastNotification notification)
        {
        }

        private static bool IsOff(string path, string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(path))
            {
                return key?.GetValue(name) is int value && value == 0;
            }
        }
    }

    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; }

        public DateTimeOffset? ExpirationTime { get; set; }

        public event Windows.Foundation.TypedEventHandler<ToastNotification, object> Activated;

        public event Windows.Foundation.TypedEventHandler<ToastNotification, ToastDismissedEventArgs> Dismissed;

        public event Windows.Foundation.TypedEventHandler<ToastNotification, ToastFailedEventArgs> Failed;

        internal void RaiseFailed(Exception error)
        {
            Failed?.Invoke(this, new ToastFailedEventArgs { ErrorCode = error });
        }
    }

    public sealed class ToastActivatedEventArgs
    {
        public string Arguments { get; set; }
    }

    public sealed class ToastDismissedEventArgs
    {
        public ToastDismissalReason Reason { get; set; }
    }

    public sealed class ToastFailedEventArgs
    {
        public Exception ErrorCode { get; set; }
    }

    public static class BadgeUpdateManager
    {
        public static BadgeUpdater CreateBadgeUpdaterForApplication(string applicationId)
        {
            return new BadgeUpdater();
        }
    }

    /// <summary>There is no Start tile to badge here: updates are dropped.</summary>
    public sealed class BadgeUpdater
    {
        public void Update(BadgeNotification notification)
        {
        }

        public void Clear()
        {
        }
    }

    public sealed class BadgeNotification
    {
        public BadgeNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; }
    }
}

namespace Windows.Data.Xml.Dom
{
    public sealed class XmlDocument
    {
        public string Xml { get; private set; }

        public void LoadXml(string xml)
        {
            new global::System.Xml.XmlDocument().LoadXml(xml);
            Xml = xml;
        }

        public string GetXml() => Xml;
    }
}

namespace Windows.System
{
    public sealed class LauncherOptions
    {
        public string TargetApplicationPackageFamilyName { get; set; }
    }

    /// <summary>No app packages are installed here to take a URI: nothing is launched.</summary>
    public static class Launcher
    {
        public static Task<bool> LaunchUriAsync(Uri uri, LauncherOptions options)
        {
            return Task.FromResult(false);
        }
    }
}

namespace Windows.Foundation.Metadata
{
    // Imported by the code, no member used: the namespace must exist.
    internal static class NamespaceMarker
    {
    }
}

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
