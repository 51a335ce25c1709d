using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace ConfigServiceStart
{
    /// <summary>
    /// Does the service's part of running the config agent (023), which is not in the code: makes
    /// the anonymous pipe, starts the agent with the action and the pipe's client handle, prints
    /// each message the agent writes, and for an update signals the event each updated component
    /// waits on, as the service does once it has taken the new version. An inherited pipe handle
    /// does not reach a child process under Mono, so the agent runs in an AppDomain of this process.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1 || args[0] != "/init" && args[0] != "/update")
            {
                Console.Error.WriteLine("usage: ConfigServiceStart /init|/update");
                return 2;
            }

            using (var pipe = new AnonymousPipeServerStream(PipeDirection.In, HandleInheritability.Inheritable))
            {
                var agentExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConfigServiceAgent.exe");
                var agentDomain = AppDomain.CreateDomain("ConfigServiceAgent", null, new AppDomainSetup
                {
                    ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                    ConfigurationFile = agentExe + ".config",
                });
                var agentArgs = new[] { args[0], pipe.GetClientHandleAsString() };
                var agent = new Thread(() => agentDomain.ExecuteAssembly(agentExe, agentArgs)) { Name = "ConfigServiceAgent" };
                agent.Start();

                using (var reader = new StreamReader(pipe))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        Console.WriteLine(line);
                        var message = JObject.Parse(line);
                        var handle = args[0] == "/update" ? (string)(message["addin"] ?? message["serviceUpdate"]) : null;
                        if (handle != null)
                            EventWaitHandle.OpenExisting(handle).Set();
                        if (message["fin"] != null)
                            break;
                    }
                }
                agent.Join();
            }
            return 0;
        }
    }
}
