using System.Threading.Tasks;
using GarneVel.Config;
using GarneVel.Dependency;

namespace GarneVel.Protocol.Launch
{
    /// <summary>
    /// A plain launch (Start menu, taskbar, the app's own relaunch) opens the web app at its root
    /// once the dependencies are ready; the launch text is not a page.
    /// </summary>
    public static class LaunchManager
    {
        public static Task<bool> HandleLaunchAsync(VantageActivationArgs args)
        {
            LogUtil.Logger.Info($"HandleLaunchAsync: {args?.Arguments}");
            return DependencyAgent.HandleLaunchAsync(ConfigAgent.RouteRoot);
        }
    }
}
