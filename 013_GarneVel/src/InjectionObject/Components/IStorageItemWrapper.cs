/*
 * Wrapper contract over a storage item that exposes name, path, attributes and creation time as
 * plain values. Rename and delete return nothing, so their outcomes arrive through the callback
 * objects; LaunchType lists the ways a start can happen.
 */
namespace GarneVel.InjectionObject.Components
{
    public interface IStorageItemWrapper
    {
        int Attributes { get; }

        double DateCreated { get; }

        string Name { get; }

        string Path { get; }

        void RenameAsync(string desiredName, int option, object callback, object exceptionCallback);

        void DeleteAsync(int option, object callback, object exceptionCallback);

        bool IsOfType(int type);
    }

    public enum LaunchType
    {
        Launch,
        Protocol,
        Toast
    }
}
