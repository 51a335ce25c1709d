using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Evritra.LdeApi.Marshal.Core.Interfaces;

namespace Evritra.LdeApi.Marshal.Factories
{
    /// <summary>
    /// Creates the SDK's objects from lsdk.dll in the program's folder: the library is found by its file
    /// name when first used, and each object is the library's implementation of the interface asked for.
    /// </summary>
    internal static class LsdkLibrary
    {
        private const string LibraryName = "lsdk.dll";
        private static readonly Lazy<Assembly> _library = new Lazy<Assembly>(() => Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LibraryName)));

        internal static T Create<T>(params object[] arguments)
        {
            var type = _library.Value.GetTypes().FirstOrDefault(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract)
                ?? throw new EntryPointNotFoundException($"{LibraryName} has no {typeof(T).Name}");
            return (T)Activator.CreateInstance(type, arguments);
        }
    }

    public static class LsdkApiFactory
    {
        public static ILsdkApi CreateLsdkApi() => LsdkLibrary.Create<ILsdkApi>();
    }

    public static class ModuleApiFactory
    {
        public static IModuleApi CreateModuleApi() => LsdkLibrary.Create<IModuleApi>();
    }

    public static class DeviceApiFactory
    {
        public static IDeviceApi CreateDeviceApi() => LsdkLibrary.Create<IDeviceApi>();
    }

    public static class TestApiFactory
    {
        public static ITestApi CreateTestApi() => LsdkLibrary.Create<ITestApi>();
    }

    public static class ToolApiFactory
    {
        public static IToolApi CreateToolApi() => LsdkLibrary.Create<IToolApi>();
    }

    public static class ConfigIniApiFactory
    {
        public static IConfigIniApi CreateConfigIniApi() => LsdkLibrary.Create<IConfigIniApi>();
    }

    public static class ExecutionApiFactory
    {
        public static IExecutionApi CreateExecutionApi(IConfigIniApi configIniApi) => LsdkLibrary.Create<IExecutionApi>(configIniApi);
    }

    public static class LogHistoryApiFactory
    {
        public static ILogHistoryApi CreateLogHistoryApi() => LsdkLibrary.Create<ILogHistoryApi>();
    }
}
