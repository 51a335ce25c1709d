using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GarneVel;
using GarneVel.RpcCommon;

namespace AddinStart
{
    /// <summary>
    /// Does the part of the service that is not in the code, for one addin: creates the named mutex and
    /// event the addin host (008) opens, runs the host's Main with its five arguments, sends request JSON
    /// through RpcClient to the host's endpoint (the event name) and prints each response JSON.
    /// Named handles do not cross processes under Mono, so the host runs in an AppDomain of this process,
    /// which is then the process that started it.
    /// </summary>
    internal static class Program
    {
        private const int HostReadyTimeoutMs = 60000;

        private static int Main(string[] args)
        {
            if (args.Length == 2)
            {
                // Only a caller: one request to a host some other start is running.
                Console.WriteLine(new RpcClient(args[0]).MakeRequest(args[1], PrintProgress, KeepWaiting));
                return 0;
            }

            if (args.Length < 5)
            {
                Console.Error.WriteLine("usage: AddinStart <endpoint> <addin dll> <event name> <mutex name> <idle timeout> [request json]\n"
                    + "       (no request json: one request per line of standard input)\n"
                    + "   or: AddinStart <event name> <request json>");
                return 2;
            }

            var eventName = args[2];
            using (var serviceMutex = new Mutex(true, "Global\\" + args[3]))
            using (var readyEvent = new EventWaitHandle(false, EventResetMode.ManualReset, "Global\\VantageAddin" + eventName))
            {
                var hostExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarneVel.AddinHost.exe");
                // The host's domain reads the host's own config file (its binding redirects), as its process would.
                var hostDomain = AppDomain.CreateDomain(args[0], null, new AppDomainSetup
                {
                    ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                    ConfigurationFile = hostExe + ".config",
                });
                var hostArgs = new[] { args[0], Path.GetFullPath(args[1]), eventName, args[3], args[4] };
                new Thread(() => hostDomain.ExecuteAssembly(hostExe, hostArgs)) { IsBackground = true, Name = "AddinHost" }.Start();
                if (!readyEvent.WaitOne(HostReadyTimeoutMs))
                {
                    Console.Error.WriteLine("The addin host did not get ready.");
                    return 1;
                }

                var client = new RpcClient(eventName);
                if (args.Length > 5)
                {
                    Console.WriteLine(client.MakeRequest(args[5], PrintProgress, KeepWaiting));
                }
                else
                {
                    string request;
                    var alongside = new List<Thread>();
                    while ((request = Console.ReadLine()) != null)
                    {
                        if (request.StartsWith("&"))
                        {
                            // Sent without waiting for its answer, so the next lines run alongside it
                            // (a status or a cancel during a scan). The next line waits until the host
                            // serves this one (its first progress, heartbeat or answer), so it cannot
                            // overtake it.
                            var concurrent = request.Substring(1);
                            var served = new ManualResetEventSlim();
                            alongside.Add(new Thread(() =>
                            {
                                Console.WriteLine(client.MakeRequest(concurrent, p => { served.Set(); return PrintProgress(p); }, () => { served.Set(); return KeepWaiting(); }));
                                served.Set();
                            }));
                            alongside[alongside.Count - 1].Start();
                            served.Wait();
                            continue;
                        }

                        Console.WriteLine(client.MakeRequest(request, PrintProgress, KeepWaiting));
                    }

                    alongside.ForEach(thread => thread.Join());
                }

                // Ends the process with the host in it while this start still holds the mutex.
                Environment.Exit(0);
                return 0;
            }
        }

        private static RpcCallbackResult KeepWaiting() => RpcCallbackResult.OK;

        private static RpcCallbackResult PrintProgress(string progress)
        {
            Console.Error.WriteLine(progress);
            return RpcCallbackResult.OK;
        }
    }
}
