/*
 * Checks whether a package of the given family name is present for the user with a status that
 * passes VerifyIsOK, and logs the version of each such package. For the VantageFamilyName family,
 * a package counts only when its major version is between 10 and 20; for any other family, any
 * package in good status counts. Exceptions are logged and reported as not installed.
 */
using Evritra.VantageService.Utilities.LogUtil;
using System;
using Windows.Management.Deployment;

namespace MultimediaAddin.ContractHandlers
{
    public static class InstallationChecker
    {
        public static string VantageFamilyName = @"E046963F.EvritraCompanion_k1h2ywk1493x8";
        public static string VantageBetaFamilyName = @"E046963F.EvritraCompanionBeta_k1h2ywk1493x8";
        public static string SettingsForEnterpriseFamiliyName = @"E046963F.EvritraSettingsforEnterprise_k1h2ywk1493x8";

        public static bool IsPackageInstalled(string packageName)
        {
            try
            {
                PackageManager mg = new PackageManager();
                foreach (var pk in mg.FindPackagesForUser(string.Empty, packageName))
                {
                    if (pk.Status.VerifyIsOK())
                    {
                        Logger.Info("Current UI version: " + pk.Id.Version.Major + "." + pk.Id.Version.Minor + "." + pk.Id.Version.Build);
                        if (string.Compare(packageName, VantageFamilyName) == 0)
                        {
                            UInt16 nMajorVer = pk.Id.Version.Major;
                            // For example, major 10 or 20 passes. A major of 9 or 21 is skipped
                            // and the loop tries the next package of the family, ending with false
                            // if none passes.
                            if (nMajorVer >= 10 && nMajorVer <= 20)
                                return true;
                        }
                        else
                            return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.Error("IsPackageInstalled failed: " + ex.Message);
            }

            return false;
        }
    }
}
