using System.IO;

namespace Evritra.VantageService.Utilities.CacheUtil
{
    public static class FileCacheHelper
    {
        /// <summary>
        /// Writes the content unless the file already holds it; true when it wrote.
        /// </summary>
        public static bool WriteIfChanged(string content, string path)
        {
            if (File.Exists(path) && File.ReadAllText(path) == content)
            {
                return false;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, content ?? string.Empty);
            return true;
        }

        /// <summary>
        /// The file's content, or null when there is no such file.
        /// </summary>
        public static string ReadCacheContent(string path) => File.Exists(path) ? File.ReadAllText(path) : null;
    }
}
