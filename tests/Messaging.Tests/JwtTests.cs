using System;
using System.Linq;
using System.Text;
using GenericMessagingAddin.Utilities;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Xunit;

namespace Messaging.Tests
{
    public class JwtTests
    {
        // A P-384 key pair; its public key as the base64 EccPublicBlob the config carries.
        private static (ECPrivateKeyParameters, string) Key()
        {
            var generator = new ECKeyPairGenerator();
            generator.Init(new ECKeyGenerationParameters(SecObjectIdentifiers.SecP384r1, new SecureRandom()));
            var pair = generator.GenerateKeyPair();
            var q = ((ECPublicKeyParameters)pair.Public).Q.Normalize();
            var blob = BitConverter.GetBytes(0x33534345).Concat(BitConverter.GetBytes(48))
                .Concat(q.AffineXCoord.GetEncoded()).Concat(q.AffineYCoord.GetEncoded()).ToArray();
            return ((ECPrivateKeyParameters)pair.Private, Convert.ToBase64String(blob));
        }

        // An ES384 JWT of the payload, signed with the key.
        internal static string Sign(string payload, ECPrivateKeyParameters key)
        {
            string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            var input = B64(Encoding.UTF8.GetBytes("{\"alg\":\"ES384\",\"typ\":\"JWT\"}")) + "." + B64(Encoding.UTF8.GetBytes(payload));
            var digest = new Sha384Digest();
            var hash = new byte[48];
            digest.BlockUpdate(Encoding.ASCII.GetBytes(input), 0, input.Length);
            digest.DoFinal(hash, 0);
            var signer = new ECDsaSigner();
            signer.Init(true, key);
            var rs = signer.GenerateSignature(hash);
            return input + "." + B64(Arrays.Concatenate(BigIntegers.AsUnsignedByteArray(48, rs[0]), BigIntegers.AsUnsignedByteArray(48, rs[1])));
        }

        [Theory]
        [InlineData("signed", true)]
        [InlineData("other key", false)]
        [InlineData("other issuer", false)]
        public void ADigestTokenIsTrustedOnlyWhenSignedWithTheConfigKey(string kind, bool trusted)
        {
            var (key, publicKey) = Key();
            var token = Sign("{\"iss\":\"cms\",\"aud\":\"gma\",\"exp\":4102444800,\"msg\":\"a\"}", key);
            Assert.Equal(trusted, JwtHelper.IsJsonSigned(token, kind == "other issuer" ? "x" : "cms", "gma", kind == "other key" ? Key().Item2 : publicKey));
        }
    }
}
