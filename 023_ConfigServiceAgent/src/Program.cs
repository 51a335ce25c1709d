/*
 * Entry point of a helper process that talks to its caller over an interactive pipe. The first
 * argument picks the action (/init or /update) and the second names the pipe; with fewer than two
 * arguments the process exits at once. Both actions load the known blocked addin ranges from the
 * cloud config before any addin is checked. They stream results as PipeMessage values and end with
 * a FIN message. Exceptions are only logged.
 */
using GarneVel.ConfigService.ConfigService;
using GenericMessagingAddin.Utilities;
using Evritra.VantageService.Utilities;
using System;
using GarneVel.ConfigService.InteractivePipe;

namespace ConfigServiceAgent
{
    public class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                return;
            }

            LogUtil.Logger.Setup("ConfigServiceAgent");
            LogUtil.Logger.Trace($"Action: {args[0]}, ClientHandle: {args[1]}");

            try
            {
                using (var pipeClient = new InteractivePipeClient(args[1]))
                {
                    switch (args[0])
                    {
                        case "/init":
                            Initialize(pipeClient);
                            break;
                        case "/update":
                            Update(pipeClient);
                            break;
                        // An unknown action writes nothing to the pipe, not even FIN.
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn(e.Message);
            }
        }

        private static void Initialize(InteractivePipeClient pipeClient)
        {
            LogUtil.Logger.Trace("Initializing AddinList & Service cloud config");
            // Stores the current bypass decision through SetBypassCv before any validation runs.
            CvHelper.SetBypassCv(CvHelper.ShouldBypassCv());
            using (var client = new VantageConfigService())
            {
                // This must come before validation so that blocked-version checks have ranges to
                // test against.
                BlockedAddinsManager.SetKnownBlockedAddins(client.GetVantageServiceCloudConfig().HostRemap);

                pipeClient.WriteMessage(new PipeMessage { CloudConfig = client.GetVantageServiceCloudConfig() });

                var addinInitializer = new AddinInitializer(client.GetApplicableAddins());
                // Each addin that passes validation is sent as its own message as soon as it is
                // found.
                addinInitializer.ValidateAllAddins((string addin) => pipeClient.WriteMessage(new PipeMessage { Addin = addin }));

                pipeClient.WriteMessage(new PipeMessage { Fin = "FIN" });
                LogUtil.Logger.Trace("Initialization complete.");
            }
        }

        private static void Update(InteractivePipeClient pipeClient)
        {
            LogUtil.Logger.Trace("Executing update process");
            using (var c = new VantageConfigService())
            {
                // When no newer online config is applied, only FIN is sent.
                if (c.UpdateToLatestOnlineConfig())
                {
                    c.RefreshFeatureTags(false);
                    BlockedAddinsManager.SetKnownBlockedAddins(c.GetVantageServiceCloudConfig().HostRemap);

                    //send notification when cloudconfig changed
                    pipeClient.WriteMessage(new PipeMessage { CloudConfig = c.GetVantageServiceCloudConfig() });
                    LogUtil.Logger.Trace("CloudConfig Updated.");

                    var agent = new OTA.UpdateAgent(c);
                    agent.UpdateAddins((string addin) => pipeClient.WriteMessage(new PipeMessage { Addin = addin }));
                    agent.UpdateService((string svc) => pipeClient.WriteMessage(new PipeMessage { ServiceUpdate = svc }));
                    // Blocks until the events whose names went out in the Addin and ServiceUpdate
                    // messages above are set by another holder, so those messages must already
                    // have been written.
                    agent.ReportFinalUpdateStatus();
                    // The full subscribed addin list is sent only after the final status has been
                    // reported.
                    pipeClient.WriteMessage(new PipeMessage { ApplicableAddins = agent.ApplicableAddins });
                }

                pipeClient.WriteMessage(new PipeMessage { Fin = "FIN" });
                LogUtil.Logger.Trace("Update process complete.");
            }
        }
    }
}
