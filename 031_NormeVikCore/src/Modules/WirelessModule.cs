using System.Collections.Generic;
using System.Net.NetworkInformation;
using NormeVik.Core.Constants;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Modules.Util;
using NormeVik.Core.Resources;

namespace NormeVik.Core.Modules
{
    /// <summary>
    /// The wireless module.
    /// </summary>
    public sealed class WirelessModule : BaseModule
    {
        /// <summary>
        /// Gets the description used in the extended diagnostic.
        /// </summary>
        public override string ExtendedDescription => TranslationToken.WIRELESS_EXTENDED_DIAGNOSTIC_DESCRIPTION;

        /// <summary>
        /// Gets the description used in the quick diagnostic.
        /// </summary>
        public override string QuickDescription => TranslationToken.WIRELESS_QUICK_DIAGNOSTIC_DESCRIPTION;

        /// <summary>
        /// Gets the name of the module.
        /// </summary>
        public override string ModuleName => TranslationToken.WIRELESS;

        /// <summary>
        /// Gets the module identifier.
        /// </summary>
        public override string ModuleId => ModuleInformation.WirelessId;
        /// <summary>
        /// Contract name and key come from the shared contract constants, so the module registers
        /// under the same values as the rest of the add-in.
        /// </summary>
        public override string ContractName => ContractConstants.Get.WirelessContractName;

        public override string Key => ContractConstants.Get.WirelessKey;

        /// <summary>
        /// Evaluated on every read, so the adapter state is checked again each time the messages
        /// are requested; an empty list means no warning.
        /// </summary>
        public override List<Message> PreScanMessages
        {
            get
            {
                var messages = new List<Message>();
                // Only a disconnected Wi-Fi state adds the warning; with a wireless adapter up the
                // list stays empty.
                if (IsWirelessDisconnected())
                    messages.Add(new Message { Id = "enable-wifi", Description = TranslationToken.DISABLE_AIRPLANE_MODE, Severity = Message.SeverityType.Warning });

                return messages;
            }
        }

        /// <summary>
        /// True when no interface is both up and of type Wireless80211, including when there are no
        /// interfaces at all.
        /// </summary>
        private bool IsWirelessDisconnected()
        {
            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                // An up Ethernet adapter does not count; only an operational 802.11 interface
                // clears the warning.
                if (networkInterface.OperationalStatus == OperationalStatus.Up && networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
