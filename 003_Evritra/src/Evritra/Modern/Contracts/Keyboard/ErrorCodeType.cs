/*
 * Keyboard result codes, with NoCapability = 1 and InvalidOption = 2, swapped relative to
 * XMLErrorCodeType.
 */
namespace Evritra.Modern.Contracts.Keyboard
{
    public enum ErrorCodeType
    {
        Success = 0,

        NoCapability = 1,

        InvalidOption = 2,

        Unknown = 3
    }
}
