/*
 * Adds a recover-bad-sectors entry to each device group of the storage category when the scan log
 * config asks for it, using a semicolon-separated device list from the add-in settings. The same
 * CategoryInformation instance is changed in place and returned.
 */
using System.Linq;
using Newtonsoft.Json;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Factories;
using NormeVik.Core.Modules.Util;
using NormeVik.Core.Resources;
using NormeVik.Core.Services;
using NormeVik.Engine.Services;

namespace NormeVik.Engine.LdeWrapper.LdeLogParser
{
    public class DiagLogConvertScanLog
    {
        private readonly IAddinSettingsManager _addinSettingsManager;

        public DiagLogConvertScanLog(IAddinSettingsManager addinSettingsManager)
        {
            _addinSettingsManager = addinSettingsManager;
        }

        public CategoryInformation MakeInfoSummaryWithRbs(CategoryInformation categoryInformationStorage, ScanLogConfig scanLogConfig)
        {
            LoggerFactory.Info<DiagLogConvertScanLog>("Start");
            LoggerFactory.Trace<DiagLogConvertScanLog>($"categoryInformationStorage: {JsonConvert.SerializeObject(categoryInformationStorage)}, scanLogConfig: {JsonConvert.SerializeObject(scanLogConfig)}");

            // A null setting leaves devicesSupported null, so every group is then reported as not
            // supported. For example, "A;B" gives ["A","B"].
            string[] devicesSupported = _addinSettingsManager.GetRBSDevicesSupported()?.Split(';');
            // The category name must equal the upper-cased storage id exactly; any other category
            // is returned unchanged.
            if (categoryInformationStorage.Name == ModuleInformation.StorageId.ToUpper() && scanLogConfig.ShouldShowRecoverBadSectorsInfo)
            {
                categoryInformationStorage.Groups.ForEach(group =>
                {
                    // The match against group.Udi is exact and case-sensitive; comparing with true
                    // turns the nullable result of a null list into false. Each call adds another
                    // entry and does not check for one already present.
                    var isRBSSupported = devicesSupported?.Any(item => item == group.Udi) == true;
                    group.MetaInformation.Add(new InfoSummary
                    {
                        Name = TranslationToken.RECOVER_BAD_SECTORS,
                        Index = string.Empty,
                        Value = isRBSSupported ? TranslationToken.RECOVER_BAD_SECTORS_SUPPORTED : TranslationToken.RECOVER_BAD_SECTORS_NOT_SUPPORTED
                    });
                });
            }

            LoggerFactory.Trace<DiagLogConvertScanLog>($"Returned the category information with: categoryInformationStorage: {JsonConvert.SerializeObject(categoryInformationStorage)}");
            LoggerFactory.Info<DiagLogConvertScanLog>("End");
            return categoryInformationStorage;
        }
    }
}
