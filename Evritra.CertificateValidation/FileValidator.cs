using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Evritra.CertificateValidation
{
    /// <summary>Checks the Authenticode signature of a file (an executable, DLL, catalog or installer).</summary>
    public static class FileValidator
    {
        public static TrustStatus GetTrustStatus(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return TrustStatus.FileNotFound;
            X509Certificate signer;
            try
            {
                signer = MonoAuthenticode.Available ? MonoAuthenticode.IntactSigner(filePath) : WinTrust.VerifiedSigner(filePath);
            }
            catch (CryptographicException)
            {
                return TrustStatus.NotTrusted;
            }
            catch (Exception)
            {
                return TrustStatus.NotSigned;
            }
            if (signer == null)
                return TrustStatus.NotSigned;
            return SignerCheck.IsPublisherCertificate(new X509Certificate2(signer)) ? TrustStatus.Trusted : TrustStatus.NotTrusted;
        }

        /// <summary>
        /// Under Mono, its Authenticode reader also checks that the signed hash still matches the
        /// file and that the signature over it verifies with the signer's key (X509Certificate.CreateFromSignedFile
        /// only reads the signer).
        /// </summary>
        private static class MonoAuthenticode
        {
            private static readonly Type Deformatter = Type.GetType(
                "Mono.Security.Authenticode.AuthenticodeDeformatter, Mono.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");

            // Reasons it gives: 0 intact (hash matches, signature verifies, chain built), 1 not signed, 2 hash mismatch,
            // 6 signature or chain failed (the signer is read before its signature is checked).
            private static readonly int[] Intact = { 0 };

            internal static bool Available => Deformatter != null;

            internal static X509Certificate IntactSigner(string filePath)
            {
                var reader = Activator.CreateInstance(Deformatter, filePath);
                var certificate = Deformatter.GetProperty("SigningCertificate").GetValue(reader);
                if (certificate == null)
                    return null;
                if (Array.IndexOf(Intact, (int)Deformatter.GetProperty("Reason").GetValue(reader)) < 0)
                    throw new CryptographicException("The signature does not verify against the file.");
                return new X509Certificate((byte[])certificate.GetType().GetProperty("RawData").GetValue(certificate));
            }
        }

        /// <summary>On Windows, WinVerifyTrust checks the signature against the file's contents and the signer's chain.</summary>
        private static class WinTrust
        {
            private static Guid _genericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            private struct FileInfo { public int cbStruct; public string pcwszFilePath; public IntPtr hFile, pgKnownSubject; }

            [StructLayout(LayoutKind.Sequential)]
            private struct TrustData { public int cbStruct; public IntPtr pPolicyCallbackData, pSIPClientData; public int dwUIChoice, fdwRevocationChecks, dwUnionChoice; public IntPtr pFile; public int dwStateAction; public IntPtr hWVTStateData, pwszURLReference; public int dwProvFlags, dwUIContext; }

            [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
            private static extern int WinVerifyTrust(IntPtr hwnd, ref Guid action, ref TrustData data);

            internal static X509Certificate VerifiedSigner(string filePath)
            {
                var signer = X509Certificate.CreateFromSignedFile(filePath);
                var file = new FileInfo { cbStruct = Marshal.SizeOf(typeof(FileInfo)), pcwszFilePath = filePath };
                var pFile = Marshal.AllocHGlobal(file.cbStruct);
                try
                {
                    Marshal.StructureToPtr(file, pFile, false);
                    // No UI (2), a file (1).
                    var data = new TrustData { cbStruct = Marshal.SizeOf(typeof(TrustData)), dwUIChoice = 2, dwUnionChoice = 1, pFile = pFile };
                    if (WinVerifyTrust(IntPtr.Zero, ref _genericVerifyV2, ref data) != 0)
                        throw new CryptographicException("The signature does not verify against the file.");
                    return signer;
                }
                finally
                {
                    Marshal.DestroyStructure(pFile, typeof(FileInfo));
                    Marshal.FreeHGlobal(pFile);
                }
            }
        }

        /// <summary>
        /// The publisher's list of further signing thumbprints comes from its online service, which
        /// is not reachable here: nothing is added, so only the publisher's own certificate is
        /// accepted.
        /// </summary>
        public static void FetchAdditionalThumbPrint(string path)
        {
        }
    }
}
