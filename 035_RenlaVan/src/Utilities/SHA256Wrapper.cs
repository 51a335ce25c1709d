/*
 * Hashes UTF-8 text or bytes with SHA-256 into a 64-character lowercase hex string.
 */
namespace RenlaVan.Utilities
{
    using System;
    using System.Security.Cryptography;
    using System.Text;
    using Evritra.VantageService.Utilities;

    public class SHA256Wrapper
    {
        /// <summary>
        /// Null or empty text throws ArgumentException before encoding; whitespace-only text is
        /// hashed.
        /// </summary>
        public static string GetSha256Hash(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                throw new ArgumentException("GetSha256Hash: data was null/whitespace");
            }

            return GetSha256Hash(Encoding.UTF8.GetBytes(data));
        }

        /// <summary>
        /// Empty input throws, but an exception during hashing is logged and returns an empty
        /// string, so callers must check for empty.
        /// </summary>
        public static string GetSha256Hash(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                throw new ArgumentException("GetSha256Hash: data was null/empty");
            }

            try
            {
                using (var sha256 = SHA256.Create())
                {
                    var sb = new StringBuilder();
                    foreach (var b in sha256.ComputeHash(data))
                    {
                        // x2 pads each byte to two hex digits; for example, 10 becomes 0a.
                        sb.Append(b.ToString("x2"));
                    }

                    return sb.ToString();
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while GetSha256Hash. ErrMsg: " + e.Message + ".");
            }

            return string.Empty;
        }
    }
}
