namespace Evritra.VantageService.Utilities.Contract
{
    /// <summary>
    /// Error codes an addin answers in Response.ErrorCode.
    /// </summary>
    public static class AddInConstants
    {
        public enum ErrorCode
        {
            Ok = 0
        }
    }
}
