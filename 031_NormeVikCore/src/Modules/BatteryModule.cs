/*
 * Describes the battery module. Its texts come from TranslationToken, its id from
 * ModuleInformation, and its contract name and key from ContractConstants.Get.
 */
using System.Collections.Generic;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Modules.Util;
using NormeVik.Core.Resources;

namespace NormeVik.Core.Modules
{
    public sealed class BatteryModule : BaseModule
    {
        public override string ExtendedDescription => TranslationToken.BATTERY_EXTENDED_DIAGNOSTIC_DESCRIPTION;
        public override string QuickDescription => TranslationToken.BATTERY_QUICK_DIAGNOSTIC_DESCRIPTION;
        public override string ModuleName => TranslationToken.BATTERY;
        public override string ModuleId => ModuleInformation.BatteryId;
        /// <summary>
        /// Expression-bodied, so ContractConstants.Get is read again on each access rather than
        /// cached.
        /// </summary>
        public override string ContractName => ContractConstants.Get.BatteryContractName;
        public override string Key => ContractConstants.Get.BatteryKey;
        public override List<Message> PreScanMessages { get; } = new List<Message>();
    }
}
