using System;
using System.IO;
using System.Linq;
using Evritra.LdeApi.Client;
using Evritra.LdeApi.Core.Enums;
using Evritra.LdeApi.Core.Interfaces;
using Xunit;

namespace Diagnostics.Tests
{
    // The engine programs of the test's folder, signed; the engine stand-in reads this test's module list.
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
            TestSigner.Sign(AppDomain.CurrentDomain.BaseDirectory);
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
            public void Log(LogLevel level, string message) { }
        }

        [Fact]
        public void ALoadOfFailingModulesReportsThemAndServerErrorsComeBackAsExceptions()
        {
            using (var client = new LdeApiClient(_engine.Folder, new NoLog(), null, ServerInitMode.NotDefined, "unused"))
            {
                try
                {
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
