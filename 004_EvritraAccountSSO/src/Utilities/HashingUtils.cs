/*
 * Turns strings into lowercase hexadecimal SHA-256 digests, either of the string's UTF-16 bytes or
 * of a fixed prefix plus the string's UTF-8 bytes. Both methods return 64 hex characters on
 * success and an empty string otherwise.
 */
using System;
using System.Security.Cryptography;

namespace Evritra.Account.SSO.Utilities
{
    /// <summary>
    /// Utilities related to creating content signatures
    /// </summary>
    internal class HashingUtils
    {
        /// <summary>
        /// Prefix placed before every input in GetSaltedHashOfString, so changing it changes every
        /// salted hash.
        /// </summary>
        const string clientId = "SALT_PLACEHOLDER";

        /// <summary>
        /// Calculates the sha256 hash of the string.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string GetSHA2HashOfString(string s)
        {
            string hashString = string.Empty;
            SHA256 sha256 = SHA256.Create();

            // A null s makes GetBytes throw, and the empty catch then returns the empty string.
            try
            {
                // UTF-16 little-endian bytes are hashed, so "ab" feeds the four bytes 61 00 62 00.
                byte[] hash = System.Text.Encoding.Unicode.GetBytes(s);
                // BitConverter yields "AB-CD-..." form; dropping the dashes and lowercasing gives
                // the same format as the x2 loop below.
                hashString = BitConverter.ToString(sha256.ComputeHash(hash)).Replace("-", "").ToLower();
            }
            catch (Exception) {}
            finally
            {
                sha256?.Dispose();
            }
            return hashString;
        }
        public static string GetSaltedHashOfString(string input)
        {
            string hashString = string.Empty;

            // Null or empty input returns the empty string without hashing.
            if (!string.IsNullOrEmpty(input))
            {
                using (SHA256 sha256 = SHA256.Create())
                {
                    string salt = clientId;
                    string passwordPlusSalt = salt + input;
                    byte[] result = sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(passwordPlusSalt));

                    System.Text.StringBuilder hex = new System.Text.StringBuilder();
                    foreach (byte b in result)
                    {
                        hex.Append(b.ToString("x2"));
                    }
                    hashString = hex.ToString();
                }
            }

            return hashString;
        }
    }
}
