using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.EventHub.Subscription;
using Evritra.VantageService.Utilities.EventHub.Subscription.SubArgs;
using NormeVik.Core.Services;
using NormeVik.Core.Wrapper.Interfaces;
using NormeVik.Engine.Services;
using NormeVik.Entry;
using NormeVik.Services;
using Xunit;

namespace Diagnostics.Tests
{
    // A caller's exit cancels the scan and resets the engine's mode, so these run apart from the scans.
    [Collection("engine")]
    public class AddinTests
    {
        private const string Contract = "SystemManagement.HardwareScan.General";

        [Fact]
        public void ARequestOfAConsumerClientIsAnswered()
        {
            var response = new AddinEntry().HandleRequest(new Request { Contract = Contract, Command = "GetContractVersion", ClientId = "Consumer", CallerPid = (uint)System.Diagnostics.Process.GetCurrentProcess().Id }, null);

            Assert.Equal(0, response.ErrorCode);
            Assert.Contains("\"LegacyPlugin\":false", response.Payload);
        }

        [Fact]
        public void EachWatchedCallerIsReportedWhenItExits()
        {
            // Two callers watched at once, as after a handover that timed out.
            var ended = new BlockingCollection<int>();
            using (var first = Process.Start("sleep", "60"))
            using (var second = Process.Start("sleep", "60"))
            {
                try
                {
                    ProcessMonitorService.GetInstance().GarneVelProcessWatcher(first.Id, ended.Add);
                    ProcessMonitorService.GetInstance().GarneVelProcessWatcher(second.Id, ended.Add);
                    Thread.Sleep(3000);
                    first.Kill();
                    Assert.True(ended.TryTake(out var pid, 30000));
                    Assert.Equal(first.Id, pid);
                    second.Kill();
                    Assert.True(ended.TryTake(out pid, 30000));
                    Assert.Equal(second.Id, pid);
                }
                finally
                {
                    foreach (var caller in new[] { first, second }.Where(p => !p.HasExited))
                    {
                        caller.Kill();
                    }
                }
            }
        }

        [Theory]
        [InlineData("Create-ScheduleScan", "{\"scheduleType\":0}")]
        [InlineData("Get-ScheduleScan", "{\"scheduleType\":0,\"extra\":1}")]
        public void ABadSchedulePayloadAnswersAnError(string command, string payload)
        {
            var response = RequestDispatcher.HandleRequest(new Request { Contract = Contract, Command = command, Payload = payload });

            Assert.NotEqual(0, response.ErrorCode);
            Assert.Contains("Invalid JSON payload", response.ErrorDesc);
        }

        [Theory]
        [InlineData(2, 15, 1, "15:All")]
        [InlineData(2, 31, 1, "28:February 30:April, June, September, November 31:January, March, May, July, August, October, December")]
        [InlineData(3, 10, 11, "10:February, May, August, November")]
        public void MonthlyAndQuarterlySchedulesGetOneTriggerPerMonthLength(int frequency, int day, int month, string expected)
        {
            var events = new RecordingEventHub();
            var service = new ScheduleScanService(events, new MemorySettings());

            var answer = service.CreateScheduleScan($"{{\"scheduleType\":0,\"intervalFrequency\":{frequency},\"executionTime\":\"08:15\",\"periodOfDay\":1,\"dayOfMonth\":{day},\"monthOfYear\":{month}}}");

            Assert.Contains("\"success\":true", answer);
            var triggers = events.Registered.Schedules.Single().Triggers;
            Assert.Equal(expected, string.Join(" ", triggers.Select(t => $"{t.DaysOfMonth.Single()}:{t.MonthsOfYear}")));
            Assert.All(triggers, t => Assert.Equal(20, t.TriggerTime.Hour));
        }

        private sealed class RecordingEventHub : IEventHelperWrapper
        {
            public ScheduleSubArgs Registered { get; private set; }

            public int RegisterEvent(ScheduleSubArgs eventSubArgs)
            {
                Registered = eventSubArgs;
                return 0;
            }

            public int UnRegisterScheduleEvent(string taskName) => 0;

            public DateTime GetNextRunTime(string scheduleName) => DateTime.MinValue;

            public EventSubscription[] GetEventSubscription() => new EventSubscription[0];
        }

        private sealed class MemorySettings : IAddinSettingsManager
        {
            private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

            public void SetLastScanDate(string date) => _values["date"] = date;
            public string GetLastScanDate() => _values.TryGetValue("date", out var v) ? v : null;
            public string GetRBSDevicesSupported() => null;
            public void SetRBSDevicesSupported(string devicesSupported) { }
            public void ClearSavedRBSDevicesSupported() { }
            public void SetScanSchedule(string scanSchedule) => _values["schedule"] = scanSchedule;
            public string GetScanSchedule() => _values.TryGetValue("schedule", out var v) ? v : null;
            public void ClearScanSchedule() => _values.Remove("schedule");
            public void SetClientId(string clientId) { }
            public string GetClientId() => null;
        }
    }
}
