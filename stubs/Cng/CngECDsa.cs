// Stand-in for Windows CNG's ECDsaCng over a key imported as an EccPublicBlob (CngKey.Import(blob,
// CngKeyBlobFormat.EccPublicBlob)): Mono has no CNG and no ECDsa implementation. It verifies ECDSA signatures
// (IEEE P1363 r||s, as JWT ES256/384/512 carry them) against that public key with BouncyCastle; it holds no
// private key, so it cannot sign.
using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;

namespace Cng
{
    public sealed class CngECDsa : ECDsa
    {
        private readonly ECPublicKeyParameters _key;
        private readonly ECParameters _parameters;

        /// <param name="eccPublicBlob">BCRYPT_ECCKEY_BLOB: magic ("ECS1"/"ECS3"/"ECS5" = P-256/384/521 public), key
        /// length in bytes, then X and Y.</param>
        public CngECDsa(byte[] eccPublicBlob)
        {
            var magic = BitConverter.ToInt32(eccPublicBlob, 0);
            var length = BitConverter.ToInt32(eccPublicBlob, 4);
            var curve = magic == 0x31534345 ? "P-256" : magic == 0x33534345 ? "P-384" : magic == 0x35534345 ? "P-521" : null;
            if (curve == null || eccPublicBlob.Length != 8 + 2 * length)
            {
                throw new CryptographicException("Not an ECC public key blob.");
            }

            var parameters = NistNamedCurves.GetByName(curve);
            var point = parameters.Curve.CreatePoint(new BigInteger(1, eccPublicBlob, 8, length), new BigInteger(1, eccPublicBlob, 8 + length, length));
            _key = new ECPublicKeyParameters(point, new ECDomainParameters(parameters));
            KeySizeValue = parameters.Curve.FieldSize;
            LegalKeySizesValue = new[] { new KeySizes(KeySizeValue, KeySizeValue, 0) };
            _parameters = new ECParameters
            {
                Curve = ECCurve.CreateFromFriendlyName("nist" + curve.Replace("-", string.Empty)),
                Q = new System.Security.Cryptography.ECPoint { X = Sub(eccPublicBlob, 8, length), Y = Sub(eccPublicBlob, 8 + length, length) },
            };
        }

        public override bool VerifyHash(byte[] hash, byte[] signature)
        {
            var half = signature.Length / 2;
            var signer = new ECDsaSigner();
            signer.Init(false, _key);
            return signature.Length % 2 == 0 && signer.VerifySignature(hash, new BigInteger(1, signature, 0, half), new BigInteger(1, signature, half, half));
        }

        public override ECParameters ExportParameters(bool includePrivateParameters) =>
            includePrivateParameters ? throw new CryptographicException("Public key only.") : _parameters;

        private static byte[] Sub(byte[] bytes, int offset, int count)
        {
            var part = new byte[count];
            Array.Copy(bytes, offset, part, 0, count);
            return part;
        }

        public override byte[] SignHash(byte[] hash) => throw new CryptographicException("Public key only.");

        protected override byte[] HashData(byte[] data, int offset, int count, HashAlgorithmName hashAlgorithm)
        {
            using (var algorithm = HashAlgorithm.Create(hashAlgorithm.Name))
            {
                return algorithm.ComputeHash(data, offset, count);
            }
        }
    }
}
