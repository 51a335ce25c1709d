using Evritra.VantageService.Utilities;
using SerializeUtil = Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Runtime.InteropServices;

namespace GarneVel.InjectionObject.Components
{
    /// <summary>
    /// ComVisible with ClassInterfaceType.None lets the hosted page reach these members via script
    /// while no COM class interface is generated.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class StartUpInfo
    {
        /// <summary>
        /// The time that application started.
        /// </summary>
        public long AppStartTime { get; set; }

        /// <summary>
        /// The end time of certificate pinning.
        /// </summary>
        public long CertpinTime { get; set; }

        /// <summary>
        /// The end time of DomContentLoaded event.
        /// </summary>
        public long DomloadedTime { get; set; }

        /// <summary>
        /// The start time of NavigationStarting event.
        /// </summary>
        public long NavigationStartingTime { get; set; }

        /// <summary>
        /// The name of the toast message.
        /// </summary>
        public string ToastMsgName { get; set; }

        /// <summary>
        /// The parms used when GarneVelShell is launched
        /// </summary>
        public string LaunchParms { get; set; }

        public string LaunchType { get; set; }

        /// <summary>
        /// Start time of CheckDependency
        /// </summary>
        public long StartCheckDependencyTime { get; set; }

        /// <summary>
        /// End time of CheckDependency
        /// </summary>
        public long EndCheckDependencyTime { get; set; }

        /// <summary>
        /// Start time of InitAsync
        /// </summary>
        public long StartWv2InitTime { get; set; }

        /// <summary>
        /// End time of InitAsync
        /// </summary>
        public long EndWv2InitTime { get; set; }

        /// <summary>
        /// Start time of Wv2 Navigate
        /// </summary>
        public long Wv2NaviTime { get; set; }

        /// <summary>
        /// Completion Time of Wv2 Navigate.
        /// </summary>
        public long CompleteNaviTime { get; set; }

        /// <summary>
        /// Gives each stage's start as an offset from launch, plus the length of the dependency
        /// check and WebView2 init, as one JSON string, e.g. AppStartTime 1000 and
        /// StartCheckDependencyTime 1250 give CheckDependencyTime 250.
        /// </summary>
        public string ShellPerformanceInfo
        {
            get
            {
                // Offsets are measured from AppStartTime, while durations subtract a step's own
                // start; a stamp never set stays 0, so its offset comes out as minus AppStartTime.
                ShellPerformance shellPerf = new ShellPerformance()
                {
                    CheckDependencyTime = StartCheckDependencyTime - AppStartTime,
                    CheckDependencyDuration = EndCheckDependencyTime - StartCheckDependencyTime,
                    Wv2InitTime = StartWv2InitTime - AppStartTime,
                    Wv2InitDuration = EndWv2InitTime - StartWv2InitTime,
                    Wv2NaviTime = Wv2NaviTime - AppStartTime,
                    NaviCompleteTime = CompleteNaviTime - AppStartTime
                };

                // Computed anew on each read, so the page sees the stamps as they stand at that
                // moment rather than a cached snapshot.
                return shellPerf.ToJson();
            }
        }

        /// <summary>
        /// The JsonProperty names are the keys the hosted page reads; renaming a C# property leaves
        /// the JSON unchanged, but editing a name here changes what the page receives.
        /// </summary>
        internal class ShellPerformance : SerializeUtil.Serialization<ShellPerformance>
        {
            [JsonProperty("CheckDependencyTime")]
            public long CheckDependencyTime { get; set; }
            [JsonProperty("CheckDependencyDuration")]
            public long CheckDependencyDuration { get; set; }
            [JsonProperty("Wv2InitTime")]
            public long Wv2InitTime { get; set; }
            [JsonProperty("Wv2InitDuration")]
            public long Wv2InitDuration { get; set; }
            [JsonProperty("Wv2NaviTime")]
            public long Wv2NaviTime { get; set; }
            [JsonProperty("NaviCompleteTime")]
            public long NaviCompleteTime { get; set; }
        }
    }
}
