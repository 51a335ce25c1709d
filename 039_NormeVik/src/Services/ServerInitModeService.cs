using NormeVik.Core.DataTypes;
using NormeVik.Core.Enums;
using NormeVik.Core.Factories;
using NormeVik.Engine.Extensions;
using NormeVik.LdeApi.LdeApiManager;
using Evritra.LdeApi.Core.Enums;
using System;
using System.Collections.Generic;

namespace NormeVik.Services
{
    /// <summary>
    /// Manages the execution mode for the Evritra Desktop Engine (LDE) server.
    /// It enforces setting the mode only once and defining the mode 
    /// that should be used for the subsequent LDE Addin execution.
    /// </summary>
    public sealed class ServerInitModeService
    {
        // Singleton
        private static readonly Lazy<ServerInitModeService> _instance = new Lazy<ServerInitModeService>(() => new ServerInitModeService());

        // State
        private bool _isServerModeSet;

        // Mapping of segment types to their corresponding server modes
        private static readonly Dictionary<SegmentType, ServerInitMode> _nextServerInitModeBySegment =
            new Dictionary<SegmentType, ServerInitMode>
            {
                { SegmentType.Classic, ServerInitMode.HardwareScan },
                { SegmentType.Hybrid, ServerInitMode.DriverScan },
                { SegmentType.Modern, ServerInitMode.HardwareScan },
                { SegmentType.S4Thin, ServerInitMode.DriverScan },
            };

        private ServerInitModeService() { }

        /// <summary>
        /// Gets the singleton ServerInitModeService instance.
        /// </summary>
        public static ServerInitModeService GetInstance()
        {
            return _instance.Value;
        }

        /// <summary>
        /// Initializes the server mode based on the provided client ID and configuration parameters.
        /// </summary>
        /// <param name="clientId">The client ID used to determine the segment type and server mode.</param>
        public void InitServerMode(string clientId)
        {
            LoggerFactory.Info<ServerInitModeService>("Start", nameof(InitServerMode));
            LoggerFactory.Trace<ServerInitModeService>($"{nameof(_isServerModeSet)}:{_isServerModeSet}",
                nameof(InitServerMode));

            // The mode is set only once per caller run; ClearInitServerMode lets it be set again.
            if (_isServerModeSet)
            {
                LoggerFactory.Info<ServerInitModeService>("End", nameof(InitServerMode));
                return;
            }

            // The default when the client id does not parse as a segment of the mode tables, for
            // example when it is null, empty or Consumer.
            var serverInitMode = ServerInitMode.HardwareScan;

            // Parsing ignores case, so "modern" and "MODERN" both match.
            if (Enum.TryParse<SegmentType>(clientId, true, out var segmentType) && _nextServerInitModeBySegment.ContainsKey(segmentType))
            {
                LoggerFactory.Trace<ServerInitModeService>($"Segement found: {segmentType}",
                    nameof(InitServerMode));

                // Hybrid and S4Thin start with no init mode, while the other segments start with a
                // hardware scan.
                serverInitMode = new Dictionary<SegmentType, ServerInitMode>
                {
                     { SegmentType.Modern, ServerInitMode.HardwareScan},
                     { SegmentType.Hybrid, ServerInitMode.None},
                     { SegmentType.Classic, ServerInitMode.HardwareScan},
                     { SegmentType.S4Thin, ServerInitMode.None}
                }[segmentType];
            }

            // Set LDE Initial mode for addin computer
            LdeApiManager.ServerInitMode = serverInitMode;

            // The flag is set only after the mode is assigned, so an exception above leaves the
            // next call free to try again.
            _isServerModeSet = true;
            LoggerFactory.Trace<ServerInitModeService>($"{nameof(serverInitMode)}: {serverInitMode}",
                nameof(InitServerMode));
            LoggerFactory.Info<ServerInitModeService>("End", nameof(InitServerMode));
        }

        /// <summary>
        /// Clears the server initialization mode flag.
        /// Should be called at process completion.
        /// </summary>
        public void ClearInitServerMode()
        {
            LoggerFactory.Info<ServerInitModeService>("Start", nameof(ClearInitServerMode));

            _isServerModeSet = false;

            LoggerFactory.Info<ServerInitModeService>("End", nameof(ClearInitServerMode));
        }

        /// <summary>
        /// Restores the default server init mode configuration. Should be called if we have an unexpected crash or unexpected behavior in the application.
        /// This method ensures no stale configuration persists between runs.
        /// </summary>
        public void ResetServerInitMode()
        {
            LoggerFactory.Info<ServerInitModeService>("Start", nameof(ResetServerInitMode));

            // None is written straight to the manager; this does not touch the _isServerModeSet
            // flag.
            LdeApiManager.ServerInitMode = ServerInitMode.None;

            LoggerFactory.Info<ServerInitModeService>("End", nameof(ResetServerInitMode));
        }

        /// <summary>
        /// Determines the next LDE server initialization mode to use.
        /// Priority:
        /// 1. If the payload explicitly specifies a mode, use it.
        /// 2. Otherwise fall back to the default mode for the given segment.
        /// </summary>
        /// <param name="nextServerInitMode">The mode requested in the processing task payload, if any.</param>
        /// <param name="segmentString">The segment name as a string.</param>
        /// <returns>The next LDE server initialization mode to apply.</returns>
        public ServerInitMode NextServerInitMode(ServerInitModeType? nextServerInitMode, string segmentString)
        {
            LoggerFactory.Info<ServerInitModeService>("Start", nameof(NextServerInitMode));
            LoggerFactory.Trace<ServerInitModeService>(
                    $"{nameof(nextServerInitMode)}:{nextServerInitMode}; {nameof(segmentString)}:{segmentString}",
                    nameof(NextServerInitMode));

            // Make the ProcessingTask take precedence over default settings
            if (nextServerInitMode.HasValue)
            {
                LoggerFactory.Debug<ServerInitModeService>(
                    $"Using next server init mode from payload: {nextServerInitMode.Value}!", nameof(NextServerInitMode));
                LoggerFactory.Info<ServerInitModeService>("End", nameof(NextServerInitMode));

                // A mode in the payload wins even when the segment would give something else.
                return nextServerInitMode.Value.ToServerInitMode();
            }

            // Parsing ignores case. A segment with no key takes the default below.
            if (Enum.TryParse(segmentString, true, out SegmentType segment) && _nextServerInitModeBySegment.ContainsKey(segment))
            {
                var nextServerInitModeBySegment = _nextServerInitModeBySegment[segment];

                LoggerFactory.Debug<ServerInitModeService>(
                    $"Using next server init mode from segment: {nextServerInitModeBySegment}",
                    nameof(NextServerInitMode));
                LoggerFactory.Info<ServerInitModeService>("End", nameof(NextServerInitMode));

                return nextServerInitModeBySegment;
            }

            LoggerFactory.Debug<ServerInitModeService>(
                $"Using default next server init mode: {ServerInitMode.HardwareScan}",
                nameof(NextServerInitMode));
            LoggerFactory.Info<ServerInitModeService>("End", nameof(NextServerInitMode));

            // Used when the segment cannot be parsed or has no entry in the mode table.
            return ServerInitMode.HardwareScan;
        }
    }
}
