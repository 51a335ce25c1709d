/*
 * Clears two values under the machine's AuthRoot AutoUpdate registry key, then runs the system
 * certutil with -syncWithWU into a new admin-only temporary folder and waits for it to finish.
 * After that it polls the code-signing trust status of the running executable, then deletes the
 * temporary folder. InstallRootCert is the public entry point and IsAssemblyTrusted is its helper.
 * Exceptions are logged rather than rethrown, and the method returns its result flag.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Evritra.CertificateValidation;
using Evritra.VantageService.Utilities;
using Microsoft.Win32;
using Logger = Evritra.VantageService.Utilities.LogUtil.Logger;

namespace GarneVel.DependencyInstaller
{
    /// <summary>
    /// This class is a standalone installer for the root certificate which should be called as part of the Vantage installation.
    /// </summary>
    public static class CertInstaller
    {
        /// <summary>
        /// Key under HKLM whose EncodedCtl and LastSyncTime values are deleted before syncing;
        /// passing false to DeleteValue tolerates values that are already absent.
        /// </summary>
        private const string AuthUpdateKey = @"SOFTWARE\Microsoft\SystemCertificates\AuthRoot\AutoUpdate";
        /// <summary>
        /// Milliseconds, so 120_000 is two minutes; WaitForExit returns after that even if certutil
        /// is still running.
        /// </summary>
        private const int MaxTimeOut = 120_000; // CertUtil timeout

        /// <summary>
        ///     Check whether the assembly (DLL or EXE) is trusted or not by performing code signing cert validation
        /// </summary>
        /// <param name="filePath">The full path name of the assembly</param>
        /// <returns>true if the assembly is trusted, false otherwise</returns>
        private static bool IsAssemblyTrusted(string filePath)
        {
            // Null, empty or nonexistent paths count as untrusted without calling the validator;
            // the caller's MainModule?.FileName can be null and lands here.
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                Logger.Warn($"CertInstaller::IsAssemblyTrusted() Invalid file path: {filePath}");
                return false;
            }

            var trustStatus = FileValidator.GetTrustStatus(filePath);
            Logger.Info($"CertInstaller::IsAssemblyTrusted() GetTrustStatus: {trustStatus}");
            // Only TrustStatus.Success counts as trusted; every other status returns false.
            return trustStatus == TrustStatus.Success;
        }

        /// <summary>
        /// Install the root certificates using certutil with the '-syncWithWU' option.
        /// </summary>
        public static bool InstallRootCert()
        {
            bool result = false;
            try
            {
                Logger.Info("InstallRootCert Delete registry key");
                // OpenSubKey with writable true returns null when the key is absent, so each
                // deletion is skipped instead of throwing.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(AuthUpdateKey, true);
                if (key != null)
                {
                    key.DeleteValue("EncodedCtl", false);
                    key.Close();
                }

                RegistryKey key2 = Registry.LocalMachine.OpenSubKey(AuthUpdateKey, true);
                if (key2 != null)
                {
                    key2.DeleteValue("LastSyncTime", false);
                    key2.Close();
                }
                // The "N" format gives 32 hex digits without hyphens, so each run uses a distinct
                // folder under the temp path.
                var folderName = Guid.NewGuid().ToString("N");
                string certPath = Path.Combine(Path.GetTempPath(), folderName);

                // On failure the method returns false before certutil runs, but the registry
                // values deleted above stay deleted.
                if (!FileSystemUtil.SystemSecureFolder.CreateFolderWithAdminAccessOnly(certPath))
                {
                    Logger.Error("CertInstaller::InstallRootCert() Failed to create cert path: " + certPath);
                    return false;
                }

                Logger.Info("InstallRootCert: Execute certUtil");
                    var certUtilPath = Environment.ExpandEnvironmentVariables(@"%SystemRoot%\system32\certutil.exe");
                    var certUtilProcess = new Process()
                    {
                        StartInfo = new ProcessStartInfo()
                        {
                            FileName = certUtilPath,
                            Arguments = "-syncWithWU -f \"" + certPath + "\"",
                            UseShellExecute = false,
                            CreateNoWindow = true
                        }
                    };
                    certUtilProcess.Start();
                    certUtilProcess.WaitForExit(MaxTimeOut);

                    Logger.Info("InstallRootCert: CV");
                    string commandPath = Process.GetCurrentProcess().MainModule?.FileName;
                    int retryCount;
                    // The condition checks trust before the count, so there are at most six checks
                    // with one-second waits after the first five failures. Polling stops at the
                    // first success.
                    for (retryCount = 1; !IsAssemblyTrusted(commandPath) && retryCount <= 5; retryCount++)
                    {
                        Task.Delay(1000).Wait();
                    }

                    result = true;

                Logger.Info($"CertInstaller::InstallRootCert() Result: {result}, CertUtil ExitCode: {certUtilProcess.ExitCode}");

                Logger.Info("InstallRootCert: Delete CERT folder");
                try
                {
                    // Recursive delete; a failure here is logged by the inner catch and does not
                    // reach the outer one.
                    Directory.Delete(certPath ?? "", true);
                }
                catch (Exception ex)
                {
                    Logger.Error("CertInstaller::InstallRootCert() Exception: " + ex.Message);
                }
            }
            catch (Exception ex)
            {
                // result keeps whatever value it held when the exception was thrown, so a failure
                // before the polling finishes returns false.
                Logger.Error("CertInstaller::InstallRootCert() Exception: " + ex.Message);
            }
            
            return result;
        }

    }
}
