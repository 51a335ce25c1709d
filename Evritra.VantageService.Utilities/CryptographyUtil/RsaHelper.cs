using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Evritra.VantageService.Utilities.CryptographyUtil
{
    public static class RsaHelper
    {
        /// <summary>
        /// Encrypts the UTF-8 text with the public key (RSA XML form), OAEP padding, block by block
        /// as the key size allows; the blocks are joined and Base64-encoded.
        /// </summary>
        public static string Encrypt(string plain, string rsaXmlPublicKey)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(rsaXmlPublicKey);
                var data = Encoding.UTF8.GetBytes(plain ?? string.Empty);
                var blockSize = rsa.KeySize / 8 - 42;
                var result = new List<byte>();
                for (var offset = 0; offset < data.Length; offset += blockSize)
                {
                    var block = new byte[Math.Min(blockSize, data.Length - offset)];
                    Array.Copy(data, offset, block, 0, block.Length);
                    result.AddRange(rsa.Encrypt(block, true));
                }

                return Convert.ToBase64String(result.ToArray());
            }
        }
    }
}
