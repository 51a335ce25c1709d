/*
 * Display status codes kept as uint static readonly fields of an otherwise empty class.
 */
namespace Evritra.Modern.Contracts.Display
{
    public class ErrorType
    {
        public static readonly uint DEF_SUCCESS = 0x00000000;                   // Success
        public static readonly uint DEF_NO_CAPABILITY = 0xFFFFFFFF;             // NG - No Capability  


    }
}
