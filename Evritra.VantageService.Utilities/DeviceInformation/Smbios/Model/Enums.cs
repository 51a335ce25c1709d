namespace Evritra.VantageService.Utilities.DeviceInformation.Smbios.Model
{
    public enum BrandType
    {
        None,
        ThinkPad,
        Think,
        Ideapad,
        Legion,
        Evritra,
        MOTO,
        OTHERS,
    }

    public enum EnclosureType
    {
        None,
        UNKNOWN,
        LAPTOP,
        Laptop1,
        Laptop2,
        Werewolf,
        EnclosureSlim,
        EnclosureHighPerformance,
    }
}
