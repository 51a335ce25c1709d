/*
 * Describes the sensors module. Its texts come from TranslationToken, its id from
 * ModuleInformation, and its contract name and key from ContractConstants.Get.
 */
using System.Collections.Generic;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Modules.Util;
using NormeVik.Core.Resources;

namespace NormeVik.Core.Modules
{
    public sealed class SensorsModule : BaseModule
    {
        public override string ExtendedDescription => TranslationToken.SENSORS_EXTENDED_DIAGNOSTIC_DESCRIPTION;
        public override string QuickDescription => TranslationToken.SENSORS_QUICK_DIAGNOSTIC_DESCRIPTION;
        public override string ModuleName => TranslationToken.SENSORS;
        public override string ModuleId => ModuleInformation.SensorsId;
        public override string ContractName => ContractConstants.Get.SensorsContractName;
        /// <summary>
        /// Expression-bodied, so the key is fetched through ContractConstants.Get on every read.
        /// </summary>
        public override string Key => ContractConstants.Get.SensorsKey;
        public override List<Message> PreScanMessages { get; } = new List<Message>();
    }
}
