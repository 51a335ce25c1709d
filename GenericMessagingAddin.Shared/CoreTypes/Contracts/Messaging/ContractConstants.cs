namespace GenericMessagingAddin.Shared.CoreTypes.Contracts.Messaging
{
    /// <summary>Names of the messaging contract the ImController plugins answer.</summary>
    public static class ContractConstants
    {
        public static class Get
        {
            public const string ContractName = "SystemManagement.Messaging";
            public const string CommandNameSetMessagingPreference = "Set-MessagingPreference";
            public const string CommandNameReceiveMessageAction = "Receive-MessageAction";
        }
    }

    /// <summary>The XML data of a contract command sent to an ImController plugin.</summary>
    public class ContractCommandRequest
    {
        public string Data { get; set; }

        public static implicit operator ContractCommandRequest(string xml)
        {
            return new ContractCommandRequest { Data = xml };
        }
    }
}
