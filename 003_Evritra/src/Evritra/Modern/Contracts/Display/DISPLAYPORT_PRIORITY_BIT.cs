namespace Evritra.Modern.Contracts.Display
{
    /// <summary>
    /// Each port has one bit in a priority mask, with no zero member. MAX follows WIGIG and so
    /// takes the implicit value 17, not a bit.
    /// </summary>
    public enum DISPLAYPORT_PRIORITY_BIT
    {
        HDMI = 1, // bit0 :HDMI
        DOCK = 2, // bit1: Dock
        CARTRIDGE = 4, // bit2 : Cartridge
        USB_C_DP = 8, // bit3 : USB-C DP
        WIGIG = 16, // bit4 : WIGIG
        MAX
    }
}
