namespace AppSelWindow.Model.Item
{
    public enum ItemType
    {
        File,
        Directory
    }
}
