using System;
using System.IO;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.LogUtil;
using GenericMessagingAddin.Shared.CoreTypes.Contracts.Messaging;

namespace GenericMessagingAddin.Shared.Utilities
{
    /// <summary>
    /// Sends a contract command to an ImController plugin (%ProgramData%\Evritra\ImController\Plugins\&lt;plugin&gt;).
    /// The plugin must be installed and signed. The ImController broker that runs plugins is a Windows service
    /// that is not on this machine: a request that passes the checks is logged and gets no answer (null).
    /// </summary>
    public class ImcRequestAgent
    {
        private const string DefaultPlugin = "GenericMessagingPlugin";

        public string MakeRequest(string contract, string command, ContractCommandRequest request)
        {
            return MakeRequest(DefaultPlugin, contract, command, request?.Data);
        }

        public string MakeRequest(string plugin, string contract, string command, string data)
        {
            var pluginDll = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Evritra", "ImController", "Plugins", plugin, "x86", plugin + ".dll");
            if (!File.Exists(pluginDll) || !ExternalSignatureValidator.IsFileSigned(new FileInfo(pluginDll)))
            {
                Logger.Info($"ImcRequestAgent: plugin {plugin} is not installed or not signed; {contract}/{command} not sent.");
                return null;
            }

            Logger.Info($"ImcRequestAgent: no ImController broker on this machine; {contract}/{command} for {plugin} not sent.");
            return null;
        }
    }
}
