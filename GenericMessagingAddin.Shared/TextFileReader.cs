using System.IO;

namespace GenericMessagingAddin.Shared
{
    public interface ITextFileReader
    {
        string ReadAllText(string path);

        bool Exists(string path);
    }

    public class TextFileReader : ITextFileReader
    {
        public string ReadAllText(string path)
        {
            return File.ReadAllText(path);
        }

        public bool Exists(string path)
        {
            return File.Exists(path);
        }
    }
}
