/*
 * Builds registration details whose API key is a SHA-512 proof-of-work. NewRegistration stamps the
 * current UTC time, and GetApiKey hashes salt, timestamp, identity and an incrementing counter
 * until the hash starts with 18 zero bits. The winning counter becomes the nonce. Those three
 * values are what RegistrationAgentBase caches and sends.
 */
namespace RenlaVan.Models.Register
{
    using System;
    using System.Runtime.Serialization;
    using System.Security.Cryptography;
    using System.Text;
    using Evritra.VantageService.Utilities;

    [DataContract(Name = "registration", Namespace = "")]
    public sealed class Registration
    {
        [DataMember(Name = "timeStamp", EmitDefaultValue = false)]
        public string Timestamp { get; set; }

        [DataMember(Name = "cnonce", EmitDefaultValue = false)]
        public string Nonce { get; set; }

        [DataMember(Name = "APIKey", EmitDefaultValue = false)]
        public string ApiKey { get; set; }

        /// <summary>
        /// Returns null rather than a partial object when no key can be made, for example when the
        /// salt or identity is empty.
        /// </summary>
        public static Registration NewRegistration(string salt, string identity)
        {
            var timestamp = DateTime.UtcNow.ToString("yyyyMMddTHHmmssZ", null);
            ulong nonceCounter;
            var apiKey = GetApiKey(salt, timestamp, identity, out nonceCounter);

            if (string.IsNullOrEmpty(apiKey))
            {
                return null;
            }

            // Nonce is the winning counter's eight bytes as uppercase hex without dashes; on a
            // little-endian machine counter 1 gives 0100000000000000.
            return new Registration
            {
                Timestamp = timestamp,
                Nonce = BitConverter.ToString(BitConverter.GetBytes(nonceCounter)).Replace("-", string.Empty),
                ApiKey = apiKey,
            };
        }

        /// <summary>
        /// On empty salt or identity, or on an exception, the key is empty and nonceCounter holds 0
        /// or the last value tried.
        /// </summary>
        private static string GetApiKey(string salt, string timestamp, string identity, out ulong nonceCounter)
        {
            var key = string.Empty;

            nonceCounter = 0;

            if (string.IsNullOrEmpty(salt) || string.IsNullOrEmpty(identity))
            {
                LogUtil.Logger.Info("GetApiKey: salt/ identity is Null/Empty");
                return key;
            }

            try
            {
                byte[] hash = null;
                var loopNeeded = true;
                var firstSet = salt + timestamp + identity;

                var set = Encoding.UTF8.GetBytes(firstSet);

                using (var sha512Hash = SHA512.Create())
                {
                    while (loopNeeded)
                    {
                        // Pre-increment, so the first counter hashed is 1.
                        var nonceBytes = BitConverter.GetBytes(++nonceCounter);

                        var valueToFind = Combine(set, nonceBytes);

                        hash = sha512Hash.ComputeHash(valueToFind);

                        // The loop continues until bytes 0 and 1 are zero and the top two bits of
                        // byte 2 (mask 0xC0) are zero, which is 18 leading zero bits and takes
                        // about 262,144 tries on average.
                        loopNeeded = hash[0] != 0 || hash[1] != 0 || (hash[2] & 0xC0) != 0;
                    }
                }

                // The 64-byte hash becomes a 128-character lowercase hex key.
                var builder = new StringBuilder();
                foreach (byte b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }

                key = builder.ToString();
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Exception while create new Registration. ErrMsg:" + ex.Message);
            }

            return key;
        }

        private static byte[] Combine(byte[] first, byte[] second)
        {
            var returnValue = new byte[first.Length + second.Length];

            Buffer.BlockCopy(first, 0, returnValue, 0, first.Length);
            Buffer.BlockCopy(second, 0, returnValue, first.Length, second.Length);

            return returnValue;
        }
    }
}
