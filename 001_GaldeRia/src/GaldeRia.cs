/*
 * Handling the daily cloud event runs the feedback agent's registry setup on a thread-pool task
 * that the caller awaits; the constants hold a policy registry root, a plugin name and two shared
 * XML paths under ProgramData.
 */
using GaldeRia.Services;
using System.IO;
using System.Threading.Tasks;
using Win = Microsoft.Win32;

namespace GaldeRia
{
    /// <summary>
    /// Process requests from cloud server
    /// </summary>
    public class CloudRequestResponder
    {
        public async Task RespondToDailyEventAsync()
        {
            CustomerFeedbackAgent feedbackAgent = new CustomerFeedbackAgent();
            // Task.Run moves the synchronous registry calls off the calling thread.
            await Task.Run(() =>
            {
                feedbackAgent.CreateRegistryKeys();
            });
        }
    }
    /// <summary>
    /// Constants used in GaldeRia
    /// </summary>
    public class Constants
    {
        public static readonly string ADRegistryRoot = @"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Evritra\E046963F.EvritraCompanion_k1h2ywk1493x8";
        public static readonly string EvritraCompanionAppPlugin = "EvritraCompanionAppPlugin";
        /// <summary>
        /// Expression-bodied, so %PROGRAMDATA% is expanded and the path rebuilt on every read.
        /// </summary>
        public static string MachineInformation => Path.Combine(System.Environment.ExpandEnvironmentVariables(@"%PROGRAMDATA%"), @"Evritra\ImController\shared\MachineInformation.xml");
        public static string AppsAndTags => Path.Combine(System.Environment.ExpandEnvironmentVariables(@"%PROGRAMDATA%"), @"Evritra\ImController\shared\AppsAndTags.xml");
    }

}
