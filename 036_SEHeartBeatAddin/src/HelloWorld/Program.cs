/*
 * Runs the heartbeat metrics command once with an empty request and no callback, then blocks the
 * main thread for 100 seconds before printing a blank line and exiting.
 */
using System;
using Evritra.VantageService.Utilities.Contract;
using SEHeartBeatAddin.ContractHandlers;
using System.Threading;

namespace HelloWorld
{
    class Program
    {
        static void Main(string[] args)
        {
            Request request = new Request();
            Action<Response> callback = null;
            SEHeartBeatAddinResponder.GetSEHeartBeatMetricsCommand(request, callback);
            Thread.Sleep(100000);
            System.Console.WriteLine();

        }
    }
}
