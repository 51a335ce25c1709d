/*
 * Location permission values start at 1, so a default value of 0 matches no member.
 */
namespace Evritra.Modern.Contracts.WiFiSecurity
{
    public enum LocationPermission
    {
        Allow = 1,
        Prompt = 2,
        Deny = 3
    }
}
