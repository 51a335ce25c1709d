namespace AppSelWindow.View
{
    /// <summary>
    /// One store app as the list shows it.
    /// </summary>
    public class PackageView
    {
        public string DisplayName { get; set; }

        public string ForegroundText { get; set; }

        public string DisplayIcon { get; set; }

        public string IconBackground { get; set; }

        public string AppUserModelId { get; set; }

        public string FullName { get; set; }

        public int Width { get; set; }
    }
}
