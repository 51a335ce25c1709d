// Impersonation stand-in: from its SYSTEM service the product impersonates the logged-on user
// through the Windows session API, which is not here. A process here already runs as its user,
// so the scope changes nothing and counts as succeeded.
using System;
using System.Security.Principal;

namespace Evritra.VantageService.Utilities.Impersonate
{
    public sealed class ImpersonateHelper : IDisposable
    {
        public bool SuccefullyImpersonated { get; } = true;

        public static bool IsSystem()
        {
            try
            {
                using (var identity = WindowsIdentity.GetCurrent())
                {
                    return identity.IsSystem;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsAdministrator()
        {
            try
            {
                using (var identity = WindowsIdentity.GetCurrent())
                {
                    return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Dispose()
        {
        }
    }
}
