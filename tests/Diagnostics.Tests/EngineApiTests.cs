using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Evritra.LdeApi.Client;
using Evritra.LdeApi.Core.Enums;
using Evritra.LdeApi.Core.Interfaces;
using Evritra.LdeApi.Core.Models;
using Xunit;

namespace Diagnostics.Tests
{
    /// <summary>
    /// The engine programs of the test's folder, signed by the local test signer (stubs/Lsdk/sign-test-build.sh),
    /// with the engine stand-in reading this test's module list.
    /// </summary>
    public sealed class SignedEngine : IDisposable
    {
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "diagnostics-tests-" + Guid.NewGuid());

        public SignedEngine()
        {
            Directory.CreateDirectory(Folder);
            var modules = Path.Combine(Folder, "modules.json");
            File.WriteAllText(modules, @"{""modules"":[
                {""name"":""lde_module_storage"",""devices"":[{""id"":""disk0"",""name"":""Disk"",""infos"":{""UDI"":""U0""},
                  ""tests"":[{""id"":""1"",""name"":""SMART_STATUS_TEST"",""type"":1,""result"":3,""duration_ms"":50},
                             {""id"":""2"",""name"":""TARGETED_READ_TEST"",""type"":2,""result"":1,""duration_ms"":5000}]}]},
                {""name"":""lde_module_battery"",""devices"":[{""id"":""battery0"",""name"":""Battery"",""infos"":{""UDI"":""B0"",""DESIGN_CAPACITY"":""60.00 Wh"",""FULL_CHARGE_CAPACITY"":""45.00 Wh""},
                  ""tests"":[{""id"":""1"",""name"":""BATTERY_INFORMATION_TEST"",""type"":1,""result"":3,""duration_ms"":50}]}]},
                {""name"":""lde_module_wireless"",""fail"":""adapter gone""}]}");
            Environment.SetEnvironmentVariable("LSDK_MODULES", modules);
            var root = AppDomain.CurrentDomain.BaseDirectory;
            var script = Path.GetFullPath(Path.Combine(root, "../../../../../stubs/Lsdk/sign-test-build.sh"));
            using (var sign = Process.Start(new ProcessStartInfo("sh", $"\"{script}\" \"{root}\"") { UseShellExecute = false }))
            {
                sign.WaitForExit();
            }
        }

        public void Dispose() => Directory.Delete(Folder, true);
    }

    [CollectionDefinition("engine")]
    public class EngineCollection : ICollectionFixture<SignedEngine>
    {
    }

    [Collection("engine")]
    public class EngineApiTests
    {
        private readonly SignedEngine _engine;

        public EngineApiTests(SignedEngine engine)
        {
            _engine = engine;
        }

        private sealed class NoLog : ILogger
        {
            public void Log(LogLevel level, string message)
            {
            }
        }

        [Fact]
        public void LoadModulesGoesThroughTheServerToTheEngineAndTheServerErrorsComeBackAsExceptions()
        {
            using (var client = new LdeApiClient(_engine.Folder, new NoLog(), null, ServerInitMode.NotDefined, "unused"))
            {
                try
                {
                    var modules = client.LoadModules(new[] { "lde_module_storage", "lde_module_wireless" }).Result;

                    var storage = modules.Single(m => m.Name == "storage");
                    Assert.Equal(ModuleLoadingStatus.MODULE_LOAD_SUCCESS, storage.LoadingStatus);
                    Assert.Equal("SMART_STATUS_TEST", storage.Devices.Single().Tests.First().Name);
                    Assert.Equal(ModuleLoadingStatus.Failed, modules.Single(m => m.Name == "wireless").LoadingStatus);

                    // With no module loaded there is no device to scan: the failed module is still reported.
                    Assert.Equal(ModuleLoadingStatus.Failed, client.LoadModules(new[] { "lde_module_wireless" }).Result.Single().LoadingStatus);

                    // The server's handler fails on a missing criteria: the client gets the server's exception.
                    Assert.Throws<Exception>(() => client.DeleteLogFilesOlderThanFinishTime(null));
                }
                finally
                {
                    client.ChangeServerMode();
                }
            }
        }
    }
}
