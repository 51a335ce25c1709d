/*
 * Contract that supplies an app's version as a string.
 */
namespace GarneVel.Dependency
{
    public interface IAppVersionDetector
    {
        string GetAppVersion();
    }
}
