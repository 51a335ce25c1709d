/*
 * Describes the audio controller module. Each BaseModule member maps to a TranslationToken entry,
 * a ModuleInformation id or a ContractConstants value.
 */
using System.Collections.Generic;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Modules.Util;
using NormeVik.Core.Resources;

namespace NormeVik.Core.Modules
{
    public sealed class AudioControllerModule : BaseModule
    {
        public override string ExtendedDescription => TranslationToken.AUDIO_CONTROLLER_EXTENDED_DIAGNOSTIC_DESCRIPTION;
        public override string QuickDescription => TranslationToken.AUDIO_CONTROLLER_QUICK_DIAGNOSTIC_DESCRIPTION;
        public override string ModuleName => TranslationToken.AUDIO_CONTROLLER;
        public override string ModuleId => ModuleInformation.AudioControllerId;
        public override string ContractName => ContractConstants.Get.AudioControllerContractName;
        public override string Key => ContractConstants.Get.AudioControllerKey;
        /// <summary>
        /// Each instance gets its own empty list, which is never filled here, so adding to one
        /// module's list leaves the others unchanged.
        /// </summary>
        public override List<Message> PreScanMessages { get; } = new List<Message>();
    }
}
