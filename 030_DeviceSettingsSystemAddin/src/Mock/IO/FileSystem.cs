using System.IO;

namespace DeviceSettingsSystemAddin.Mock.IO
{
    /// <summary>
    /// The file system behind IFileSystem.
    /// </summary>
    public class FileSystem : IFileSystem
    {
        public bool Exists(string path)
        {
            return File.Exists(path);
        }
    }
}
