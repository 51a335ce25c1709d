/*
 * Loads one add-in assembly and runs its requests. LoadAddin first indexes every DLL beside the
 * add-in by full name and by version-less name. It then hooks both resolve events so dependencies
 * come from that folder, and creates an instance of the first exported AddinBase subclass.
 * HandleRequest runs the add-in on a pool thread while the calling thread drains a progress queue,
 * forwards each item to the RPC client and passes a heartbeat callback. A reply of 499 or a failed
 * RPC call sets a per-request cancel event. The add-in thread turns that event into CancelResponse
 * at its next progress report or when it returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using GarneVel.AddinHost;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.CollectionUtil;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.SerializeUtil;

namespace GarneVel.AddinHost
{
    /// <summary>
    /// A singleton: the private constructor and Instance give the process one add-in and one pair
    /// of assembly maps.
    /// </summary>
    public class AddinInstance
    {
        private AddinInstance()
        {
        }

        /// <summary>
        /// Set by LoadAddin. A request handled before a successful load hits a null reference
        /// inside TryHandleRequest, and that comes back as an error response.
        /// </summary>
        private AddinBase AddinImp { get; set; }

        public static AddinInstance Instance { get; } = new AddinInstance();

        private const string VersionPattern = @"\d+(.\d+){3}";
        /// <summary>
        /// The status the RPC calls return when the client has gone away; it is also the error code
        /// of CancelResponse.
        /// </summary>
        private const int ClientClosedRequest = 499;
        /// <summary>
        /// Maps an exact assembly full name to the DLL path it was read from.
        /// </summary>
        private readonly Dictionary<string, string> _assemblyFullName2PathMap = new Dictionary<string, string>();
        /// <summary>
        /// Maps a version-trimmed full name to the full name of the highest version found, so a
        /// request for any version can fall back to the newest local copy.
        /// </summary>
        private readonly Dictionary<string, string> _assemblyMaxVerMap = new Dictionary<string, string>();

        public void LoadAddin(string addinPath)
        {
            // The maps are filled before the handlers are attached because loading the add-in can
            // start resolving its dependencies at once.
            GenerateAddinAssemblyMap(addinPath);

            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainOnAssemblyResolve;
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += CurrentDomain_ReflectionOnlyAssemblyResolve;

            Assembly assembly = Assembly.LoadFrom(addinPath);
            var types = assembly.GetExportedTypes();
            foreach (Type type in types)
            {
                // Only the first exported AddinBase subclass is used; any later ones are ignored.
                if (!type.IsSubclassOf(typeof(AddinBase)))
                {
                    continue;
                }
                string typeName = type.FullName ?? throw new EntryPointNotFoundException("Not able to locate the AddinEntry");
                // CreateInstance needs a public parameterless constructor on the entry type.
                AddinImp = (AddinBase)assembly.CreateInstance(typeName);
                break;
            }

            if (AddinImp == null)
            {
                throw new EntryPointNotFoundException("Not able to locate the AddinEntry");
            }
        }

        /// <summary>
        /// Blocks until the add-in finishes and returns its response, or an error response if
        /// either thread throws.
        /// </summary>
        public Response HandleRequest(Request req)
        {
            // The cancel event is named by the request id and is manual-reset, so once set it
            // stays set for every later check.
            using (var progressQueue = new EventDrivenQueue<Response>())
            using (var cancelEvent = new EventWaitHandle(false, EventResetMode.ManualReset, req.Id))
            {
                // Written by the pool thread, or by this thread if pumping the queue throws.
                var result = default(Response);
                using (var syncEvent = new ManualResetEvent(false))
                {
                    // The add-in runs on a pool thread so that this thread stays free to forward
                    // progress and heartbeats.
                    ThreadPool.QueueUserWorkItem(obj =>
                    {
                        try
                        {
                            result = TryHandleRequest(req, progressQueue, cancelEvent);
                        }
                        catch (Exception e)
                        {
                            LogUtil.Logger.Warn(e.Message);
                            result = new Response()
                            {
                                ErrorCode = e.HResult,
                                ErrorDesc = e.InnerException == null ? e.Message : e.InnerException.Message,
                                Payload = null,
                                Type = ResponseType.Response,
                            };
                        }
                        finally
                        {
                            // Signalled even on failure, so the wait in the outer finally cannot
                            // hang.
                            syncEvent.Set();
                        }
                    });

                    try
                    {
                        ProcessQueueTillGetResult(progressQueue, cancelEvent, ref result);
                    }
                    catch (Exception e)
                    {
                        LogUtil.Logger.Warn(e.Message);
                        result = new Response()
                        {
                            ErrorCode = e.HResult,
                            ErrorDesc = e.InnerException == null ? e.Message : e.InnerException.Message,
                            Payload = null,
                            Type = ResponseType.Response,
                        };
                    }
                    finally
                    {
                        // Waits for the worker before the queue and events are disposed and before
                        // result is read, so the worker never touches disposed objects.
                        syncEvent.WaitOne();
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Sends one progress item to the client. A 499 reply or a throwing call sets the cancel
        /// event, which the add-in thread sees at its next progress report.
        /// </summary>
        private static void SendProgressResponse(Response progress, EventWaitHandle cancelEvent)
        {
            try
            {
                int retCode = RpcServer.ReportProgress(progress.ToJson());
                if (retCode == ClientClosedRequest)
                {
                    cancelEvent.Set();
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn("Client might exit, error:" + e.Message);
                cancelEvent.Set();
            }
        }

        /// <summary>
        /// A DLL whose assembly name cannot be read, or that has no four-part version, is logged
        /// and skipped. A directory that is null or cannot be listed leaves the maps unchanged.
        /// </summary>
        private void GenerateAddinAssemblyMap(string addinPath)
        {
            try
            {
                var files = new FileInfo(addinPath).Directory?.GetFiles("*.dll");
                if (files == null)
                {
                    return;
                }

                foreach (var file in files)
                {
                    try
                    {
                        var fullName = AssemblyName.GetAssemblyName(file.FullName).FullName;
                        var trimmed = TrimVersionInfo(fullName);
                        var version = ExtractVersionFromString(fullName);
                        _assemblyFullName2PathMap[fullName] = file.FullName;
                        if (!_assemblyMaxVerMap.ContainsKey(trimmed))
                        {
                            _assemblyMaxVerMap[trimmed] = fullName;
                        }

                        if (ExtractVersionFromString(_assemblyMaxVerMap[trimmed]) < version)
                        {
                            _assemblyMaxVerMap[trimmed] = fullName;
                        }
                    }
                    catch (Exception e)
                    {
                        LogUtil.Logger.Warn(e.Message);
                    }
                }
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Throws when the name holds no four-part version, because the empty match is not a valid
        /// Version.
        /// </summary>
        private Version ExtractVersionFromString(string fullName)
        {
            var version = new Regex(VersionPattern).Match(fullName).Value;
            return new Version(version);
        }

        private string TrimVersionInfo(string fullName)
        {
            return new Regex(VersionPattern).Replace(fullName, "#VER#");
        }

        /// <summary>
        /// Tries an exact full-name match first, then the highest local version of the same trimmed
        /// name. It returns null when neither is known.
        /// </summary>
        private Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                var fullName = args.Name;
                if (_assemblyFullName2PathMap.TryGetValue(fullName, out var path))
                {
                    return Assembly.LoadFrom(path);
                }

                var trimmed = TrimVersionInfo(fullName);
                if (_assemblyMaxVerMap.TryGetValue(trimmed, out var assemblyName))
                {
                    if (_assemblyFullName2PathMap.TryGetValue(assemblyName, out path))
                    {
                        return Assembly.LoadFrom(path);
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn(e.Message);
            }

            return null;
        }

        /// <summary>
        /// Does the same lookup for reflection-only loads. When nothing local matches, it
        /// reflection-loads the requested name after the domain's binding policy is applied.
        /// </summary>
        private Assembly CurrentDomain_ReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                var fullName = args.Name;
                if (_assemblyFullName2PathMap.TryGetValue(fullName, out var path))
                {
                    return Assembly.ReflectionOnlyLoadFrom(path);
                }
                else
                {
                    var trimmed = TrimVersionInfo(fullName);
                    if (_assemblyMaxVerMap.TryGetValue(trimmed, out var assemblyName))
                    {
                        if (_assemblyFullName2PathMap.TryGetValue(assemblyName, out path))
                        {
                            return Assembly.ReflectionOnlyLoadFrom(path);
                        }
                    }
                }

                return Assembly.ReflectionOnlyLoad(AppDomain.CurrentDomain.ApplyPolicy(args.Name));
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn(e.Message);
            }

            return null;
        }

        /// <summary>
        /// Pumps the progress queue on the calling thread. Each non-null item is forwarded, the
        /// heartbeat callback is passed with 3000, and the null item that TryHandleRequest enqueues
        /// on exit makes the item callback return false.
        /// </summary>
        private void ProcessQueueTillGetResult(
                EventDrivenQueue<Response> responseQueue,
                EventWaitHandle cancelEvent,
                ref Response result)
        {
            while (responseQueue.TryDequeue(
                progress =>
                {
                    if (progress == null)
                    {
                        return false;
                    }

                    SendProgressResponse(progress, cancelEvent);
                    return true;
                },
                () => MakeHeartbeat(cancelEvent),
                3000))
            {
                // Stops as soon as the worker has stored its result, even while TryDequeue keeps
                // returning true.
                if (result != null)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Pings the client. Like SendProgressResponse, it sets the cancel event on 499 or a
        /// throwing call, and it always returns true.
        /// </summary>
        private bool MakeHeartbeat(EventWaitHandle cancelEvent)
        {
            try
            {
                int retCode = RpcServer.MakeHeartBeat();
                if (retCode == ClientClosedRequest)
                {
                    cancelEvent.Set();
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn("Client might exited, canceling requests message:" + e.Message);
                cancelEvent.Set();
            }

            return true;
        }

        /// <summary>
        /// One shared instance is returned for every cancelled request.
        /// </summary>
        private static readonly Response CancelResponse = new Response()
        {
            ErrorCode = ClientClosedRequest,
            ErrorDesc = "the task was canceled",
            Type = ResponseType.Response,
        };

        /// <summary>
        /// Runs and times the add-in's contract handler. A signalled cancel event surfaces as
        /// OperationCanceledException and becomes CancelResponse.
        /// </summary>
        private Response TryHandleRequest(
                Request req,
                EventDrivenQueue<Response> progressQueue,
                EventWaitHandle cancelEvent)
        {
            try
            {
                // Disposal enqueues the null sentinel on every exit path, including exceptions,
                // which is what lets the pumping loop see the end.
                using (new DisposeAction(() => progressQueue.Enqueue(null)))
                {
                    LogUtil.Logger.Trace()?.Invoke("Request Received " + req.Id + ": " + JsonUtil.Prettify(req.ToJson()));
                    var stopWatch = Stopwatch.StartNew();
                    var response = AddinImp.HandleContract(
                            progress =>
                            {
                                progressQueue.Enqueue(progress);
                                // Checking after each enqueue lets a cancel interrupt the add-in
                                // inside HandleContract, because the throw happens in the add-in's
                                // own progress call.
                                ThrowIfCancelEventSignaled(cancelEvent);
                            },
                            req);
                    stopWatch.Stop();
                    response.SetPerformanceData("addin", stopWatch.ElapsedMilliseconds.ToString());
                    // A cancel that arrives after the add-in returns still discards its response.
                    ThrowIfCancelEventSignaled(cancelEvent);
                    return response;
                }
            }
            catch (OperationCanceledException)
            {
                return CancelResponse;
            }
            catch (Exception e)
            {
                // Unlike the catch in HandleRequest, this one prefers the inner exception's
                // HResult but keeps the outer message.
                return new Response()
                {
                    ErrorCode = e.InnerException?.HResult ?? e.HResult,
                    ErrorDesc = e.Message,
                    Type = ResponseType.Response,
                };
            }
        }

        private void ThrowIfCancelEventSignaled(EventWaitHandle cancelEvent)
        {
            // WaitOne(0) polls without blocking.
            if (cancelEvent.WaitOne(0))
            {
                throw new OperationCanceledException("request was canceled!");
            }
        }
    }
}
