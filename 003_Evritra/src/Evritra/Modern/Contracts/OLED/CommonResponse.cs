/*
 * Reply that carries nothing but an error code string.
 */
namespace Evritra.Modern.Contracts.OLED
{
    public sealed class CommonResponse
    {
        public string ErrorCode { get; set; }
    }

}
