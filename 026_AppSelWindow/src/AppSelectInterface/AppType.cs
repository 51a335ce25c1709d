namespace AppSelWindow.AppSelectInterface
{
    /// <summary>
    /// Kind of the picked app, printed as its number in the third output field. The caller reads
    /// the same numbers (0 a desktop (Win32) program, 1 a store app).
    /// </summary>
    public enum AppType
    {
        Desktop = 0,
        UAP = 1
    }
}
