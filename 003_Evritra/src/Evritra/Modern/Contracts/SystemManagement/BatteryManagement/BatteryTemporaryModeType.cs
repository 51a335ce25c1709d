/*
 * Same values as the BatteryManagement temporary mode enum: None 0, Permanent 1, PlugIn 2,
 * DynamicLifeSpan 4.
 */
namespace Evritra.Modern.Contracts.SystemManagement.BatteryManagement
{
    public enum BatteryTemporaryModeType
    {
        None = 0,
        Permanent = 1,
        PlugIn = 1 << 1,
        DynamicLifeSpan = 1 << 2
    }
}
