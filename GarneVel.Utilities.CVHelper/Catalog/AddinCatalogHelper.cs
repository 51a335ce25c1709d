using System;
using System.IO;
using System.Runtime.InteropServices;

namespace GarneVel.Utilities.CVHelper.Catalog
{
    /// <summary>
    /// Adds an addin's security catalog (*Addin.cat) to the system's catalog database, so the
    /// package's files validate through it. Windows only: elsewhere the catalog is not added.
    /// </summary>
    public static class AddinCatalogHelper
    {
        private static readonly Guid DriverActionVerify = new Guid("F750E6C3-38EE-11D1-85E5-00C04FC295EE");

        public static bool InstallAddinCatalog(FileInfo catalog)
        {
            IntPtr admin = IntPtr.Zero;
            try
            {
                var subsystem = DriverActionVerify;
                if (!CryptCATAdminAcquireContext(out admin, ref subsystem, 0))
                    return false;
                var info = CryptCATAdminAddCatalog(admin, catalog.FullName, catalog.Name, 0);
                if (info == IntPtr.Zero)
                    return false;
                CryptCATAdminReleaseCatalogContext(admin, info, 0);
                return true;
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                LogUtil.Logger.Warn($"No catalog database here, {catalog.Name} not added: {e.Message}");
                return false;
            }
            finally
            {
                if (admin != IntPtr.Zero)
                    CryptCATAdminReleaseContext(admin, 0);
            }
        }

        [DllImport("wintrust.dll", SetLastError = true)]
        private static extern bool CryptCATAdminAcquireContext(out IntPtr admin, ref Guid subsystem, uint flags);

        [DllImport("wintrust.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr CryptCATAdminAddCatalog(IntPtr admin, string catalogFile, string selectBaseName, uint flags);

        [DllImport("wintrust.dll", SetLastError = true)]
        private static extern bool CryptCATAdminReleaseCatalogContext(IntPtr admin, IntPtr info, uint flags);

        [DllImport("wintrust.dll", SetLastError = true)]
        private static extern bool CryptCATAdminReleaseContext(IntPtr admin, uint flags);
    }
}
