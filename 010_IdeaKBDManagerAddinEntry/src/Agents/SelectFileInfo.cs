namespace IdeaKBDManagerAddin.Entry.Agents
{
    /// <summary>
    /// Kind of a picked app; the numbers are the type field AppSelWindow.exe prints.
    /// </summary>
    public enum AppType
    {
        Win32 = 0,
        UAP = 1
    }

    public enum SelectApplicationMethod
    {
        Files = 0,
        Applications = 1
    }

    /// <summary>
    /// The file or app the user picked for a launch key, from the file dialog or the app picker.
    /// </summary>
    public class SelectFileInfo
    {
        public string DisplayName { get; set; } = string.Empty;

        public string FilePath { get; set; } = string.Empty;

        public string FullName { get; set; } = string.Empty;

        public string FileID { get; set; } = string.Empty;

        public string VerificationType { get; set; } = string.Empty;

        public AppType Type { get; set; }

        public SelectApplicationMethod SelectApplicationMethod { get; set; }

        public bool IsApplication { get; set; }
    }
}
