using System;

namespace GenericMessagingAddin.Services
{
    /// <summary>
    /// Result of one message request.
    /// </summary>
    public class MessageResult
    {
        public Guid Id;

        /// <summary>
        /// Gets or sets whether queued metrics need to be sent.
        /// </summary>
        public bool NeedSendQueuedMetrics;

        /// <summary>
        /// Whether the message was queued.
        /// </summary>
        public bool WasQueued;

        public string Description;
    }
}
