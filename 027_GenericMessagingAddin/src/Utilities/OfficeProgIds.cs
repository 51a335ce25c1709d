namespace GenericMessagingAddin.Utilities
{
    /// <summary>
    /// Statically defines ProgIds of Microsoft Office apps we support to launch
    /// </summary>
    public static class OfficeProgIds
    {
        /// <summary>
        /// COM ProgIds, used to start each app through COM automation.
        /// </summary>
        public const string Word = "Word.Application";
        public const string Excel = "Excel.Application";
        public const string Outlook = "Outlook.Application";
        public const string PowerPoint = "PowerPoint.Application";
    }
}
