using System.Collections.Generic;

namespace GenericMessagingAddin.Shared.Telemetry
{
    /// <summary>Builds the messaging addin's telemetry events with their fixed names and data keys.</summary>
    public static class EventFactory
    {
        public static class Constants
        {
            /// <summary>What happened to a message; the names are sent as written.</summary>
            public enum ActionType
            {
                CLICK,
                DISPLAY,
                DISPLAY_FAILED,
                displayed,
                inappPrepareQueued,
                inappQueuedError,
                prepareQueued,
                queued,
                queuedError,
                scheduleQueuedError,
                Dropped,
                Ignored,
                Pull,
                Dismiss,
            }
        }

        public static MessagingEvent CreateMessageActionEvent(string associatedApp, string messageId, string title, string source, string sessionId,
            Constants.ActionType actionType, string reason = null, string reasonDescription = null, string extraInfo = null)
        {
            return new MessagingEvent("Message-Action", new Dictionary<string, string>
            {
                { "AssociatedApp", associatedApp },
                { "MessageId", messageId },
                { "MessageName", title },
                { "Source", source },
                { "SessionId", sessionId },
                { "ActionType", actionType.ToString() },
                { "Reason", reason },
                { "ReasonDescription", reasonDescription },
                { "ExtraInfo", extraInfo },
            });
        }

        public static MessagingEvent CreateVantageInappMessageActionEvent(string associatedApp, string messageId, string title, string source, string sessionId,
            Constants.ActionType actionType, string category, string initiative, string reason, string reasonDescription, string extraInfo)
        {
            var evt = CreateMessageActionEvent(associatedApp, messageId, title, source, sessionId, actionType, reason, reasonDescription, extraInfo);
            evt.EData["Category"] = category;
            evt.EData["Initiative"] = initiative;
            return new MessagingEvent("Vantage-InappMessage-Action", evt.EData);
        }

        public static MessagingEvent CreateAddNewNotificationEvent(string associatedApp, string messageId, string initiative, string ticks, string title)
        {
            return new MessagingEvent("NotificationCenter-AddNew", new Dictionary<string, string>
            {
                { "AssociatedApp", associatedApp },
                { "MessageId", messageId },
                { "Initiative", initiative },
                { "Ticks", ticks },
                { "MessageName", title },
            });
        }

        public static MessagingEvent CreateCriticalPopupClickedEvent(string associatedApp, string messageId, string title, string sessionId, string button)
        {
            return CreateClickedEvent("CriticalPopup-Clicked", associatedApp, messageId, title, sessionId, button);
        }

        public static MessagingEvent CreateMessageClickedEvent(string associatedApp, string messageId, string title, string sessionId, string button)
        {
            return CreateClickedEvent("Message-Clicked", associatedApp, messageId, title, sessionId, button);
        }

        public static MessagingEvent CreateMessagePreferenceActionEvent(string appId, string categoryId, string originalValue, string newValue)
        {
            return new MessagingEvent("Message-Preference-Action", new Dictionary<string, string>
            {
                { "AppId", appId },
                { "CategoryId", categoryId },
                { "OriginalValue", originalValue },
                { "NewValue", newValue },
            });
        }

        public static MessagingEvent CreateUDCServiceCheckActionEvent(string version)
        {
            return new MessagingEvent("UDCService-Check", new Dictionary<string, string> { { "Version", version } });
        }

        private static MessagingEvent CreateClickedEvent(string name, string associatedApp, string messageId, string title, string sessionId, string button)
        {
            return new MessagingEvent(name, new Dictionary<string, string>
            {
                { "AssociatedApp", associatedApp },
                { "MessageId", messageId },
                { "MessageName", title },
                { "SessionId", sessionId },
                { "ButtonClicked", button },
            });
        }
    }
}
