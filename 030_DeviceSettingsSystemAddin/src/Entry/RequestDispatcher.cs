/*
 * Routes each incoming Request to a handler chosen first by its Contract and then by its Command,
 * using the two-level ContractHandlerMap. Every command of a contract maps to the same responder
 * method, which receives the whole Request and the progress callback unchanged. The Command inside
 * the Request is therefore the only thing that distinguishes those calls. FnCtrlSwap commands go
 * to GenericWMIResponder, the same handler used by the generic WMI contract. HandleRequest turns
 * unknown routes and thrown exceptions into error responses instead of letting them escape.
 */
namespace DeviceSettingsSystemAddin.Entry
{
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using DeviceSettingsSystemAddin.ContractHandlers.RegHandler;
    using DeviceSettingsSystemAddin.ContractHandlers.UEFIHandler;
    using DeviceSettingsSystemAddin.ContractHandlers.WMIHandler.Generic;
    using DeviceSettingsSystemAddin.ContractHandlers.WMIHandler.SuperResolution;
    using Evritra.VantageService.Utilities.Contract;
    using Evritra.VantageService.Utilities.LogUtil;

    /// <summary>
    /// The RequestDispatcher class.
    /// </summary>
    public static class RequestDispatcher
    {
        /// <summary>
        /// The CommandHandler delegate.
        /// </summary>
        /// <param name="request">request param.</param>
        /// <param name="progressCallback">progress callback.</param>
        /// <returns>return value.</returns>
        public delegate Response CommandHandler(Request request, System.Action<Response> progressCallback = null);

        /// <summary>
        /// The ContractHandlerMap.
        /// </summary>
        public static readonly Dictionary<string, Dictionary<string, CommandHandler>> ContractHandlerMap = new Dictionary<string, Dictionary<string, CommandHandler>>()
        {
            {
                // FlipToBoot 
                "SystemManagement.FlipToBoot",  new Dictionary<string, CommandHandler>() { 
                    { "Get-Capability",  new CommandHandler(FtbResponder.HandleCommand) },
                    { "Enable-Feature",  new CommandHandler(FtbResponder.HandleCommand) },
                    { "Disable-Feature", new CommandHandler(FtbResponder.HandleCommand) },
                    { "Addin.UT.Command", new CommandHandler(FtbResponder.HandleCommand) }}
            },
            {
                // SuperResolution
                "SystemManagement.SuperResolution",  new Dictionary<string, CommandHandler>() { 
                    { "Get-Capability",  new CommandHandler(SuperResolutionResponder.HandleCommand) },
                    { "Enable-Feature",  new CommandHandler(SuperResolutionResponder.HandleCommand) },
                    { "Disable-Feature", new CommandHandler(SuperResolutionResponder.HandleCommand) },
                    { "Set-Rating", new CommandHandler(SuperResolutionResponder.HandleCommand) },
                    { "Addin.UT.Command", new CommandHandler(SuperResolutionResponder.HandleCommand) }}
            },
            {
                // Generic WMI
                "SystemManagement.WMI",  new Dictionary<string, CommandHandler>() { 
                    { "Get-PrecisionTouchPadSupport",  new CommandHandler(GenericWMIResponder.HandleCommand) },
                    { "Get-DolbyThreeMode",  new CommandHandler(GenericWMIResponder.HandleCommand) },
                    { "Addin.UT.Command", new CommandHandler(GenericWMIResponder.HandleCommand) }}
            },
            {
                // Generic Regedit
                "SystemManagement.Regedit",  new Dictionary<string, CommandHandler>() { 
                    { "Set-ForteMic", new CommandHandler(GenericRegResponder.HandleCommand) },
                    { "RegisterWidgetPath", new CommandHandler(GenericRegResponder.HandleCommand) },
                    { "UnRegisterWidgetPath", new CommandHandler(GenericRegResponder.HandleCommand) }}
            },
            {
                // FnCtrlSwap
                "SystemManagement.FnCtrlSwap",  new Dictionary<string, CommandHandler>() {
                    { "Get-FnCtrlSwap", new CommandHandler(GenericWMIResponder.HandleCommand) },
                    { "Set-FnCtrlSwap", new CommandHandler(GenericWMIResponder.HandleCommand) } }

            },
        };

        /// <summary>
        /// Folder of the executing assembly, computed once when the class is initialized.
        /// </summary>
        private static readonly string BaseFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly()?.Location);

        /// <summary>
        /// The HandleRequest method.
        /// </summary>
        /// <param name="req">The request param.</param>
        /// <param name="progressCallback">progress callback.</param>
        /// <returns>The response.</returns>
        public static Response HandleRequest(Request req, System.Action<Response> progressCallback = null)
        {
            try
            {
                // Both lookups use the dictionaries' default case-sensitive ordinal comparison, so
                // "get-capability" does not match "Get-Capability". A null Contract or Command
                // makes ContainsKey throw, and the catch below turns that into an error response.
                if (ContractHandlerMap.ContainsKey(req.Contract) && ContractHandlerMap[req.Contract].ContainsKey(req.Command))
                {
                    // The handler's Response is returned as it is, including any error it reports.
                    // progressCallback is passed through and may be null.
                    return ContractHandlerMap[req.Contract][req.Command](req, progressCallback);
                }
                else
                {
                    // For example, contract "SystemManagement.WMI" with command "Set-Rating"
                    // returns ErrorCode 404 and the text "SystemManagement.WMI-Set-Rating is not
                    // supported", because that command is registered only for SuperResolution.
                    return new Response() { ErrorDesc = req.Contract + "-" + req.Command + " is not supported", ErrorCode = 404, Type = ResponseType.Error };
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from the lookup or the handler, including one caused by a null
                // req, becomes a response carrying the exception's HResult and message. Unlike the
                // 404 case, Type is not set here.
                return new Response() { ErrorCode = ex.HResult, ErrorDesc = ex.Message };
            }
        }
    }
}
