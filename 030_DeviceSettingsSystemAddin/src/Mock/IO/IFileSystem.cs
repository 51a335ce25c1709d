/*
 * A single-method abstraction that answers whether a path exists.
 */
namespace DeviceSettingsSystemAddin.Mock.IO
{
    public interface IFileSystem
    {
        bool Exists(string path);
    }
}
