using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Evritra.CertificateValidation;
using Xunit;
using TrustStatus = Evritra.CertificateValidation.TrustStatus;

namespace CertificateValidation.Tests
{
    public class ValidatorTests
    {
        [Fact]
        public void UnsignedOrMissingFilesAreNotTrusted()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "<Config><A>1</A></Config>");
            Assert.Equal(TrustStatus.NotSigned, FileValidator.GetTrustStatus(path));
            Assert.Equal(TrustStatus.NotSigned, new XMLFileValidator().GetTrustStatus(path));
            Assert.Equal(TrustStatus.FileNotFound, FileValidator.GetTrustStatus(path + ".missing"));
        }

        [Fact]
        public void AFileIsTrustedOnlyWhileThePublishersSignatureVerifiesAgainstIt()
        {
            var dir = Path.Combine(Path.GetTempPath(), "cv-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // The local test signer signs a file of this name.
                var signed = Path.Combine(dir, "lsdk.dll");
                File.Copy(typeof(FileValidator).Assembly.Location, signed);
                TestSigner.Sign(dir);
                Assert.Equal(TrustStatus.Trusted, FileValidator.GetTrustStatus(signed));

                // A byte of the code changed after signing: halfway to the signature, which the security directory locates.
                var bytes = File.ReadAllBytes(signed);
                bytes[BitConverter.ToInt32(bytes, BitConverter.ToInt32(bytes, 0x3c) + 152) / 2] ^= 0xff;
                File.WriteAllBytes(signed, bytes);
                Assert.Equal(TrustStatus.NotTrusted, FileValidator.GetTrustStatus(signed));

                // Signed with a new key under the publisher's certificate.
                var otherKey = Path.Combine(dir, "other.dll");
                File.Copy(typeof(FileValidator).Assembly.Location, otherKey);
                Run("makecert", $"-n CN=Other -sv \"{dir}/other.pvk\" \"{dir}/other.cer\"");
                Run("signcode", $"-spc \"{Environment.GetEnvironmentVariable("HOME")}/.evritra-test-signer/leaf.spc\" -v \"{dir}/other.pvk\" \"{otherKey}\"");
                Assert.Equal(TrustStatus.NotTrusted, FileValidator.GetTrustStatus(otherKey));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        private static void Run(string program, string args)
        {
            using (var run = Process.Start(new ProcessStartInfo(program, args) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                run.StandardOutput.ReadToEnd();
                run.WaitForExit();
            }
        }

        [Fact]
        public void AValidXmlSignatureFromAnUntrustedSignerIsNotTrusted()
        {
            // A self-signed certificate issued to the publisher's name: the signature is valid, the chain is not.
            var cert = new X509Certificate2(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "untrusted-signer.pfx"), "test", X509KeyStorageFlags.Exportable);
            using (var rsa = cert.GetRSAPrivateKey())
            {
                var doc = new XmlDocument { PreserveWhitespace = true };
                doc.LoadXml("<Config><A>1</A></Config>");
                var signed = new SignedXml(doc) { SigningKey = rsa };
                var reference = new Reference("");
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                signed.AddReference(reference);
                signed.KeyInfo = new KeyInfo();
                signed.KeyInfo.AddClause(new KeyInfoX509Data(cert));
                signed.ComputeSignature();
                doc.DocumentElement.AppendChild(doc.ImportNode(signed.GetXml(), true));

                Assert.Equal(TrustStatus.NotTrusted, new XMLFileValidator().GetTrustStatus(doc));
            }
        }
    }
}
