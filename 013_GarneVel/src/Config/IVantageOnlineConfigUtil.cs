/*
 * Contract for reading, writing and deleting text files by path.
 */
using GarneVel.InjectionObject.Components;

namespace GarneVel.Config
{
    public interface IVantageOnlineConfigUtil
    {
        string ReadFile(string path);

        void WriteFile(string path, string text);

        void DeleteFile(string path);
    }
}
