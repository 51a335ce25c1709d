/*
 * Lists numeric status codes, where zero marks success and 1001 through 1010 name distinct
 * failures, such as server communication, invalid input or credential-store access.
 */
namespace VeldeVik.PayloadTypes.Response
{
    public enum ResponseStatus
    {
        ErrorCommunicatingWithServer = 1001,
        InvalidResponse = 1002,
        InvalidLogonURL = 1003,
        InvalidDId = 1004,
        ErrorAccessingCredentialManager = 1005,
        ErrorGettingMTMOrSerialNumber = 1006,
        InvalidUserId = 1007,
        InvalidUserInfo = 1008,
        InvalidParameter = 1009,
        InvalidUnknown = 1010,
        Success = 0
    }
}
