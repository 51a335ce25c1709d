/*
 * Checks a file's trust status through the certificate validation library and logs it on every
 * call. Any status other than TRUSTED is logged as an error and raised as a SecurityException. A
 * trusted file returns without effect.
 */
using Evritra.CertificateValidation;
using Evritra.VantageService.Utilities.LogUtil;
using System.Security;

namespace NormeVik.Engine.Utils
{
    public static class FileSecurityUtils
    {
        public static void ThrowIfNotSignedByEvritra(string fileName)
        {
            TrustStatus fileTrustStatus = FileValidator.GetTrustStatus(fileName);
            Logger.Log(Logger.Level.Debug, $"[ThrowIfNotSignedByEvritra] {fileName} has TrustedStatus = {fileTrustStatus}");
            if (fileTrustStatus != TrustStatus.TRUSTED)
            {
                Logger.Log(Logger.Level.Error, $"[ThrowIfNotSignedByEvritra] {fileName} is not signed by Evritra and won't be started!");
                throw new SecurityException($"{fileName} is not signed by Evritra and won't be started!");
            }
        }
    }
}
