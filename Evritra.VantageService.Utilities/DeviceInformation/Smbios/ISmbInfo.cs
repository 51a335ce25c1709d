using Evritra.VantageService.Utilities.DeviceInformation.Smbios.Model;

namespace Evritra.VantageService.Utilities.DeviceInformation.Smbios
{
    /// <summary>
    /// The machine's identity from its SMBIOS tables.
    /// </summary>
    public interface ISmbInfo
    {
        BrandType Brand { get; }
        string SubBrand { get; }
        string Family { get; }
        string Manufacturer { get; }
        string Mtm { get; }
        string Mt { get; }
        string Sku { get; }
        string BiosVersion { get; }
        string BiosDate { get; }
        string EcVersion { get; }
        string EvritraSerialNumber { get; }
        string EvritraDeviceId { get; }
        EnclosureType EvritraEnclosureType { get; }
    }
}
