/*
 * Reports whether the local machine's trusted root store holds any certificate whose thumbprint is
 * in a fixed list. CheckRootCertValidTask can start the check early on the thread pool, and
 * GetRootCertCheckResultAsync collects it later. Collecting consumes the stored task, so the next
 * call, like any call with no check started, runs a fresh synchronous check.
 */
using Evritra.VantageService.Utilities.LogUtil;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace GarneVel.Utilities
{
    public class RootCertDetector
    {
        public static RootCertDetector Instance { get; set; } = new RootCertDetector();
        /// <summary>
        /// Pending background check between CheckRootCertValidTask and GetRootCertCheckResultAsync;
        /// null means none is pending.
        /// </summary>
        private Task<bool> _rootCertCheckTask = null;

        /// <summary>
        /// Compared against each root certificate's upper-cased Thumbprint; one match is enough for
        /// a valid result.
        /// </summary>
        private static readonly List<string> ValidRootThumbPrints = new List<string>
        {
            "0563B8630D62D75ABBC8AB1E4BDFB5A899B24D43", // ca6IPA
            "5FB7EE0633E259DBAD0C4C9AE6D38F1A61C7DC25", // ca6SHA384
            "A14B48D943EE0A0E40904F3CE0A4C09193515D3F", // ca6ECC393
            "7E04DE896A3E666D00E687D33FFAD93BE83D349E", // Microsoft Authenti...Root G2
            "DDFB16CD4931C973A2037D3FC83A4D7D775D05E4", // UNM-SAIL - Utility...
            "843573112A3B319344E5E4ECABC9F26C7CD54D07", // GlobalSign Root CA
            "5EEED86FA37C675230642F55C84DDBF67CD33C80", // Evritra_GSMIME_System_CA_265
        };

        /// <summary>
        /// 检测根证书
        /// </summary>
        public static bool CheckRootCertValid()
        {
            LogUtil.Logger.Info("ShellPerformanceLog: CheckRootCert Start");

            // Stays false on any exception, including failure to open the store, so an error reads
            // the same as no valid root.
            bool isValidCert = false;
            try
            {
                X509Store x509store_root = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                x509store_root.Open(OpenFlags.ReadOnly);

                X509Certificate2Collection certRootColl = x509store_root.Certificates;
                foreach (X509Certificate2 cert in certRootColl)
                {
                    // The thumbprint is upper-cased because the list holds upper-case hex and
                    // List.Contains compares exactly. The first match ends the scan.
                    if (!string.IsNullOrEmpty(cert.Thumbprint) && ValidRootThumbPrints.Contains(cert.Thumbprint.ToUpperInvariant()))
                    {
                        isValidCert = true;
                        break;
                    }
                }

                x509store_root.Close();

                Logger.Info($"CheckRootCertValid() Valid: {isValidCert}");
            }
            catch (Exception e)
            {
                Logger.Error($"Exception while CheckRootCertValid. Message: {e.Message}");
            }

            LogUtil.Logger.Info("ShellPerformanceLog: CheckRootCert End");
            return isValidCert;
        }

        public void CheckRootCertValidTask()
        {
            _rootCertCheckTask = Task.Run(async () => { return await CheckRootCertValidAsync(); });
        }

        public async Task<bool> GetRootCertCheckResultAsync()
        {
            if (_rootCertCheckTask != null)
            {
                var result = await _rootCertCheckTask;
                _rootCertCheckTask = null;
                return result;
            }
            else
            {
                Logger.Info("GetRootCertCheckResultAsync() call sync method to check root cert");
                return CheckRootCertValid();
            }
        }

        private static async Task<bool> CheckRootCertValidAsync()
        {
            return await Task.Run(CheckRootCertValid);
        }
    }
}
