namespace GenericMessagingAddin.Shared.CoreTypes.Contracts.Messaging.Delivery
{
    /// <summary>A button of a desktop popup: its text, the protocol it launches and the event it sends to a plugin.</summary>
    public class Option
    {
        public string Content { get; set; }

        public string Protocol { get; set; }

        public string SiftEventParam { get; set; }

        public string SiftEventPlugin { get; set; }
    }
}
