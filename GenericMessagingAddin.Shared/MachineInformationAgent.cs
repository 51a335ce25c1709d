using System;
using System.Globalization;
using System.IO;
using GenericMessagingAddin.Shared.CoreTypes.Contracts.SystemInformation.MachineInformation;
using GenericMessagingAddin.Shared.Utilities.Services;

namespace GenericMessagingAddin.Shared
{
    public interface IMachineInformationAgent
    {
        MachineInformation GetSystemInformation();
    }

    /// <summary>
    /// Reads the machine information the ImController shares (%ProgramData%\Evritra\ImController\shared\MachineInformation.xml);
    /// without that file, locale and country come from the user's culture and region.
    /// </summary>
    public class MachineInformationAgent : IMachineInformationAgent
    {
        private static readonly Lazy<MachineInformationAgent> Instance = new Lazy<MachineInformationAgent>(() => new MachineInformationAgent());

        private MachineInformation _info;

        public static string MachineInformationFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evritra", "ImController", "shared", "MachineInformation.xml");

        public static MachineInformationAgent GetInstance()
        {
            return Instance.Value;
        }

        public MachineInformation GetSystemInformation()
        {
            if (_info == null)
            {
                var reader = new TextFileReader();
                _info = reader.Exists(MachineInformationFile)
                    ? Serializer.Deserialize<MachineInformation>(reader.ReadAllText(MachineInformationFile))
                    : new MachineInformation
                    {
                        Locale = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName,
                        CountryCode = RegionInfo.CurrentRegion.TwoLetterISORegionName.ToLowerInvariant(),
                    };
            }

            return _info;
        }
    }
}
