/*
 * Describes the Bluetooth module by mapping each BaseModule property to a TranslationToken entry,
 * a ModuleInformation id or a ContractConstants value.
 */
using System.Collections.Generic;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Modules.Util;
using NormeVik.Core.Resources;

namespace NormeVik.Core.Modules
{
    public sealed class BluetoothModule : BaseModule
    {
        public override string ExtendedDescription => TranslationToken.BLUETOOTH_EXTENDED_DIAGNOSTIC_DESCRIPTION;
        public override string QuickDescription => TranslationToken.BLUETOOTH_QUICK_DIAGNOSTIC_DESCRIPTION;
        public override string ModuleName => TranslationToken.BLUETOOTH;
        public override string ModuleId => ModuleInformation.BluetoothId;
        public override string ContractName => ContractConstants.Get.BluetoothContractName;
        public override string Key => ContractConstants.Get.BluetoothKey;
        /// <summary>
        /// An empty list that is never filled here; each module instance owns a separate mutable
        /// list.
        /// </summary>
        public override List<Message> PreScanMessages { get; } = new List<Message>();
    }
}
