/*
 * Routes each incoming Request to a handler by looking up a contract name and version, then a
 * command name, segment type and command version. Both strings may carry an "@n" version suffix,
 * and commands may also carry a ":Name" suffix that selects a SegmentType. The table of
 * payload-only handlers is tried first, then the table of handlers that take the whole Request.
 * Unknown routes get a 404 description, and exceptions that escape a handler are reported by
 * HResult and message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Evritra.VantageService.Utilities.Contract;
using NormeVik.Core.Enums;
using NormeVik.ContractHandlers;
using NormeVik.ContractHandlers.Legacy.CancelScan;
using NormeVik.ContractHandlers.ChangeServerMode;
using NormeVik.ContractHandlers.Legacy.DoRecoverBadSectors;
using NormeVik.ContractHandlers.Legacy.DoScan;
using NormeVik.ContractHandlers.Legacy.GetContractVersion;
using NormeVik.ContractHandlers.Legacy.GetDevicesRecoverBadSectors;
using NormeVik.ContractHandlers.Legacy.GetItemsToScan;
using NormeVik.ContractHandlers.Legacy.GetPreScanInformation;
using NormeVik.ContractHandlers.Legacy.GetPreviousScansResults;
using NormeVik.ContractHandlers.Legacy.GetScanLog;
using NormeVik.ContractHandlers.Legacy.GetStatus;
using NormeVik.ContractHandlers.Legacy.ScheduleScan;
using NormeVik.ContractHandlers.GetEstimatedTimes;
using NormeVik.ContractHandlers.GetAddinInfo;
using NormeVik.ContractHandlers.ConfigureAddin;
using NormeVik.ContractHandlers.GetLastScanDate;
using NormeVik.Utils;

namespace NormeVik.Entry
{
    public static class RequestDispatcher
    {
        /// <summary>
        /// Handler shape for commands that need only the payload string; the command classes'
        /// Handle methods above match it.
        /// </summary>
        public delegate Response CommandHandler(string payload,
            Action<Response> progressCallback = null);

        /// <summary>
        /// Handler shape for commands that receive the whole Request instead of only its payload.
        /// </summary>
        public delegate Response CompleteCommandHandler(Request req,
            Action<Response> progressCallback = null);

        /// <summary>
        /// The outer key is (contract, version) and the inner key is (command, segment type,
        /// command version). Versions are doubles, so the literal 1 matches a parsed "1" or "1.0".
        /// </summary>
        private static readonly Dictionary<(string contract, double version),
            Dictionary<(string command, SegmentType type, double version),
            CompleteCommandHandler>> CompleteContractHandlerMap = new Dictionary
                <(string, double), Dictionary<(string, SegmentType, double), CompleteCommandHandler>>
            {
                [("SystemManagement.HardwareScan.General", 1)] = new Dictionary
                    <(string, SegmentType, double), CompleteCommandHandler>
                    {
                        [("GetAddinInfo", SegmentType.Default, 1)] = GetAddinInfoCommand.Handle,
                        [("ConfigureAddin", SegmentType.Default, 1)] = ConfigureAddinCommand.Handle,
                        [("ChangeServerMode", SegmentType.Default, 1)] = ChangeServerModeCommand.Handle,
                    },
            };

        /// <summary>
        /// This table is consulted before CompleteContractHandlerMap. Several versions can share a
        /// handler: Get-ItemsToScan versions 1 and 2 both map to Handle, while versions 3 and 4 map
        /// to HandleV3 and HandleV4.
        /// </summary>
        private static readonly Dictionary<(string contract, double version),
            Dictionary<(string command, SegmentType type, double version),
            CommandHandler>> ContractHandlerMap =
                new Dictionary<(string, double),
                Dictionary<(string, SegmentType, double), CommandHandler>>
                {
                    [("SystemManagement.HardwareScan.General", 1)] =
                        new Dictionary<(string, SegmentType, double), CommandHandler>
                        {
                            // Only Do-Scan has a Commercial entry, so "Do-Scan:Commercial"
                            // resolves, but "Get-Status:Commercial" falls through to the 404
                            // response.
                            [("GetContractVersion", SegmentType.Default, 1)] =
                                GetContractVersionCommand.Handle,
                            [("Get-ItemsToScan", SegmentType.Default, 1)] = GetItemsToScanCommand.Handle,
                            [("Get-ItemsToScan", SegmentType.Default, 2)] = GetItemsToScanCommand.Handle,
                            [("Get-ItemsToScan", SegmentType.Default, 3)] =
                                GetItemsToScanCommand.HandleV3,
                            [("Get-ItemsToScan", SegmentType.Default, 4)] =
                                GetItemsToScanCommand.HandleV4,
                            [("GetDevicesRecoverBadSectors", SegmentType.Default, 1)] =
                                GetDevicesRecoverBadSectorsCommand.Handle,
                            [("Get-PreScanInformation", SegmentType.Default, 1)] =
                                GetPreScanInformationCommand.Handle,
                            [("Do-Scan", SegmentType.Default, 1)] = DoScanCommand.Handle,
                            [("Do-Scan", SegmentType.Commercial, 1)] = DoScanCommand.HandleCommercial,
                            [("Cancel-Scan", SegmentType.Default, 1)] = CancelScanCommand.Handle,
                            [("DoRecoverBadSectors", SegmentType.Default, 1)] =
                                DoRecoverBadSectorsCommand.Handle,
                            [("GetPreviousResults", SegmentType.Default, 1)] =
                                GetPreviousResultsCommand.Handle,
                            [("GetPreviousResults", SegmentType.Default, 2)] =
                                GetPreviousResultsCommand.HandleV2,
                            [("GetScanLog", SegmentType.Default, 1)] = GetScanLogCommand.Handle,
                            [("GetScanLog", SegmentType.Default, 2)] = GetScanLogCommand.HandleV2,
                            [("GetScanLog", SegmentType.Default, 3)] = GetScanLogCommand.HandleV3,
                            [("Get-Status", SegmentType.Default, 1)] = GetStatusCommand.Handle,
                            [("Create-ScheduleScan", SegmentType.Default, 1)] = CreateScheduleScanCommand.Handle,
                            [("Get-ScheduleScan", SegmentType.Default, 1)] = GetScheduleScanCommand.Handle,
                            [("Delete-ScheduleScan", SegmentType.Default, 1)] = DeleteScheduleScanCommand.Handle,
                            [("GetLastScanDate", SegmentType.Default, 1)] = GetLastScanDateCommand.Handle,
                            [("Get-EstimatedTime", SegmentType.Default, 1)] = GetEstimatedTimesCommand.Handle
                        },
                };

        /// <summary>
        /// Example: the command "Get-ItemsToScan@3" under contract
        /// "SystemManagement.HardwareScan.General" splits into
        /// ("SystemManagement.HardwareScan.General", 1) and ("Get-ItemsToScan", Default, 3), which
        /// selects GetItemsToScanCommand.HandleV3.
        /// </summary>
        public static Response HandleRequest(Request req, Action<Response> progressCallback = null)
        {
            // Parsing runs outside the try block, so a version suffix that double.Parse rejects
            // throws to the caller instead of becoming an error response.
            var (contract, version) = SplitContractVersion(req.Contract);
            var (command, type, cmdVersion) = SplitCommandVersion(req.Command);

            try
            {
                // Both levels are checked before indexing, so a missing key moves on to the next
                // table instead of throwing KeyNotFoundException.
                if (ContractHandlerMap.ContainsKey((contract, version))
                    && ContractHandlerMap[(contract, version)].ContainsKey((command, type, cmdVersion)))
                {
                    return ContractHandlerMap[(contract, version)][(command, type, cmdVersion)](
                        req.Payload,
                        progressCallback);
                }

                // This table is reached only when the first one has no match, so a key present in
                // both tables always goes to the payload-only handler.
                if (CompleteContractHandlerMap.ContainsKey((contract, version))
                    && CompleteContractHandlerMap[(contract, version)].ContainsKey(
                        (command, type, cmdVersion)))
                {
                    return CompleteContractHandlerMap[(contract, version)][(command, type, cmdVersion)](
                        req,
                        progressCallback);
                }

                // Unknown routes still report Type success, together with ErrorCode 404 and a
                // description built from the original, unsplit contract and command strings.
                return new Response
                {
                    ErrorDesc = $"{req.Contract}-{req.Command} is not supported",
                    ErrorCode = 404,
                    Type = ResponseType.success
                };
            }
            catch (Exception e)
            {
                // Catches exceptions that escape a handler; the payload-only handlers shown here
                // catch their own.
                return new Response
                {
                    ErrorCode = e.HResult,
                    ErrorDesc = e.Message
                };
            }
        }

        /// <summary>
        /// Without "@" the contract is returned whole with version 1, and "Name@2" gives ("Name",
        /// 2). Only the first two split parts are read, so "A@2@3" gives ("A", 2).
        /// </summary>
        private static (string contract, double version) SplitContractVersion(string contract)
        {
            var result = contract;
            double number = 1;
            if (!string.IsNullOrEmpty(result) && result.Contains("@"))
            {
                var parts = result.Split('@');
                result = parts[0];
                // The invariant culture makes "1.5" parse as 1.5 whatever the machine's locale.
                number = double.Parse(parts[1], CultureInfo.InvariantCulture);
            }

            return (result, number);
        }

        private static (string command, SegmentType type, double version) SplitCommandVersion(string command)
        {
            SegmentType type = SegmentType.Default;
            double number = 1;
            var result = command;
            // The version suffix is removed first, so "Do-Scan:Commercial@1" becomes
            // "Do-Scan:Commercial" with version 1 before the segment is read. In
            // "Do-Scan@1:Commercial", the text "1:Commercial" reaches double.Parse and throws.
            if (!string.IsNullOrEmpty(result) && result.Contains("@"))
            {
                var parts = result.Split('@');
                result = parts[0];
                number = double.Parse(parts[1], CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrEmpty(result) && result.Contains(":"))
            {
                var parts = result.Split(':');
                result = parts[0];
                // An unrecognized segment name leaves the type at Default but is still dropped, so
                // "Do-Scan:Other" routes to the Default handler. The name is matched against the
                // enum's member names.
                if (Enum.IsDefined(typeof(SegmentType), parts[1]))
                {
                    type = (SegmentType)Enum.Parse(typeof(SegmentType), parts[1]);
                }
            }
            return (result, type, number);
        }
    }
}
